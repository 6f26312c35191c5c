/*
 * Holds the model's six event lists, one before and one after each of mode change, sub-model
 * retrieval and update application. Each list is created once in the constructor and never
 * reassigned, so none is ever null. Each list object is returned both through a public property
 * typed as the concrete list and through an explicit IGSPModelEventContainer property typed as the
 * matching interface. Code holding either the class or the interface therefore attaches to the
 * same list.
 */
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    public class TGSPModelEventContainer : IGSPModelEventContainer
    {
        private TGSPBeforeModeChangeEventList FOnBeforeModeChange;
        private TGSPAfterModeChangeEventList FOnAfterModeChange;
        private TGSPBeforeGetSubModelEventList FOnBeforeGetSubModel;
        private TGSPAfterGetSubModelEventList FOnAfterGetSubModel;
        private TGSPBeforeApplyUpdateEventList FOnBeforeApplyUpdate;
        private TGSPAfterApplyUpdateEventList FOnAfterApplyUpdate;

        public TGSPBeforeModeChangeEventList BeforeModeChangeEventList
        {
            get { return FOnBeforeModeChange; }
        }

        public TGSPAfterModeChangeEventList AfterModeChangeEventList
        {
            get { return FOnAfterModeChange; }
        }

        public TGSPBeforeGetSubModelEventList BeforeGetSubModelEventList
        {
            get { return FOnBeforeGetSubModel; }
        }

        public TGSPAfterGetSubModelEventList AfterGetSubModelEventList
        {
            get { return FOnAfterGetSubModel; }
        }

        public TGSPBeforeApplyUpdateEventList BeforeApplyUpdateEventList
        {
            get { return FOnBeforeApplyUpdate; }
        }

        public TGSPAfterApplyUpdateEventList AfterApplyUpdateEventList
        {
            get { return FOnAfterApplyUpdate; }
        }

        /// <summary>
        /// All six lists must exist before any property is read, because the getters return the
        /// fields directly with no lazy creation.
        /// </summary>
        public TGSPModelEventContainer()
        {
            FOnBeforeModeChange = new TGSPBeforeModeChangeEventList();
            FOnAfterModeChange = new TGSPAfterModeChangeEventList();
            FOnBeforeGetSubModel = new TGSPBeforeGetSubModelEventList();
            FOnAfterGetSubModel = new TGSPAfterGetSubModelEventList();
            FOnBeforeApplyUpdate = new TGSPBeforeApplyUpdateEventList();
            FOnAfterApplyUpdate = new TGSPAfterApplyUpdateEventList();
        }

        /// <summary>
        /// Explicit implementations hide these interface-typed properties from callers of the
        /// class, who see only the concrete-typed properties above.
        /// </summary>
        IGSPBeforeModeChangeEventList IGSPModelEventContainer.BeforeModeChangeEventList
        {
            get { return FOnBeforeModeChange; }
        }

        IGSPAfterModeChangeEventList IGSPModelEventContainer.AfterModeChangeEventList
        {
            get { return FOnAfterModeChange; }
        }

        IGSPBeforeGetSubModelEventList IGSPModelEventContainer.BeforeGetSubModelEventList
        {
            get { return FOnBeforeGetSubModel; }
        }

        IGSPAfterGetSubModelEventList IGSPModelEventContainer.AfterGetSubModelEventList
        {
            get { return FOnAfterGetSubModel; }
        }

        IGSPBeforeApplyUpdateEventList IGSPModelEventContainer.BeforeApplyUpdateEventList
        {
            get { return FOnBeforeApplyUpdate; }
        }

        IGSPAfterApplyUpdateEventList IGSPModelEventContainer.AfterApplyUpdateEventList
        {
            get { return FOnAfterApplyUpdate; }
        }
    }
}
