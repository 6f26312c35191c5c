using System;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Grids.Settings;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// 过滤行底层的对象
    /// </summary>
    public class GSPDBGridFilterDataSource
    {
        #region 变量
        private GSPDBGrid _Grid;
        private IGSPModel _FilterModel;
        private IGSPRecord _FilterRecord;
        private IGSPRecord _GenFilterRecord;
        /// <summary>
        /// One flag per column setting, indexed by GetColSettingIndex, not by visual column.
        /// </summary>
        private Boolean[] _ColCanFilters;
        #endregion

        #region 函数
        public GSPDBGridFilterDataSource(GSPDBGrid AOwner)
        {
            _Grid = AOwner;
            Build();
        }
        #endregion

        #region 属性
        /// <summary>
        /// 过滤行的临时数据库，便于情况时直接释放
        /// </summary>
        public IGSPModel FilterModel
        {
            get { return _FilterModel; }
        }

        /// <summary>
        /// 过滤行的临时数据表的记录
        /// </summary>
        public IGSPRecord FilterRecord
        {
            get { return _FilterRecord; }
        }

        #endregion

        #region 方法

        /// <summary>
        /// Column -1 means no column and yields null; any other value is mapped to its column
        /// setting index first.
        /// </summary>
        private GSPDBFieldSetting GetFieldSetting(int ACol)
        {
            if (ACol == -1)
                return null;

            int index = _Grid.GetColSettingIndex(ACol);
            return _Grid.GridSetting.TableSettings[0].FieldSettings[index];
        }

        /// <summary>
        /// Returns the cached translated expression for a column, or an empty string when no model
        /// exists yet.
        /// </summary>
        private String GetGenFilter(int ACol)
        {
            String result;
            int index;
            if (_GenFilterRecord == null)
                result = "";
            else
            {
                index = _Grid.GetColSettingIndex(ACol);
                result = _GenFilterRecord.GetFields(index).AsString;        
            }
            return result;
        }
        
        private void SetGenFilter(int ACol, string Value)
        {
            int index;
            if (_GenFilterRecord == null)
                return;
            else
            {
                index = _Grid.GetColSettingIndex(ACol);
                _GenFilterRecord.GetFields(index).AsString = Value;
            }
        }

        /// <summary>
        /// 根据列索引返回临时数据表的字段值
        /// </summary>
        public IGSPField GetField(int ACol)
        {
            if (_FilterRecord == null)
                return null;

            int index = _Grid.GetColSettingIndex(ACol);
            return _FilterRecord.GetFields(index);
        }

        /// <summary>
        /// 根据列索引返回临时数据表的字段值的过滤表达式
        /// </summary>
        public string GetFilter(int ACol)
        {
            if (_FilterRecord == null)
                return "";

            int index = _Grid.GetColSettingIndex(ACol);
            if (String.IsNullOrEmpty(_FilterRecord.GetFields(index).AsString))
                return "";

            return _FilterRecord.GetFields(index).AsString;
        }

        public void SetFilter(int ACol, String AValue)
        {
            if (_FilterRecord == null)
                return;

            int index = _Grid.GetColSettingIndex(ACol);
            _FilterRecord.GetFields(index).AsString = AValue;
        }

        /// <summary>
        /// Builds a design-mode model with two string tables whose field i matches column setting
        /// i: "Condition" holds the typed filter text, "GenCondition" holds the expression
        /// translated from it. Does nothing when the data source is missing or inactive.
        /// </summary>
        private void Build()
        {
            IGSPTable table;
            IGSPFieldSchema fieldSchema;
            int i;

            if ((_Grid.DataSource != null) && (_Grid.DataSource.Actived))
            {
                _FilterModel = BRITETIXEngine.Instance().CreateModel(false, null);
                _FilterModel.Mode = TGSPMode.gmDesign;
                _FilterModel.Add(_FilterModel.New("FilterDB",""));
                table = _FilterModel.GetDatabases(0).Tables.New(TGSPTableKind.tkPropTable);
                table.Name = "Condition";
                #region 产生用来保存自动生成的过滤表达式的数据库
                IGSPTable genTable;
                genTable = _FilterModel.GetDatabases(0).Tables.New(TGSPTableKind.tkPropTable);
                genTable.Name = "GenCondition";
                #endregion
                _ColCanFilters = new Boolean[_Grid.GridSetting.ColSettings.Count];
                for (i = 0; i < _Grid.GridSetting.ColSettings.Count; i++)
                {
                    fieldSchema = table.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
                    fieldSchema.FieldName = "Field" + i.ToString();
                    fieldSchema.DataType = TGSPDataType.dtString;

                    fieldSchema = genTable.TableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
                    fieldSchema.FieldName = "Field" + i.ToString();
                    fieldSchema.DataType = TGSPDataType.dtString;

                    // Every column is marked filterable when the grid has at least one filter row,
                    // and none otherwise.
                    if (_Grid.GridSetting.FilterRows.Count > 0)
                    {
                        _ColCanFilters[i] = true;
                    }
                    else 
                    {
                        _ColCanFilters[i] = false; 
                    }
                    
                }
                _FilterModel.GetDatabases(0).Tables.Add(table);
                _FilterModel.GetDatabases(0).Tables.Add(genTable);
                // Switching to run mode only after both tables are added lets record 0 of each be
                // read as the single working record.
                _FilterModel.Mode = TGSPMode.gmRuntime;
                _FilterRecord = _FilterModel.GetDatabases(0).Tables[0].GetRecords(0);
                _GenFilterRecord = _FilterModel.GetDatabases(0).Tables[1].GetRecords(0);
            }

        }

        private void Clear()
        {
            _GenFilterRecord = null;
            _FilterRecord = null;
            _FilterModel = null;
        }

        /// <summary>
        /// Joins every column's non-empty filter with "and", each wrapped in parentheses. Column
        /// ACol uses AFilter instead of its stored text, so a pending edit is seen before it is
        /// saved. With filters on columns 0 and 2 the result is "(e0) and (e2)".
        /// </summary>
        private String DoBuildCondition(GSPDBGridFilterType AFilterType, Int32 ACol, String AFilter)
        {
            String filter = String.Empty;
            String condition = String.Empty;

            for (Int32 i = 0; i < _Grid.ColCount; i++)
            {
                if (i == ACol)
                    filter = AFilter;
                else
                    filter = GetFilter(i);
                if (filter != "")
                {
                    Boolean remote = CanRemoteFilter(i);
                    // Local mode skips columns that can filter remotely, and remote mode skips
                    // those that cannot, so the two results never share a column.
                    if (remote && (AFilterType == GSPDBGridFilterType.gftLocal))
                        continue;
                    if (!remote && (AFilterType == GSPDBGridFilterType.gftRemote))
                        continue;
                    String vsGen = GetGenFilter(i);
                    //从grid的表达式构建角度，每一个都要重新构建一遍。因为每次输入框里的值都会改变，符号化之前的条件肯定要变
                    if ((String.IsNullOrEmpty(vsGen)) || i == ACol)
                    {
                        GSPDBFieldSetting fieldSetting;
                        fieldSetting = _Grid.GridSetting.TableSettings[0].FieldSettings[_Grid.GetColSettingIndex(i)];
                        vsGen = GSPDBGridFilterParser.TransExpr(fieldSetting, _Grid.GridSetting.TableSettings[0].Table,
                                                                remote, filter);
                        SetGenFilter(i, vsGen);
                    }  
                    if (vsGen != "")
                    {
                        if (condition == "")
                            condition = String.Format("({0})", vsGen);
                        else
                            condition = String.Format("{0} and ({1})", condition, vsGen);
                    }
                }
            }

            return condition;
        }

        /// <summary>
        /// Null is treated as empty. The change is raised only when the text differs ignoring case,
        /// and before the new text is stored, so the handler still reads the old value through
        /// GetFilter.
        /// </summary>
        public void DoFilter(Int32 ACol, String AFilter)
        {
            if (AFilter == null)
                AFilter = "";
            if (!GetFilter(ACol).ToLower().Equals(AFilter.ToLower()))
            {
                _Grid.DoFilterChanged(ACol, AFilter);
                SetFilter(ACol, AFilter);
            }
        }

        /// <summary>
        /// A field counts as changed in kind when it carries an "_OriginFieldKind" extension
        /// property, whatever its value.
        /// </summary>
        private Boolean FieldKindChanged(IGSPFieldSchema AFieldSchema)
        {
            return (AFieldSchema.ExtPropDefs.Find("_OriginFieldKind") != null);
        }

        /// <summary>
        /// 返回所有过滤条件
        /// </summary>
        public String BuildCondition(Int32 ACol, String AColCondition)
        {
            return DoBuildCondition(GSPDBGridFilterType.gftAll, ACol, AColCondition);
        }

        /// <summary>
        /// 返回所有本地过滤的条件
        /// </summary>
        public String BuildLocalCondition(Int32 ACol, String AColCondition)
        {
            return DoBuildCondition(GSPDBGridFilterType.gftLocal, ACol, AColCondition);
        }

        /// <summary>
        /// 返回所有远程过滤的条件
        /// </summary>
        public String BuildRemoteCondition(Int32 ACol, String AColCondition)
        {
            return DoBuildCondition(GSPDBGridFilterType.gftRemote, ACol, AColCondition);
        }

        /// <summary>
        /// Missing or unparsable "IsNewField" values count as false.
        /// </summary>
        private Boolean IsNewField(IGSPFieldSchema AFieldSchema)
        {
            IGSPExtPropDef extPropDef;
            Boolean result = false;

            extPropDef = AFieldSchema.ExtPropDefs.Find("IsNewField");
            if (extPropDef != null)
            {
                Boolean.TryParse(extPropDef.Value, out result);
            }
            return result;
        }

        /// <summary>
        /// Remote filtering requires a display field schema with no lookup or only a schema lookup,
        /// and neither the field nor any foreign key on its variable path may be flagged as new; a
        /// changed field kind on a foreign key also forces local filtering.
        /// </summary>
        public Boolean CanRemoteFilter(Int32 ACol)
        {
            GSPDBFieldSetting fieldSetting;
            IGSPFieldSchema fieldSchema;

            fieldSetting = GetFieldSetting(ACol);
            if (fieldSetting == null)
                return false;

            fieldSchema = fieldSetting.DisplayFieldSchema;
            if (fieldSchema == null)
                return false;

#if false // 005 has no lookup-schema kind
            if ((fieldSchema.LookupKind != TGSPLookupKind.lkNone) &&
                (fieldSchema.LookupKind != TGSPLookupKind.lkLookupSchema))
#else
            if (fieldSchema.LookupKind != TGSPLookupKind.lkNone)
#endif
            {
                return false;
            }

            String fieldName;
            // The field name is taken from the display expression first, falling back to the edit
            // field name when that is empty.
            fieldName = ConfigurationHelper.TrimFieldName(ConfigurationHelper.TrimExpression(fieldSetting.DisplayExpr));
            if (String.IsNullOrEmpty(fieldName))
                fieldName = ConfigurationHelper.TrimFieldName(fieldSetting.EditFieldName);
            if (!String.IsNullOrEmpty(fieldName))
            {
                IGSPVarInfo VarInfo;

                VarInfo = _Grid.DataSource.ViewProviders[0].View.Table.AnalyzeVarCode(fieldName);
                for (Int32 i = 0; i < VarInfo.ForeignKeyCount; i++)
                {
                    if (IsNewField(VarInfo.GetForeignKeys(i)) || FieldKindChanged(VarInfo.GetForeignKeys(i)))
                        return false;
                }

                return !IsNewField(fieldSchema);
            }

            return !IsNewField(fieldSchema);
        }

        /// <summary>
        /// A column is filterable only when it has a display schema or a display parser and its
        /// per-column flag is set.
        /// </summary>
        public Boolean CanFilter(Int32 ACol)
        {
            GSPDBFieldSetting fieldSetting;
            fieldSetting = GetFieldSetting(ACol);
            if (fieldSetting != null)
            {
                if ((fieldSetting.DisplayFieldSchema != null) ||
                    (fieldSetting.DisplayParser != null))
                {
                    return (_ColCanFilters != null) && _ColCanFilters[_Grid.GetColSettingIndex(ACol)];
                }
            }

            return false;
        }
        #endregion
        #region 执行过滤
        /// <summary>
        /// 用来在过滤时再次初始化数据保存模型，如果已经有模型，则直接返回
        /// 之所以要这个方法，因为grid加载模型的时候有被onGridChange调用多次
        /// 为了减少系统资源的占用，没在onGridChange里新建模型，而放在执行过滤
        /// 当中 
        /// </summary>
        public void Rebuild()
        {
            if (_FilterModel != null)
                return;
            Build();
        }
        #endregion

    }
}
