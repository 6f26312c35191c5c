/*
 * Describes one output column of a select: its name, source expression, statistic type and
 * property list, on top of the reference links it inherits. StatBuffer and StatIsNull form an
 * accumulator pair. StatIsNull starts true, so until a value is stored the statistic reads as null
 * rather than as the buffer's default 0.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.BRITETIX;
    using Braletor.BRITETIX.Core;

    public class TGSPSelectFieldInfo : TGSPUpdateFieldInfo
    {
        private string FFieldName = string.Empty;
        private string FExpr = string.Empty;
        private TGSPStatType FStatType;
        private BRITETIXKeyValueItems FFieldPropDefs;
        private double FStatBuffer;
        private bool FStatIsNull;

        public TGSPSelectFieldInfo()
        {
            this.FFieldPropDefs = new BRITETIXKeyValueItems(null, ';');
            this.FStatIsNull = true;
        }

        public string FieldName
        {
            get { return this.FFieldName; }
            set { this.FFieldName = value; }
        }

        public BRITETIXKeyValueItems FieldPropDefs
        {
            get { return this.FFieldPropDefs; }
        }

        public string Expr
        {
            get { return this.FExpr; }
            set { this.FExpr = value; }
        }

        public TGSPStatType StatType
        {
            get { return this.FStatType; }
            set { this.FStatType = value; }
        }

        public double StatBuffer
        {
            get { return this.FStatBuffer; }
            set { this.FStatBuffer = value; }
        }

        public bool StatIsNull
        {
            get { return this.FStatIsNull; }
            set { this.FStatIsNull = value; }
        }
    }
}
