namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Extended property definitions of a table schema, checked and reported through the schema.
    /// </summary>
    public class TGSPTableSchemaExtPropDefs : BRITETIXExtPropDefs
    {
        TGSPTableSchema FOwner;

        public TGSPTableSchema Owner
        {
            get { return FOwner; }
        }

        public TGSPTableSchemaExtPropDefs(TGSPTableSchema AOwner)
        {
            FOwner = AOwner;
        }

        public override void OnChanged()
        {
            FOwner.OnSchemaChanged();
        }

        public override void OnChanging()
        {
            FOwner.CheckCanModify();
        }
    }
}
