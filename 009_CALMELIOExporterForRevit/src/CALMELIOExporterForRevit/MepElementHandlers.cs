/*
 * Declares one handler type per MEP element kind, each an empty subclass that inherits all its
 * behavior from PipeBasedElementHandler or ElementHandler. Giving one kind behavior of its own
 * means adding members to its class here, while a change to either base reaches every class
 * declared on it below.
 */
namespace CALMELIOExporterForRevit
{
    /// <summary>
    /// The MEP handlers (water, heating and gas, electrical, fire, ventilation, weak current). Like
    /// WaterPipeElementHandler they add nothing of their own: pipes and conduits derive from
    /// PipeBasedElementHandler, fittings, devices and the other MEP kinds from ElementHandler.
    /// </summary>
    public class BusPipeElementHandler : PipeBasedElementHandler { }
    /// <summary>
    /// These PipeBasedElementHandler subclasses declare nothing, so any difference between two of
    /// them can come only from code that looks at the runtime type itself.
    /// </summary>
    public class CablePipeElementHandler : PipeBasedElementHandler { }
    /// <summary>
    /// The order of these declarations has no effect at runtime; within each base they are kept in
    /// ordinal name order, with the Chinese-named type last among the pipe handlers because its
    /// characters sort after ASCII.
    /// </summary>
    public class FireCablePipePipeElementHandler : PipeBasedElementHandler { }
    public class FireElectPipeElementHandler : PipeBasedElementHandler { }
    public class FireServicePipeElementHandler : PipeBasedElementHandler { }
    public class HeatingPipesElementHandler : PipeBasedElementHandler { }
    public class VentilationPipeElementHandler : PipeBasedElementHandler { }
    public class VentilationWaterPipeElementHandler : PipeBasedElementHandler { }
    public class WeakCurrentCablePipeElementHandler : PipeBasedElementHandler { }
    public class WeakCurrentPipeElementHandler : PipeBasedElementHandler { }
    /// <summary>
    /// The identifier mixes Chinese characters with ASCII letters, which C# allows; code that names
    /// this type must use exactly these characters.
    /// </summary>
    public class 电线导管ElementHandler : PipeBasedElementHandler { }
    /// <summary>
    /// From here on the classes derive from ElementHandler directly, so they get nothing that
    /// PipeBasedElementHandler declares for itself.
    /// </summary>
    public class CablePipeLinkElementHandler : ElementHandler { }
    public class DistributionElementHandler : ElementHandler { }
    public class ElectricalEquipmentElementHandler : ElementHandler { }
    public class ElectricalOtherEntsElementHandler : ElementHandler { }
    public class FireAttachmentElementHandler : ElementHandler { }
    public class FireDeviceElementHandler : ElementHandler { }
    public class FireDistributionElementHandler : ElementHandler { }
    public class FireElectricPipeLinkElementHandler : ElementHandler { }
    public class FireHydrantElementHandler : ElementHandler { }
    public class FireOtherEntsElementHandler : ElementHandler { }
    public class FirePipeLinkElementHandler : ElementHandler { }
    public class FireProtectionElementHandler : ElementHandler { }
    public class FireSprinklerElementHandler : ElementHandler { }
    public class FireValveElementHandler : ElementHandler { }
    public class FixtureElementHandler : ElementHandler { }
    public class FuelGasDeviceElementHandler : ElementHandler { }
    public class HeatOtherEntsElementHandler : ElementHandler { }
    public class HeatingDeviceElementHandler : ElementHandler { }
    public class HeatingOtherDeviceElementHandler : ElementHandler { }
    public class HeatingPipeAttachmentElementHandler : ElementHandler { }
    public class HeatingPipesLinkElementHandler : ElementHandler { }
    public class HeatingValveElementHandler : ElementHandler { }
    public class LightDeviceElementHandler : ElementHandler { }
    public class LightningProtectionElementHandler : ElementHandler { }
    public class PipeAttachmentElementHandler : ElementHandler { }
    public class PipeDeviceElementHandler : ElementHandler { }
    public class SwitchDeviceElementHandler : ElementHandler { }
    public class ValveElementHandler : ElementHandler { }
    public class VentPipeLinkElementHandler : ElementHandler { }
    public class VentWaterPipePartsElementHandler : ElementHandler { }
    public class VentilationDeviceElementHandler : ElementHandler { }
    public class VentilationPartsElementHandler : ElementHandler { }
    public class VentilationWaterPipeLinkElementHandler : ElementHandler { }
    /// <summary>
    /// WaterOtherEnts and WindOtherEnts, like HeatOtherEnts and FireOtherEnts, are separate types
    /// that share no base but ElementHandler, so a change meant for all of them belongs in
    /// ElementHandler or in each class.
    /// </summary>
    public class WaterOtherEntsElementHandler : ElementHandler { }
    public class WaterPipeLinkElementHandler : ElementHandler { }
    public class WeakCurrentDeviceElementHandler : ElementHandler { }
    public class WeakCurrentPipeLinkElementHandler : ElementHandler { }
    public class WeakCurrentUtensilElementHandler : ElementHandler { }
    public class WeakDistributionElementHandler : ElementHandler { }
    public class WindOtherEntsElementHandler : ElementHandler { }
}
