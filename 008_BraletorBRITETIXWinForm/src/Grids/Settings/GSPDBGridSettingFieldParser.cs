/*
 * Evaluates one compiled expression against a single grid field, answering its variables from an
 * IGSPField and that field's cell setting. The constructor compiles the expression and resolves
 * variable types through OnGetVarType, which stamps each variable node's Tag with a marker.
 * Evaluate stores the handler, setting, field, row and column in properties and then runs the
 * parser, whose value callback OnGetVarValue switches on those Tag markers and reads the stored
 * context. Because that context is shared state, each Evaluate call fully replaces the previous
 * field's values. Dispose detaches the value callback and releases the parser.
 */
using System;
using System.Collections;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.Common;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    public class GSPDBGridSettingFieldParser : IDisposable
    {
        /// <summary>
        /// These values are positions in GSPDBGridSettingConsts.CFieldVarCodes. OnGetVarValue
        /// subtracts 1000 from a node's Tag and compares the result with them, so entry i of that
        /// array must match the constant whose value is i.
        /// </summary>
        public const int fvFieldName = 0;
        public const int fvAliasName = 1;
        public const int fvFieldKind = 2;
        public const int fvDataType = 3;
        public const int fvReadonly = 4;
        public const int fvIsCalcField = 5;
        public const int fvIsExprField = 6;
        public const int fvIsNull = 7;
        public const int fvDataIsNull = 8;
        public const int fvIsInvalid = 9;
        public const int fvExtStatus = 10;
        public const int fvColNo = 11;
        public const int fvIsLabel = 12;
        public const int fvTitleName = 13;
        public const int fvEditFieldName = 14;
        public const int fvDisplayExpr = 15;
        public const int fvExtData = 16;
        public const int fvColIdentity = 17;
        public const int fvCellIdentity = 18;
        /// <summary>
        /// Replaced on every Evaluate call. It is raised only after the fvReadonly variable has
        /// been given its default value.
        /// </summary>
        public BRITETIXGetGridRecordVarValueEventHandler GetVarValue = null;

        /// <summary>
        /// Both wrappers are built once. The type handler is passed to SetExpression at
        /// construction, while the value handler is attached only in Evaluate.
        /// </summary>
        private TGEPQueryVarValueHandler _queryVarValueHandler;
        private TGEPQueryVarDataTypeHandler _queryVarDataTypeHandler;

        public IGEPParser Parser { get; private set; }
        public GSPDBCustomFieldSetting FieldSetting { get; private set; }
        public IGSPField Field { get; private set; }
        public int Row { get; private set; }
        public int Col { get; private set; }

        public GSPDBGridSettingFieldParser(IGEPEngine AGEPEngine, string exp)
        {
            _queryVarValueHandler = new TGEPQueryVarValueHandler(new GEPQueryVarValueEvent(OnGetVarValue));
            _queryVarDataTypeHandler = new TGEPQueryVarDataTypeHandler(new GEPQueryVarDataTypeEvent(OnGetVarType));
            Parser = AGEPEngine.CreateParser();
            // Text between '[' and ']' is skipped by the code scanner, and text between '{' and
            // '}' is treated as a comment before the expression is compiled.
            Parser.RegisterIgnoreCodeDelimiter('[', ']');
            Parser.RegisterCommentDelimiter('{', '}');
            Parser.SetExpression(exp, _queryVarDataTypeHandler, null, null, null, null);
        }

        /// <summary>
        /// Compares the variable code with each CFieldVarCodes entry, ignoring case. On a match at
        /// index i it takes CDataTypes[i] and tags the node 1000 + i; for example, a match at index
        /// 3 gives Tag 1003, which OnGetVarValue reads as fvDataType. The first match wins.
        /// </summary>
        protected void OnGetVarType(IGEPVarNode node, out byte datatype, object info)
        {
            datatype = 0;
            string codename = node.VarCode;
            for (int i = GSPDBGridSettingConsts.CFieldVarCodes.GetLowerBound(0); i <= GSPDBGridSettingConsts.CFieldVarCodes.GetUpperBound(0); i++)
                if (codename.ToLower().Equals(GSPDBGridSettingConsts.CFieldVarCodes[i].ToLower()))
                {
                    datatype = GSPDBGridSettingConsts.CDataTypes[i];
                    node.Tag = 1000 + i;
                    return;
                }
            // A code that is not in the table but carries an extended property code is tagged
            // -100. Any other code leaves datatype 0 and the Tag unset.
            if (ConfigurationHelper.ExtractExtPropCode(codename) != "")
            {
                datatype = fvIsLabel;
                node.Tag = -100;
                return;
            }
        }

        /// <summary>
        /// Fills node.Data from the stored Field and FieldSetting according to the Tag set in
        /// OnGetVarType. The first switch covers field-based values, the second covers
        /// setting-based values, and the -100 branch covers extended properties.
        /// </summary>
        protected void OnGetVarValue(IGEPVarNode node, object info)
        {
            string s;
            IGSPExtPropDef extPropDef;

            if (Field != null)
            {
                switch ((int)node.Tag - 1000)
                {
                    case fvFieldName:
                        node.Data.AsString = Field.FieldName;
                        break;
                    case fvAliasName:
                        node.Data.AsString = Field.FieldSchema.AliasName;
                        break;
                    case fvFieldKind:
                        node.Data.AsInteger = ((int)Field.FieldSchema.FieldKind);
                        break;
                    case fvDataType:
                        node.Data.AsInteger = ((int)Field.DataType);
                        break;
                    case fvReadonly:
                        node.Data.AsBoolean = Field.Readonly;
                        break;
                    case fvIsCalcField:
                        node.Data.AsBoolean = Field.FieldSchema.FieldKind == TGSPFieldKind.fkCalc;
                        break;
                    case fvIsExprField:
                        // Both calculated and expression fields count as expression fields.
                        node.Data.AsBoolean = (new ArrayList(new TGSPFieldKind[] { TGSPFieldKind.fkCalc, TGSPFieldKind.fkExpr }).Contains(Field.FieldSchema.FieldKind));
                        break;
                    case fvIsNull:
                        node.Data.AsBoolean = Field.IsNull;
                        break;
                    case fvDataIsNull:
                        node.Data.AsBoolean = Field.DataIsNull;
                        break;
                    case fvIsInvalid:
                        node.Data.AsBoolean = Field.IsInvalid;
                        break;
                    case fvExtStatus:
                        node.Data.AsBoolean = Field.ExtStatus;
                        break;
                }
            }
            else
            {
                // With no field, field-based variables fall back to fixed defaults: empty names,
                // -1 for kind and data type, and true for read-only and both null checks.
                switch ((int)node.Tag - 1000)
                {
                    case fvFieldName:
                        node.Data.AsString = string.Empty;
                        break;
                    case fvAliasName:
                        node.Data.AsString = string.Empty;
                        break;
                    case fvFieldKind:
                        node.Data.AsInteger = (int)-1;
                        break;
                    case fvDataType:
                        node.Data.AsInteger = (int)-1;
                        break;
                    case fvReadonly:
                        node.Data.AsBoolean = true;
                        break;
                    case fvIsExprField:
                        node.Data.AsBoolean = false;
                        break;
                    case fvIsCalcField:
                        node.Data.AsBoolean = false;
                        break;
                    case fvIsNull:
                        node.Data.AsBoolean = true;
                        break;
                    case fvDataIsNull:
                        node.Data.AsBoolean = true;
                        break;
                    case fvIsInvalid:
                        node.Data.AsBoolean = false;
                        break;
                    case fvExtStatus:
                        node.Data.AsBoolean = false;
                        break;
                }
            }

            // These values come from FieldSetting and Col alone, so they are produced whether or
            // not a field is present. FieldSetting must be set before evaluation.
            switch ((int)node.Tag - 1000)
            {
                case fvColNo:
                    node.Data.AsInteger = Col;
                    break;
                case fvIsLabel:
                    node.Data.AsBoolean = FieldSetting.IsLabel;
                    break;
                case fvTitleName:
                    node.Data.AsString = GetTitleName();
                    break;
                case fvEditFieldName:
                    node.Data.AsString = FieldSetting.EditFieldName;
                    break;
                case fvExtData:
                    node.Data.AsString = FieldSetting.ExtData;
                    break;
                case fvDisplayExpr:
                    node.Data.AsString = FieldSetting.DisplayExpr;
                    break;
                case fvColIdentity:
                    node.Data.AsString = GetColIdentity();
                    break;
                case fvCellIdentity:
                    node.Data.AsString = GetCellIdentity();
                    break;
            }

            // Looks up the extracted property code in the field schema's extended property
            // definitions. Both a missing definition and a missing field give an empty string.
            if ((int)node.Tag == -100)
            {
                s = ConfigurationHelper.ExtractExtPropCode(node.VarCode);
                if (Field != null)
                {
                    extPropDef = Field.FieldSchema.ExtPropDefs.Find(s);
                    if (extPropDef != null)
                        node.Data.AsString = extPropDef.Value;
                    else
                        node.Data.AsString = string.Empty;
                }
                else
                {
                    node.Data.AsString = string.Empty;
                }
            }

            // Only for the read-only variable, the handler receives the node after its default
            // value has been written, so the handler can change node.Data; the record argument is
            // null.
            if (((int)node.Tag - 1000) == fvReadonly && GetVarValue != null)
                GetVarValue(this, new BRITETIXGetGridRecordVarValueEventArgs(Row, Col, node, null));
        }

        /// <summary>
        /// All context must be stored before Parser.Evaluate, because the value callback reads
        /// these properties while evaluation runs.
        /// </summary>
        public void Evaluate(BRITETIXGetGridRecordVarValueEventHandler getVarValueHandler, GSPDBCustomFieldSetting setting, IGSPField field, int row, int col)
        {
            GetVarValue = getVarValueHandler;
            FieldSetting = setting;
            Field = field;
            Row = row;
            Col = col;
            Parser.OnQueryVarValue = _queryVarValueHandler;
            Parser.Evaluate(null, null, null);
        }

        private string GetCellIdentity()
        {
            string s = FieldSetting.CellIdentity;
            return s;
        }

        /// <summary>
        /// A GSPDBFieldSetting resolves through its Index in the grid's column settings, and a
        /// GSPDBRecordFieldSetting through its ColNo. Any other setting type yields null.
        /// </summary>
        private string GetColIdentity()
        {
            string s;
            if (FieldSetting is GSPDBFieldSetting)
            {
                int idx = FieldSetting.Index;
                s = (FieldSetting as GSPDBFieldSetting).GridSetting.ColSettings[idx].Identity;
            }
            else
                if (FieldSetting is GSPDBRecordFieldSetting)
                {
                    int row = (FieldSetting as GSPDBRecordFieldSetting).ColNo;
                    s = (FieldSetting as GSPDBRecordFieldSetting).RecordGridSetting.GetColIdentitys(row);
                }
                else
                    s = null;
            return s;
        }

        /// <summary>
        /// Record cells have no title. Any other setting must be a GSPDBFieldSetting or the cast
        /// throws. The method takes this column's cell from every title row, using the caption for
        /// label cells and the evaluated result otherwise.
        /// </summary>
        private string GetTitleName()
        {
            if (FieldSetting is GSPDBRecordFieldSetting)
                return "";

            ArrayList titles = new ArrayList();
            GSPDBFieldSetting fsDB = (GSPDBFieldSetting)FieldSetting;
            int Index = fsDB.Index;
            GSPDBGridSetting gsSetting = fsDB.Owner.TableSetting.GridSetting;

            for (int i = 0; i < gsSetting.TitleRows.Count; i++)
            {
                GSPDBTitleCell cSetting = gsSetting.TitleRows[i][Index];
                if (cSetting.IsLabel)
                {
                    titles.Add(cSetting.Caption);
                }
                else
                {
                    GSPDBGridSettingParser cParser = cSetting.Parser;
                    cParser.GetVarValue = cParser.GetVarValue;
                    try
                    {
                        cParser.Evaluate(cParser.Row, cParser.Col, null);
                        titles.Add(cParser.Parser.Result.AsString);
                    }
                    catch
                    {
                        // A title cell whose evaluation throws contributes the grid's
                        // InvalidValueLabel instead of stopping the whole title.
                        titles.Add(gsSetting.InvalidValueLabel);
                    }
                }
            }

            // Skips blank entries and joins the rest with '|'. Only the first kept entry is
            // trimmed; for example, "Sales ", "", " Q1" give "Sales| Q1".
            string s = "";
            for (int i = 0; i < titles.Count; i++)
            {
                if (((string)titles[i]).Trim() != "")
                    if (s == "")
                        s = ((string)titles[i]).Trim();
                    else
                        s += '|' + (string)titles[i];
            }
            return s;
        }

        /// <summary>
        /// Detaches the value callback before disposing the parser. Because Parser is set to null,
        /// a second Dispose does nothing, but Evaluate cannot be used afterwards.
        /// </summary>
        public void Dispose()
        {
            GetVarValue = null;
            if (this.Parser != null)
            {
                this.Parser.OnQueryVarValue = null;
                GrandSysUtils.DisposeObject((object)Parser, true);
                this.Parser = null;
            }
        }
    }
}
