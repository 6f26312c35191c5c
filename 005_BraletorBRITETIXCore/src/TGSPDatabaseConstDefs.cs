/*
 * Constant definitions owned by a database. The engine is taken from the owning database's model,
 * and modification checks go to the database's schema check. Code uniqueness is checked against
 * the model-level constant list, so a database constant cannot reuse a model constant's code.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.GEP.Core;
    using System;

    public class TGSPDatabaseConstDefs : TGSPTableConstDefs
    {
        private TGSPDatabase _FOwner;
        public TGSPDatabaseConstDefs(TGSPDatabase AOwner)
            : base()
        {
            // An owner is required, because every override dereferences it.
            BRITETIXDebug.Assert(AOwner != null, "");
            this._FOwner = AOwner;
        }
        public override IGEPEngine GetGEPEngine()
        {
            IGEPEngine gEPEngine = this._FOwner.Model.GEPEngine;
            return gEPEngine;
        }
        public override void CheckCanModify()
        {
            this._FOwner.CheckSchemaCanModify();
        }
        protected override void CheckUniqueCode()
        {
            for (int i = 0; i < this.Count; i++)
            {
                // IndexOf on the model's constants returns -1 when the code is absent. Any other
                // result is a clash and raises error 5055.
                if (_FOwner.FModel.FConstDefs.IndexOf(this[i].Code) != -1)
                {
                    BRITETIXException.BRITETIXDatabaseErrorFmt(string.Format("常量代码[{0}]与上级常量重名",
                        this[i].Code), this._FOwner,
                        5055);
                }
            }
        }
        /// <summary>
        /// Maps exception ids to database errors: 0 is an index out of range, 10 an empty code, 11
        /// and 12 a duplicate code or alias (both reported as a duplicate code), 20 carries the
        /// given exception's message, 21 an empty value and 22 an invalid value. Id 20 without an
        /// exception, and any unknown id, do nothing.
        /// </summary>
        protected void HandleException(int AExceptionID, TGSPSchemaDef ASchemaDef, Exception ex = null)
        {
            switch (AExceptionID)
            {
                case 0:
                    BRITETIXException.BRITETIXDatabaseError("下标访问越界", this._FOwner,
                        50, null);
                    break;
                case 10:
                    BRITETIXException.BRITETIXDatabaseError("常量代码不能为空", this._FOwner,
                        5012, null);
                    break;
                case 11:
                case 12:
                    BRITETIXException.BRITETIXDatabaseErrorFmt(string.Format("常量代码[{0}]已存在",
                        ASchemaDef.Code), this._FOwner,
                        5010);
                    break;
                case 20:
                    if (ex != null)
                    {
                        BRITETIXException.BRITETIXDatabaseError(ex.Message, this._FOwner, -1, ex);
                    }
                    break;
                case 21:
                    BRITETIXException.BRITETIXDatabaseErrorFmt(string.Format("常量{0}值不能为空",
                        ASchemaDef.Code), this._FOwner,
                        5017);
                    break;
                case 22:
                    BRITETIXException.BRITETIXDatabaseErrorFmt(string.Format("常量{0}值{1}非法",
                        ASchemaDef.Code, (ASchemaDef as TGSPConstDef).Value), this._FOwner,
                        5018);
                    break;
                default:
                    break;
            }
            return;
        }
        /// <summary>
        /// Empty override, so edits to this list are not forwarded to an owner table schema.
        /// </summary>
        public override void OnSchemaChanged()
        {
        }
    }
}
