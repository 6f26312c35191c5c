/*
 * Holds the field's before-update and after-update event lists. Both are created in the
 * constructor and never reassigned, so they are never null. The same two list objects are returned
 * by both the public properties, typed as concrete lists, and the explicit IGSPFieldEventContainer
 * properties.
 */
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    public class TGSPFieldEventContainer : IGSPFieldEventContainer
    {
        private TGSPBeforeUpdateFieldEventList FOnBeforeUpdateField;
        private TGSPAfterUpdateFieldEventList FOnAfterUpdateField;

        public TGSPBeforeUpdateFieldEventList BeforeUpdateEventList
        {
            get { return FOnBeforeUpdateField; }
        }

        public TGSPAfterUpdateFieldEventList AfterUpdateEventList
        {
            get { return FOnAfterUpdateField; }
        }

        public TGSPFieldEventContainer()
        {
            FOnBeforeUpdateField = new TGSPBeforeUpdateFieldEventList();
            FOnAfterUpdateField = new TGSPAfterUpdateFieldEventList();
        }

        /// <summary>
        /// The explicit interface properties let interface callers get the lists without the
        /// concrete types appearing in the interface.
        /// </summary>
        IGSPBeforeUpdateFieldEventList IGSPFieldEventContainer.BeforeUpdateEventList
        {
            get { return FOnBeforeUpdateField; }
        }

        IGSPAfterUpdateFieldEventList IGSPFieldEventContainer.AfterUpdateEventList
        {
            get { return FOnAfterUpdateField; }
        }
    }
}
