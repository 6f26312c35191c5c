/*
 * Holds the links for one target field: its schema, the parser that computes it, a referenced
 * table and field, the kind of reference path, and a flag for whether the data structures matched.
 * The properties store and return values with no checks. They start as null, the enum's default or
 * false until set, and TGSPSelectFieldInfo builds on this class.
 */
namespace Braletor.BRITETIX.Core
{
    public class TGSPUpdateFieldInfo
    {
        private TGSPParser FParser;
        private TGSPFieldSchema FFieldSchema;
        private TGSPTableSchema FRefTableSchema;
        private TGSPFieldSchema FRefFieldSchema;
        private TGSPRefPathType FRefPathType;
        private bool FDataStruMatched;

        public TGSPParser Parser
        {
            get { return this.FParser; }
            set { this.FParser = value; }
        }

        public TGSPTableSchema RefTableSchema
        {
            get { return this.FRefTableSchema; }
            set { this.FRefTableSchema = value; }
        }

        public TGSPFieldSchema FieldSchema
        {
            get { return this.FFieldSchema; }
            set { this.FFieldSchema = value; }
        }

        public TGSPFieldSchema RefFieldSchema
        {
            get { return this.FRefFieldSchema; }
            set { this.FRefFieldSchema = value; }
        }

        public TGSPRefPathType RefPathType
        {
            get { return this.FRefPathType; }
            set { this.FRefPathType = value; }
        }

        public bool DataStruMatched
        {
            get { return this.FDataStruMatched; }
            set { this.FDataStruMatched = value; }
        }
    }
}
