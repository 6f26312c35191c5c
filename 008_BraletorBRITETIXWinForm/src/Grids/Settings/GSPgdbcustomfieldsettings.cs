/*
 * Defines the shared base for per-column field settings of a grid: edit, display and save field
 * names, a display expression, a save rule, a cell format and extension data. Subclasses supply
 * the table, schema, design mode, position and owning grid setting through abstract members, and
 * this base uses them to check names and build parsers. Compile checks the edit and save field
 * names against the table, then builds the display parser and the save-rule parser;
 * ClearCompileInfo disposes both. AnalyzeDisplayExpr reports which schema field a pure
 * field-reference display expression points to. Settings are written to and read from a stream in
 * a fixed order.
 */
using System;
using System.Collections.Generic;


using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using System.IO;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 自定义字段设置项抽象类
    /// 无论是表头还是内容区行都应该有自定义的字段
    /// </summary>
    public abstract class GSPDBCustomFieldSetting
    {

        public int MergeID { get; set; }
        public string EditFieldName { get; set; }
        /// <summary>
        /// 值显示表达式，缺省情况下等于=EditFieldName。
        /// 默认情况下可编辑，可点击，可显示编辑器
        /// </summary>
        public string DisplayExpr { get; set; }
        public string SaveFieldName { get; set; }
        public string SaveRule { get; set; }
        public string NullValDisplayStr { get; set; }

        /// <summary>
        /// 单元格标识，用于特殊渲染。
        /// 后台控制器在GetCellData中通过grid.Owner.Cells获取
        /// 识别字符串后自定义选择渲染器对象.
        /// </summary>
        public virtual string CellIdentity { get; set; }

        /// <summary>
        /// 用于显示列表内容的编辑器名称。
        /// 
        /// 默认情况下可编辑，可点击，可显示编辑器
        /// </summary>
        public string EditorName { get; set; }
        public string ExtData { get; set; }
        public BRITETIXExtPropDefs ExtPropDefs { get; private set; }
        public GSPDBCellFormat CellFormat { get; set; }
        public bool EditTextIsDisplayText { get; set; }
        public virtual int DisplayExprDataType { get; private set; }

        /// <summary>
        /// 值显示表达式分析器
        /// </summary>
        public GSPDBGridSettingParser DisplayParser { get; private set; }

        /// <summary>
        /// 获取保存规则解析器。
        /// </summary>
        public GSPDBGridSettingSaveRuleParser SaveRuleParser { get; private set; }

        /// <summary>
        /// Zero when no display parser exists, such as before Compile or after ClearCompileInfo.
        /// </summary>
        public int VarCount
        {
            get
            {
                if (DisplayParser == null)
                {
                    return 0;
                }
                return DisplayParser.VarCount;
            }
        }

        public IList<string> VarCodes
        {
            get
            {
                // Unlike VarCount, VarCodes and VarInfos read the parser directly and need a built
                // display parser.
                return DisplayParser.VarCodes;
            }
        }
        public IList<IGSPVarInfo> VarInfos
        {
            get
            {
                return DisplayParser.VarInfos;
            }
        }


        public virtual bool IsLabel { get; protected set; }

        /// <summary>
        /// 获取在设置对象所附加的表格设置对象的设计时模式
        /// </summary>
        protected abstract bool DesignMode
        {
            get;
        }
        /// <summary>
        /// 获取在设置对象所附加的表格设置对象的表索引
        /// </summary>
        protected abstract int TableIndex
        {
            get;
        }
        /// <summary>
        /// 获取在设置对象所附加的表格设置对象的路径名
        /// </summary>
        protected abstract string RefFullName
        {
            get;
        }
        /// <summary>
        /// 获取在设置对象所附加的表格设置对象
        /// </summary>
        public abstract GSPDBCustomGridSetting CustomGridSetting
        {
            get;
        }
        protected abstract void OnRefreshValue(object sender, RefreshValueEventArgs e);
        public abstract int Index { get; }


        public abstract IGSPTable Table { get; }
        public abstract IGSPTableSchema TableSchema { get; }




        public bool DisplayExprIsFieldName
        {
            get
            {
                // True for an empty DisplayExpr, because BuildDisplayExpr then uses the edit
                // field; otherwise true only when the last BuildDisplayParser found a single field
                // variable.
                return string.IsNullOrEmpty(DisplayExpr) || _displayExprIsFieldName;
            }
        }
        public string DisplayFieldName
        {
            get
            {
                // Returns null unless the display expression is a field reference. An empty
                // expression gives EditFieldName; otherwise the text after the first character is
                // trimmed, so "= &Date" gives "&Date", and FindFieldSchema later strips the
                // marker.
                if (!DisplayExprIsFieldName)
                {
                    return null;
                }

                if (string.IsNullOrEmpty(DisplayExpr))
                {
                    return EditFieldName;
                }
                else
                {
                    return DisplayExpr.Substring(1).Trim();
                }
            }
        }
        public IGSPFieldSchema DisplayFieldSchema
        {
            get
            {
                // Null when no table is attached or the display expression is not a field
                // reference.
                if (!DisplayExprIsFieldName || Table == null)
                {
                    return null;
                }
                return FindFieldSchema(DisplayFieldName);
            }
        }
        public IGSPFieldSchema EditFieldSchema
        {
            get
            {
                if (string.IsNullOrEmpty(EditFieldName) || TableSchema == null)
                {
                    return null;
                }
                return FindFieldSchema(EditFieldName);
            }
        }

        /// <summary>
        /// Set only by BuildDisplayParser and reset by ClearCompileInfo; it is not serialized.
        /// </summary>
        private bool _displayExprIsFieldName;

        /// <summary>
        /// All text members start empty rather than null, and EditTextIsDisplayText ends up false.
        /// </summary>
        public GSPDBCustomFieldSetting()
        {
            EditFieldName = string.Empty;
            DisplayExpr = string.Empty;
            SaveFieldName = string.Empty;
            SaveRule = string.Empty;
            NullValDisplayStr = string.Empty;
            ExtData = string.Empty;
            EditorName = string.Empty;
            CellIdentity = string.Empty;
            CellFormat = new GSPDBCellFormat();

            ExtPropDefs = new BRITETIXExtPropDefs();

            EditTextIsDisplayText = true;
            _displayExprIsFieldName = false;

            EditTextIsDisplayText = false;
        }

        /// <summary>
        /// The outputs default to null and -1 when the expression is not a field reference. Outside
        /// design mode it reads the first variable of the parser built by Compile, so Compile must
        /// have run. In design mode it builds a parser and reads the same data, then clears IsLabel
        /// and disposes the parser in finally, even if building threw.
        /// </summary>
        public void AnalyzeDisplayExpr(out IGSPTableSchema tableSchema, out int fieldIndex)
        {
            tableSchema = null;
            fieldIndex = -1;

            if (!DesignMode)
            {
                if (_displayExprIsFieldName)
                {
                    tableSchema = DisplayParser.VarInfos[0].TableSchema;
                    fieldIndex = DisplayParser.VarInfos[0].FieldIndex;
                }
                return;
            }

            try
            {
                BuildDisplayParser();
            }
            finally
            {
                IsLabel = false;

                if (_displayExprIsFieldName)
                {
                    tableSchema = DisplayParser.VarInfos[0].TableSchema;
                    fieldIndex = DisplayParser.VarInfos[0].FieldIndex;
                }

                if (DisplayParser != null)
                {
                    DisplayParser.Dispose();
                    DisplayParser = null;
                }
            }
        }

        #region Internal Methods

        /// <summary>
        /// An empty display expression falls back to "=" plus the edit field, so EditFieldName
        /// Price gives "=Price"; if both are empty, the result is empty.
        /// </summary>
        private string BuildDisplayExpr()
        {
            string result;

            result = DisplayExpr;
            if (string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(EditFieldName))
            {
                result = string.Format("={0}", EditFieldName);
            }

            return result;
        }

        /// <summary>
        /// 生成在显示表达式分析器。
        /// </summary>
        protected void BuildDisplayParser()
        {
            string temp;
            _displayExprIsFieldName = false;
            IsLabel = false;

            if (TableSchema == null)
            {
                return;
            }

            temp = BuildDisplayExpr();

            if (ConfigurationHelper.TextIsLabel(temp))
            {
                IsLabel = true;
                return;
            }

            if (!string.IsNullOrEmpty(temp))
            {
                if (temp.StartsWith("="))
                {
                    temp = temp.Substring(1).Trim();
                    if (!string.IsNullOrEmpty(temp))
                    {
                        if (temp[0] == '&')
                        {
                            temp = temp.Substring(1).Trim();
                            if (!IsExprEnumDateTimeField(temp))
                            {
                                throw new GSPDBDisplayExprException(
                                    string.Format(Strings.SInvalidFieldNameMark, RefFullName, BuildDisplayExpr()),
                                    TableIndex,
                                    Index);
                            }
                        }
                        else if (temp[0] == '#')
                        {
                            temp = temp.Substring(1).Trim();
                        }
                    }
                    if (string.IsNullOrEmpty(temp))
                    {
                        throw new GSPDBDisplayExprException(
                            string.Format(Strings.SInvalidDisplayExpr, RefFullName, BuildDisplayExpr()),
                             TableIndex,
                            Index);
                    }
                }

                try
                {
                    // A parser from an earlier build is disposed before it is replaced, and the
                    // new parser forwards value refreshes to the subclass's OnRefreshValue.
                    if (DisplayParser != null)
                    {
                        DisplayParser.Dispose();
                    }
                    DisplayParser = new GSPDBGridSettingParser(CustomGridSetting, temp, Table);
                    DisplayParser.RefreshValue += new RefreshValueEventHandler(OnRefreshValue);

                    if (DisplayParser.Parser.Root != null)
                    {

                        // The expression counts as a plain field reference only when the parse
                        // tree root is a variable node, there is exactly one variable, and that
                        // variable resolves to a field index.
                        _displayExprIsFieldName = DisplayParser.Parser.Root.NodeType == TGEPNodeType.ntVar &&
                            DisplayParser.VarCount == 1 &&
                            DisplayParser.VarInfos[0] != null &&
                            DisplayParser.VarInfos[0].FieldIndex != -1;
                    }
                }
                catch
                {
                    // Any failure while building, including one from the parser constructor, is
                    // rethrown as a display expression error that carries the table and column
                    // position.
                    throw new GSPDBDisplayExprException(
                        string.Format(Strings.SInvalidDisplayExpr, RefFullName, BuildDisplayExpr()),
                        TableIndex,
                        Index);
                }
            }
        }

        /// <summary>
        /// 生成保存规则解析器。
        /// </summary>
        protected void BuildSaveRuleParser()
        {
            // The old save-rule parser is always disposed, so an empty SaveRule leaves none; a
            // failure building a new one is reported as a save rule error.
            if (SaveRuleParser != null)
            {
                SaveRuleParser.Dispose();
                SaveRuleParser = null;
            }

            if (!string.IsNullOrEmpty(SaveRule))
            {
                try
                {
                    SaveRuleParser = new GSPDBGridSettingSaveRuleParser(CustomGridSetting, SaveRule, Table);
                }
                catch
                {
                    throw new GSPDBSaveRuleException(
                        string.Format(Strings.SInvalidSaveRule, RefFullName, SaveRule),
                        TableIndex,
                        Index);
                }
            }
        }

        #endregion

        /// <summary>
        /// Does nothing when no schema is attached. The edit field name, and the save name
        /// (SaveFieldName, or EditFieldName when that is empty), must resolve to a field; a leading
        /// &amp; also requires an enum or date-time field, and a leading # is removed. Parsers are
        /// built only after both names pass.
        /// </summary>
        public virtual void Compile()
        {
            string temp;
            if (TableSchema == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(EditFieldName))
            {
                if (EditFieldName[0] == '&')
                {
                    temp = EditFieldName.Substring(1);
                    if (!IsExprEnumDateTimeField(temp))
                    {
                        throw new GSPDBFieldNameException(
                            string.Format(Strings.SInvalidFieldNameMark, RefFullName, SaveRule),
                            TableIndex,
                            Index);
                    }
                }
                else if (EditFieldName[0] == '#')
                {
                    temp = EditFieldName.Substring(1);
                }
                else
                {
                    temp = EditFieldName;
                }
                if (!IsValidFieldName(temp))
                {
                    throw new GSPDBFieldNameException(
                        string.Format(Strings.SInvalidFieldName, RefFullName, SaveRule),
                        TableIndex,
                        Index);
                }
            }

            string saveFieldName;
            if (string.IsNullOrEmpty(SaveFieldName))
            {
                saveFieldName = EditFieldName;
            }
            else
            {
                saveFieldName = SaveFieldName;
            }

            if (!string.IsNullOrEmpty(saveFieldName))
            {
                if (saveFieldName[0] == '&')
                {
                    saveFieldName = saveFieldName.Substring(1);
                    if (!IsExprEnumDateTimeField(saveFieldName))
                    {
                        throw new GSPDBSaveFieldNameException(
                            string.Format(Strings.SInvalidFieldNameMark, RefFullName, SaveRule),
                            TableIndex,
                            Index);
                    }
                }
                else if (saveFieldName[0] == '#')
                {
                    saveFieldName = saveFieldName.Substring(1);
                }
                if (!IsValidFieldName(saveFieldName))
                {
                    throw new GSPDBSaveFieldNameException(
                        string.Format(Strings.SInvalidSaveFieldName, RefFullName, SaveRule),
                        TableIndex,
                        Index);
                }
            }

            BuildDisplayParser();
            BuildSaveRuleParser();
            ExtPropDefs.Compile();
        }

        /// <summary>
        /// Afterwards VarCount is zero, and DisplayExprIsFieldName stays true only for an empty
        /// DisplayExpr.
        /// </summary>
        public virtual void ClearCompileInfo()
        {
            if (DisplayParser != null)
            {
                DisplayParser.Dispose();
            }
            if (SaveRuleParser != null)
            {
                SaveRuleParser.Dispose();
            }

            DisplayParser = null;
            SaveRuleParser = null;
            _displayExprIsFieldName = false;
            ExtPropDefs.ClearCompileInfo();
        }

        /// <summary>
        /// Reads in the same order SaveToStream writes. Expression-like texts use the memo form and
        /// names use the string form, so each field must keep the same form on both sides.
        /// </summary>
        public virtual void LoadFromStream(Stream stream)
        {
            MergeID = StreamHelper.ReadIntFromStream(stream);
            EditFieldName = StreamHelper.ReadStrFromStream(stream);
            DisplayExpr = StreamHelper.ReadMemoFromStream(stream);
            SaveFieldName = StreamHelper.ReadStrFromStream(stream);
            SaveRule = StreamHelper.ReadMemoFromStream(stream);
            NullValDisplayStr = StreamHelper.ReadMemoFromStream(stream);
            ExtData = StreamHelper.ReadMemoFromStream(stream);
            EditTextIsDisplayText = StreamHelper.ReadBoolFromStream(stream);
            EditorName = StreamHelper.ReadStrFromStream(stream);
            CellIdentity = StreamHelper.ReadMemoFromStream(stream);

            CellFormat.LoadFromStream(stream);
            ExtPropDefs.LoadFromStream(stream);
        }

        public virtual void SaveToStream(Stream stream)
        {
            StreamHelper.WriteIntToStream(stream, MergeID);
            StreamHelper.WriteStrToStream(stream, EditFieldName);
            StreamHelper.WriteMemoToStream(stream, DisplayExpr);
            StreamHelper.WriteStrToStream(stream, SaveFieldName);
            StreamHelper.WriteMemoToStream(stream, SaveRule);
            StreamHelper.WriteMemoToStream(stream, NullValDisplayStr);
            StreamHelper.WriteMemoToStream(stream, ExtData);
            StreamHelper.WriteBoolToStream(stream, EditTextIsDisplayText);
            StreamHelper.WriteStrToStream(stream, EditorName);
            StreamHelper.WriteMemoToStream(stream, CellIdentity);

            CellFormat.SaveToStream(stream);
            ExtPropDefs.SaveToStream(stream);
        }
        #region Internal Methods

        /// <summary>
        /// Strips leading &amp; and # markers and looks the name up in the table schema. If that
        /// fails, it asks the table to analyze the name as a variable code and uses the schema
        /// field that code points to. Table must be set; the result is null for an empty name or no
        /// match.
        /// </summary>
        protected IGSPFieldSchema FindFieldSchema(string fieldName)
        {
            IGSPFieldSchema result;
            IGSPVarInfo varInfo;

            if (string.IsNullOrEmpty(fieldName))
            {
                return null;
            }

            fieldName = fieldName.TrimStart('&', '#');
            result = Table.TableSchema.FieldSchemas.Find(fieldName);
            if (result == null)
            {
                varInfo = Table.AnalyzeVarCode(fieldName);
                if (varInfo != null)
                {
                    if (varInfo.FieldIndex != -1)
                    {
                        result = varInfo.TableSchema.FieldSchemas[varInfo.FieldIndex];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True for an enum field or a date-time field; false when the name resolves to no field.
        /// </summary>
        protected bool IsExprEnumDateTimeField(string fieldName)
        {
            IGSPFieldSchema fieldSchema;

            fieldSchema = FindFieldSchema(fieldName);
            if (fieldSchema == null)
            {
                return false;
            }

            return fieldSchema.FieldKind == TGSPFieldKind.fkEnum
                || fieldSchema.FieldKind == TGSPFieldKind.fkEnum
                || fieldSchema.DataType == TGSPDataType.dtDateTime;
        }
        protected bool IsValidFieldName(string fieldName)
        {
            return FindFieldSchema(fieldName) != null;
        }

        #endregion

    }


    /// <summary>
    /// A typed collection of field settings that adds nothing to the base collection.
    /// </summary>
    public class GSPDBCustomFieldSettings<T> : CollectionBase<T>
        where T : GSPDBCustomFieldSetting
    {

    }
}
