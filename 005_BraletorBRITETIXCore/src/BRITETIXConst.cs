/*
 * Holds the engine's shared constants, typed list classes that bind BraletorList to the IGSP list
 * interfaces, and two adapters that turn BRITETIX delegates into the IGSP mode-change event
 * interfaces. Each list class adds no storage of its own. Its explicit Delete, Exchange and Move
 * forward their arguments unchanged to the BraletorList base, so callers holding only the
 * interface reach the base behaviour. Each handler keeps one delegate from its constructor and
 * calls it only when it is not null.
 */
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXConst
    {
        public const string cBRITETIXEngineVersion = "2.3.11";

        /// <summary>
        /// This shares the '?' character with cParamMark, so a '?' in text cannot tell an error
        /// reference from a parameter mark by the character alone.
        /// </summary>
        public const char cErrorRefCode = '?';
        public const char cParamMark = '?';
        public const char cRefForeignKeyMark = '~';
        public const char cVariableMark = '@';

        /// <summary>
        /// Scalar provider kinds take codes 30 to 35, in the order Integer, Float, String, Boolean,
        /// Datetime, Int64.
        /// </summary>
        public const int edtIntegerProvider = 30;
        public const int edtFloatProvider = 31;
        public const int edtStringProvider = 32;
        public const int edtBooleanProvider = 33;
        public const int edtDatetimeProvider = 34;
        public const int edtInt64Provider = 35;

        /// <summary>
        /// Each list kind is its scalar kind plus 10 and keeps the same order. For example,
        /// edtStringProvider 32 pairs with edtStringProviderList 42, and edtInt64Provider 35 pairs
        /// with edtInt64ProviderList 45.
        /// </summary>
        public const int edtIntegerProviderList = 40;
        public const int edtFloatProviderList = 41;
        public const int edtStringProviderList = 42;
        public const int edtBooleanProviderList = 43;
        public const int edtDatetimeProviderList = 44;
        public const int edtInt64ProviderList = 45;

        /// <summary>
        /// Codes 50 to 56 cover model, database, table, record, field, data and view, in a range
        /// apart from the provider codes, so one int can name any of these kinds without overlap.
        /// </summary>
        public const int edtModel = 50;
        public const int edtDatabase = 51;
        public const int edtTable = 52;
        public const int edtRecord = 53;
        public const int edtField = 54;
        public const int edtData = 55;
        public const int edtView = 56;

        /// <summary>
        /// Dynamic array kinds exist only for database, table and record (60 to 62). Field, data
        /// and view have no array code here.
        /// </summary>
        public const int edtDatabaseDynArray = 60;
        public const int edtTableDynArray = 61;
        public const int edtRecordDynArray = 62;
    }

    public class TGSPPickItem
    {
        /// <summary>
        /// Leaves DisplayText and PickResult null until they are assigned.
        /// </summary>
        public TGSPPickItem() { }

        /// <summary>
        /// Stores both strings as given, with no check for null or empty values.
        /// </summary>
        public TGSPPickItem(string displayText, string pickResult)
        {
            DisplayText = displayText;
            PickResult = pickResult;
        }

        public string DisplayText { get; set; }

        public string PickResult { get; set; }
    }

    // IGSPPickItemList = BraletorList<TGSPPickItem>
    public class BRITETIXPickItemList : BraletorList<TGSPPickItem>, IGSPPickItemList
    {
        /// <summary>
        /// Starts empty through the BraletorList base constructor.
        /// </summary>
        public BRITETIXPickItemList()
            : base()
        {
        }

        /// <summary>
        /// Explicit interface members are reachable only through an IGSPPickItemList reference.
        /// Each one passes its index arguments straight to BraletorList, so the base decides how
        /// out-of-range indices are handled.
        /// </summary>
        void IGSPPickItemList.Delete(int a)
        {
            base.Delete(a);
        }

        void IGSPPickItemList.Exchange(int a, int b)
        {
            base.Exchange(a, b);
        }

        void IGSPPickItemList.Move(int a, int b)
        {
            base.Move(a, b);
        }
    }

    // IGSPForeignKeyFieldSchemaList = BraletorList<IGSPForeignKeyFieldSchema>
    public class BRITETIXForeignKeyFieldSchemaList : BraletorList<IGSPForeignKeyFieldSchema>, IGSPForeignKeyFieldSchemaList
    {
        public BRITETIXForeignKeyFieldSchemaList()
            : base()
        {
        }

        /// <summary>
        /// Same forwarding as the other lists: the interface call reaches BraletorList.Delete with
        /// the index untouched.
        /// </summary>
        void IGSPForeignKeyFieldSchemaList.Delete(int a)
        {
            base.Delete(a);
        }

        void IGSPForeignKeyFieldSchemaList.Exchange(int a, int b)
        {
            base.Exchange(a, b);
        }

        void IGSPForeignKeyFieldSchemaList.Move(int a, int b)
        {
            base.Move(a, b);
        }
    }

    // IGSPDatabaseList = BraletorList<IGSPDatabase>
    public class BRITETIXDatabaseList : BraletorList<IGSPDatabase>, IGSPDatabaseList
    {
        public BRITETIXDatabaseList()
            : base()
        {
        }

        /// <summary>
        /// Removal by position is done by the base list. This class keeps no extra state to update.
        /// </summary>
        void IGSPDatabaseList.Delete(int a)
        {
            base.Delete(a);
        }

        void IGSPDatabaseList.Exchange(int a, int b)
        {
            base.Exchange(a, b);
        }

        void IGSPDatabaseList.Move(int a, int b)
        {
            base.Move(a, b);
        }
    }

    // IGSPTableList = BraletorList<IGSPTable>
    public class BRITETIXTableList : BraletorList<IGSPTable>, IGSPTableList
    {
        public BRITETIXTableList()
            : base()
        {
        }

        /// <summary>
        /// Delete, Exchange and Move here behave exactly as BraletorList defines them for IGSPTable
        /// items.
        /// </summary>
        void IGSPTableList.Delete(int a)
        {
            base.Delete(a);
        }

        void IGSPTableList.Exchange(int a, int b)
        {
            base.Exchange(a, b);
        }

        void IGSPTableList.Move(int a, int b)
        {
            base.Move(a, b);
        }
    }

    // IGSPFieldList = BraletorList<IGSPField>
    public class BRITETIXFieldList : BraletorList<IGSPField>, IGSPFieldList
    {
        public BRITETIXFieldList()
            : base()
        {
        }

        /// <summary>
        /// Forwards to the base, so removing a field by index follows BraletorList's own rules.
        /// </summary>
        void IGSPFieldList.Delete(int a)
        {
            base.Delete(a);
        }

        void IGSPFieldList.Exchange(int a, int b)
        {
            base.Exchange(a, b);
        }

        void IGSPFieldList.Move(int a, int b)
        {
            base.Move(a, b);
        }
    }

    // IGSPProviderList = BraletorList<IGSPProvider>
    public class BRITETIXProviderList : BraletorList<IGSPProvider>, IGSPProviderList
    {
        public BRITETIXProviderList()
            : base()
        {
        }

        /// <summary>
        /// Provider entries are removed by the base list. No index translation happens here.
        /// </summary>
        void IGSPProviderList.Delete(int a)
        {
            base.Delete(a);
        }

        void IGSPProviderList.Exchange(int a, int b)
        {
            base.Exchange(a, b);
        }

        void IGSPProviderList.Move(int a, int b)
        {
            base.Move(a, b);
        }
    }

    // IGSPViewList = BraletorList<IGSPView>
    public class BRITETIXViewList : BraletorList<IGSPView>, IGSPViewList
    {
        public BRITETIXViewList()
            : base()
        {
        }

        /// <summary>
        /// Forwards the index unchanged to BraletorList.Delete.
        /// </summary>
        void IGSPViewList.Delete(int a)
        {
            base.Delete(a);
        }

        void IGSPViewList.Exchange(int a, int b)
        {
            base.Exchange(a, b);
        }

        void IGSPViewList.Move(int a, int b)
        {
            base.Move(a, b);
        }
    }

    // IGSPFieldKindList = BraletorList<TGSPFieldKind>
    public class BRITETIXFieldKindList : BraletorList<TGSPFieldKind>, IGSPFieldKindList
    {
        public BRITETIXFieldKindList()
            : base()
        {
        }

        /// <summary>
        /// TGSPFieldKind values are stored by the base list, and this wrapper only routes the
        /// interface call to it.
        /// </summary>
        void IGSPFieldKindList.Delete(int a)
        {
            base.Delete(a);
        }

        void IGSPFieldKindList.Exchange(int a, int b)
        {
            base.Exchange(a, b);
        }

        void IGSPFieldKindList.Move(int a, int b)
        {
            base.Move(a, b);
        }

    }

    // IGSPIntegerList = BraletorList<int>
    public class BRITETIXIntegerList : BraletorList<int>, IGSPIntegerList
    {
        public BRITETIXIntegerList()
            : base()
        {
        }

        /// <summary>
        /// The int argument here is a position in the list, not a value to search for and remove.
        /// </summary>
        void IGSPIntegerList.Delete(int a)
        {
            base.Delete(a);
        }

        void IGSPIntegerList.Exchange(int a, int b)
        {
            base.Exchange(a, b);
        }

        void IGSPIntegerList.Move(int a, int b)
        {
            base.Move(a, b);
        }
    }

    // IGSPStringList = BraletorList<string>
    public class BRITETIXStringList : BraletorList<string>, IGSPStringList
    {
        public BRITETIXStringList()
            : base()
        {
        }

        /// <summary>
        /// Like the int list, this deletes by position. A string value cannot be passed to remove a
        /// matching entry.
        /// </summary>
        void IGSPStringList.Delete(int a)
        {
            base.Delete(a);
        }

        void IGSPStringList.Exchange(int a, int b)
        {
            base.Exchange(a, b);
        }

        void IGSPStringList.Move(int a, int b)
        {
            base.Move(a, b);
        }
    }

    public class TGSPBeforeModeChangeHandler : IGSPBeforeModeChangeEvent
    {
        /// <summary>
        /// A null delegate is accepted. OnBeforeModeChange then does nothing.
        /// </summary>
        private BRITETIXBeforeModeChangeEvent Event;

        public TGSPBeforeModeChangeHandler(BRITETIXBeforeModeChangeEvent AEvent)
        {
            Event = AEvent;
        }

        /// <summary>
        /// ACanChange is passed by reference, so the delegate can change it and the caller sees the
        /// new value. With no delegate, it keeps whatever value the caller set.
        /// </summary>
        public void OnBeforeModeChange(IGSPModel AModel, TGSPMode ANewMode, ref bool ACanChange)
        {
            if (Event != null)
            {
                Event(AModel, ANewMode, ref ACanChange);
            }
        }
    }

    public class TGSPAfterModeChangeHandler : IGSPAfterModeChangeEvent
    {
        /// <summary>
        /// May be null, in which case OnAfterModeChange is a no-op.
        /// </summary>
        private BRITETIXAfterModeChangeEvent Event;

        public TGSPAfterModeChangeHandler(BRITETIXAfterModeChangeEvent AEvent)
        {
            Event = AEvent;
        }

        /// <summary>
        /// Hands the delegate the model and the mode it left, or does nothing when no delegate was
        /// supplied.
        /// </summary>
        public void OnAfterModeChange(IGSPModel AModel, TGSPMode AOldMode)
        {
            if (Event != null)
            {
                Event(AModel, AOldMode);
            }
        }
    }
}
