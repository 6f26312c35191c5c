/*
 * Gives the registrar classes one base that stores an element kind and a handler, and ties the end
 * of a registration to the registrar's lifetime: Dispose() runs Dispose(true), which calls
 * HandlerRegistry.Instance.UnregisterHandler with the stored kind. This class never assigns either
 * field and never registers anything; it only removes. The partial classes below declare no
 * members here and inherit this behavior as it is. A caller therefore keeps this order: have
 * _argType set to the kind the registrar stands for, use the registry while the handler is needed,
 * then dispose the registrar to take that kind's handler out again.
 */
using System;
using System.Runtime.InteropServices;
using GeoPool;
using CALMELIOExporterForRevit;

/// <summary>
/// The fields and Dispose of a handler registrar, for the registrar classes whose own piece holding
/// them is lost: disposing removes the handler registered under _argType from the shared registry.
/// </summary>
public class ElementHandlerRegistrar : IDisposable
{
    /// <summary>
    /// The key handed to UnregisterHandler. Nothing in this class assigns it, so a derived
    /// registrar must set it before Dispose runs; otherwise Dispose unregisters whatever kind the
    /// field's default value denotes. Two registrars holding the same value each call
    /// UnregisterHandler with it when disposed, one call apiece.
    /// </summary>
    protected ElementTypeEnum _argType;
    /// <summary>
    /// Holds an ElementHandler for derived registrars. This class neither reads nor clears it, and
    /// Dispose leaves it set, so the handler object stays reachable from the registrar after
    /// unregistering until the registrar itself is dropped. Dispose does not pass it to the
    /// registry, because removal goes by _argType alone.
    /// </summary>
    protected ElementHandler _registry;

    /// <summary>
    /// This is the standard dispose-pattern hook, virtual so that a derived registrar can release
    /// its own resources; an override has to call base.Dispose(disposing), or the unregister step
    /// below is skipped. The MarshalAs(UnmanagedType.U1) attribute only describes the bool as one
    /// byte when the method is marshaled to or from native code; managed callers such as Dispose()
    /// pass it as an ordinary bool.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Only the disposing path touches the registry. The false path belongs to finalization,
        // when other managed objects may already have been finalized and must not be used; this
        // class declares no finalizer, so false arrives only from a derived class that adds one
        // and passes it.
        if (disposing)
            HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    /// <summary>
    /// This is the public entry point and also what a using statement calls. It keeps no disposed
    /// flag, so a second call repeats the whole sequence and calls UnregisterHandler again for the
    /// same kind.
    /// </summary>
    public void Dispose()
    {
        // Passing true selects the managed-cleanup branch; because the method is virtual, a
        // derived override runs first and reaches the unregister step through its base call.
        Dispose(true);
        // Keeps the runtime from later finalizing an object already cleaned up here; it matters
        // only where a derived class declares a finalizer, which would otherwise run after
        // disposal.
        GC.SuppressFinalize(this);
    }
}

public partial class ApronElementRegistrar : ElementHandlerRegistrar { }
public partial class BalconyElementRegistrar : ElementHandlerRegistrar { }
public partial class BalustradePanelTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class BayWindowHandlerRegistrar : ElementHandlerRegistrar { }
public partial class BusPipeElementRegistrar : ElementHandlerRegistrar { }
public partial class CableElementRegistration : ElementHandlerRegistrar { }
public partial class CablePipeHandlerRegistrar : ElementHandlerRegistrar { }
public partial class CablePipeLinkElementRegistrar : ElementHandlerRegistrar { }
public partial class CanopyElementRegistrar : ElementHandlerRegistrar { }
public partial class CanopyTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class CeilingElementRegistrar : ElementHandlerRegistrar { }
public partial class CeilingHandlerRegistrar : ElementHandlerRegistrar { }
public partial class ColumnPedestalHandlerRegistration : ElementHandlerRegistrar { }
public partial class ConduitHandlerRegistration : ElementHandlerRegistrar { }
public partial class ConstructionMachineryElementRegistrar : ElementHandlerRegistrar { }
public partial class CopingTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class CurtainWallHandlerBinding : ElementHandlerRegistrar { }
public partial class CushionLayerHandlerRegistration : ElementHandlerRegistrar { }
public partial class DeviceElementRegistration : ElementHandlerRegistrar { }
public partial class DistributionElementRegistrar : ElementHandlerRegistrar { }
public partial class DistributionElementRegistration : ElementHandlerRegistrar { }
public partial class DoorHandlerHolder : ElementHandlerRegistrar { }
public partial class DoorHandlerRegistrar : ElementHandlerRegistrar { }
public partial class DoorWindowHandlerRegistrar : ElementHandlerRegistrar { }
public partial class DormerWindowHandlerRegistrar : ElementHandlerRegistrar { }
public partial class ElectricalEquipmentElementRegistrar : ElementHandlerRegistrar { }
public partial class ElectricalOtherEntsElementRegistrar : ElementHandlerRegistrar { }
public partial class EmbeddedPartHandlerBinding : ElementHandlerRegistrar { }
public partial class FireAttachmentElementRegistrar : ElementHandlerRegistrar { }
public partial class FireCablePipePipeElementRegistrar : ElementHandlerRegistrar { }
public partial class FireDeviceElementRegistrar : ElementHandlerRegistrar { }
public partial class FireDistributionElementRegistrar : ElementHandlerRegistrar { }
public partial class FireElectPipeElementRegistrar : ElementHandlerRegistrar { }
public partial class FireElectricPipeLinkElementRegistrar : ElementHandlerRegistrar { }
public partial class FireHydrantElementRegistrar : ElementHandlerRegistrar { }
public partial class FireOtherEntsElementRegistrar : ElementHandlerRegistrar { }
public partial class FirePipeLinkElementRegistrar : ElementHandlerRegistrar { }
public partial class FireProtectionElementRegistrar : ElementHandlerRegistrar { }
public partial class FireServicePipeElementRegistrar : ElementHandlerRegistrar { }
public partial class FireSprinklerElementRegistrar : ElementHandlerRegistrar { }
public partial class FireValveElementRegistrar : ElementHandlerRegistrar { }
public partial class FixtureElementRegistrar : ElementHandlerRegistrar { }
public partial class FixtureHandlerRegistrar : ElementHandlerRegistrar { }
public partial class FloorAreaElementRegistrar : ElementHandlerRegistrar { }
public partial class FloorFinishHandlerRegistration : ElementHandlerRegistrar { }
public partial class FoundationTrenchEarthworkHandlerRegistrar : ElementHandlerRegistrar { }
public partial class FoundationTrenchLimeBackfillHandlerRegistrar : ElementHandlerRegistrar { }
public partial class FoundationTrenchLimeBackfillUnitHandlerRegistrar : ElementHandlerRegistrar { }
public partial class FuelGasDeviceHandlerRegistrar : ElementHandlerRegistrar { }
public partial class HeatOtherEntsHandlerRegistrar : ElementHandlerRegistrar { }
public partial class HeatingDeviceHandlerRegistrar : ElementHandlerRegistrar { }
public partial class HeatingOtherDeviceHandlerRegistrar : ElementHandlerRegistrar { }
public partial class HeatingPipeAttachmentElementRegistrar : ElementHandlerRegistrar { }
public partial class HeatingPipeAttachmentHandlerRegistrar : ElementHandlerRegistrar { }
public partial class HeatingPipeElementRegistrar : ElementHandlerRegistrar { }
public partial class HeatingPipesHandlerRegistrar : ElementHandlerRegistrar { }
public partial class HeatingPipesLinkHandlerRegistrar : ElementHandlerRegistrar { }
public partial class HeatingValveElementRegistrar : ElementHandlerRegistrar { }
public partial class HeatingValveHandlerRegistrar : ElementHandlerRegistrar { }
public partial class InsulatedWallTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class InsulatedWallUnitHandlerRegistrar : ElementHandlerRegistrar { }
public partial class InsulationLayerTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class IsolatedFootingUnitHandlerRegistrar : ElementHandlerRegistrar { }
public partial class IsolatedFoundationTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class LargeExcavationEarthworkHandlerRegistrar : ElementHandlerRegistrar { }
public partial class LargeExcavationLimeBackfillHandlerRegistrar : ElementHandlerRegistrar { }
public partial class LargeExcavationLimeBackfillUnitHandlerRegistrar : ElementHandlerRegistrar { }
public partial class LightDeviceHandlerRegistrar : ElementHandlerRegistrar { }
public partial class LightningProtectionElementRegistrar : ElementHandlerRegistrar { }
public partial class LintelTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class MaterialYardElementRegistrar : ElementHandlerRegistrar { }
public partial class MullionHandlerBinding : ElementHandlerRegistrar { }
public partial class NicheHandlerRegistration : ElementHandlerRegistrar { }
public partial class PanelHandlerBinding : ElementHandlerRegistrar { }
public partial class PileCapTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class PileCapUnitHandlerRegistrar : ElementHandlerRegistrar { }
public partial class PileTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class PipeAttachmentElementRegistrar : ElementHandlerRegistrar { }
public partial class PipeAttachmentHandlerRegistrar : ElementHandlerRegistrar { }
public partial class PipeDeviceElementRegistrar : ElementHandlerRegistrar { }
public partial class PipeDeviceHandlerRegistrar : ElementHandlerRegistrar { }
public partial class PipeLinkElementRegistration : ElementHandlerRegistrar { }
public partial class PitEarthworkHandlerBinding : ElementHandlerRegistrar { }
public partial class PitLimeSoilBackfillHandlerBinding : ElementHandlerRegistrar { }
public partial class PitLimeSoilBackfillUnitHandlerBinding : ElementHandlerRegistrar { }
public partial class PostCastStripHandlerBinding : ElementHandlerRegistrar { }
public partial class RaftFoundationTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class RailingTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class RampTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class RoofElementRegistrar : ElementHandlerRegistrar { }
public partial class RoomHandlerRegistrar : ElementHandlerRegistrar { }
public partial class SiteComponentElementRegistrar : ElementHandlerRegistrar { }
public partial class SiteGradingElementRegistrar : ElementHandlerRegistrar { }
public partial class SkirtingHandlerRegistrar : ElementHandlerRegistrar { }
public partial class SkylightHandlerBinding : ElementHandlerRegistrar { }
public partial class StairTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class StairWellHandlerRegistration : ElementHandlerRegistrar { }
public partial class StepElementRegistrar : ElementHandlerRegistrar { }
public partial class StraightStairRunTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class StripFoundationTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class StripFoundationUnitTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class StripOpeningHandlerRegistration : ElementHandlerRegistrar { }
public partial class StripWindowHandlerRegistrar : ElementHandlerRegistrar { }
public partial class StructuralColumnTypeHandlerRegistration : ElementHandlerRegistrar { }
public partial class SumpPitHandlerRegistration : ElementHandlerRegistrar { }
public partial class SuspendedCeilingHandlerRegistrar : ElementHandlerRegistrar { }
public partial class SwitchDeviceElementRegistrar : ElementHandlerRegistrar { }
public partial class TerrainElementRegistrar : ElementHandlerRegistrar { }
public partial class TrenchHandlerRegistration : ElementHandlerRegistrar { }
public partial class TrenchUnitHandlerRegistrar : ElementHandlerRegistrar { }
public partial class UtensilElementRegistration : ElementHandlerRegistrar { }
public partial class ValveElementRegistrar : ElementHandlerRegistrar { }
public partial class ValveHandlerRegistrar : ElementHandlerRegistrar { }
public partial class VentPipeLinkElementRegistrar : ElementHandlerRegistrar { }
public partial class VentWaterPipePartsElementRegistrar : ElementHandlerRegistrar { }
public partial class VentilationDeviceElementRegistrar : ElementHandlerRegistrar { }
public partial class VentilationPartsElementRegistrar : ElementHandlerRegistrar { }
public partial class VentilationPipeElementRegistrar : ElementHandlerRegistrar { }
public partial class VentilationWaterPipeElementRegistrar : ElementHandlerRegistrar { }
public partial class VentilationWaterPipeLinkElementRegistrar : ElementHandlerRegistrar { }
public partial class WainscotHandlerRegistrar : ElementHandlerRegistrar { }
public partial class WallFaceHandlerRegistrar : ElementHandlerRegistrar { }
public partial class WallPierHandlerRegistration : ElementHandlerRegistrar { }
public partial class WaterOtherEntsElementRegistrar : ElementHandlerRegistrar { }
public partial class WaterOtherEntsHandlerRegistrar : ElementHandlerRegistrar { }
public partial class WaterPipeElementRegistrar : ElementHandlerRegistrar { }
public partial class WaterPipeLinkElementRegistrar : ElementHandlerRegistrar { }
public partial class WaterPipeLinkHandlerRegistrar : ElementHandlerRegistrar { }
public partial class WeakCurrentPipeElementRegistrar : ElementHandlerRegistrar { }
public partial class WindOtherEntsElementRegistrar : ElementHandlerRegistrar { }
public partial class WindowHandlerRegistrar : ElementHandlerRegistrar { }
