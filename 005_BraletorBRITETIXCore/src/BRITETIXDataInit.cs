/*
 * Registers a fixed set of data factory classes with GEPDataFactoryTypeCenter, each under the byte
 * code that its own static DataType property returns. BRITETIXDataInit implements
 * IGSPInitialization, so callers that go through that interface reach the registration through
 * Initialization. RegisterTypes stays static, so it can also be called without an instance. The
 * registrations do not depend on one another; what matters is that each code is paired with its
 * own factory type.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.GEP.Core;

    public class BRITETIXDataInit : IGSPInitialization
    {
        /// <summary>
        /// Each call passes the code read from the factory's own static DataType together with the
        /// factory's Type rather than an instance, so a code and its class cannot drift apart. For
        /// example, TGEPModelDataFactory is filed under 50 and TGEPDatabaseDataFactory under 0x33
        /// (51).
        /// </summary>
        public static void RegisterTypes()
        {
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPIntegerProviderFactory.DataType, typeof(TGEPIntegerProviderFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPFloatProviderFactory.DataType, typeof(TGEPFloatProviderFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPDateTimeProviderFactory.DataType, typeof(TGEPDateTimeProviderFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPBooleanProviderFactory.DataType, typeof(TGEPBooleanProviderFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPStringProviderFactory.DataType, typeof(TGEPStringProviderFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPIntegerProviderListFactory.DataType, typeof(TGEPIntegerProviderListFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPFloatProviderListFactory.DataType, typeof(TGEPFloatProviderListFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPDateTimeProviderListFactory.DataType, typeof(TGEPDateTimeProviderListFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPBooleanProviderListFactory.DataType, typeof(TGEPBooleanProviderListFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPStringProviderListFactory.DataType, typeof(TGEPStringProviderListFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPModelDataFactory.DataType, typeof(TGEPModelDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPDatabaseDataFactory.DataType, typeof(TGEPDatabaseDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPTableDataFactory.DataType, typeof(TGEPTableDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPRecordDataFactory.DataType, typeof(TGEPRecordDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPFieldDataFactory.DataType, typeof(TGEPFieldDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPDataIntfDataFactory.DataType, typeof(TGEPDataIntfDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPViewDataFactory.DataType, typeof(TGEPViewDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPDatabaseDynArrayDataFactory.DataType, typeof(TGEPDatabaseDynArrayDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPTableDynArrayDataFactory.DataType, typeof(TGEPTableDynArrayDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPRecordDynArrayDataFactory.DataType, typeof(TGEPRecordDynArrayDataFactory));
        }

        /// <summary>
        /// This is the interface entry point and adds nothing beyond the static registration, so
        /// calling both it and RegisterTypes repeats every registration.
        /// </summary>
        public void Initialization()
        {
            RegisterTypes();
        }
    }
}
