/*
 * Doubly linked node wrapping a record. CurrentIndex is not stored; it is read from the record's
 * ID each time.
 */
namespace Braletor.BRITETIX.Core
{
    public unsafe class TGSPInsertRecordHashNode
    {
        internal int CurrentIndex
        {
            get
            {
                return this.Record.ID;
            }
        }

        internal TGSPRecord Record { get; set; }

        internal TGSPInsertRecordHashNode PrevNode { get; set; }

        internal TGSPInsertRecordHashNode NextNode { get; set; }
    }
}
