/*
 * Index record node carrying an integer key, held in a plain field behind a read-write property.
 */
namespace Braletor.BRITETIX.Core
{
    public class TGSPIntKeyIndexRecordNode : TGSPIndexRecordNode
    {
        private int FKeyValue;

        public int KeyValue
        {
            get
            {
                return this.FKeyValue;
            }
            set
            {
                this.FKeyValue = value;
            }
        }

        /// <summary>
        /// KeyValue starts at zero; callers must set it after construction.
        /// </summary>
        public TGSPIntKeyIndexRecordNode(TGSPRecord ARecord, bool AIsNull)
            : base(ARecord, AIsNull)
        {
        }

    }
}
