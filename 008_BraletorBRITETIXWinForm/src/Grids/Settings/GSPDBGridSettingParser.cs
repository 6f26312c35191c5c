using System;
using System.Collections;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids.Settings {

	/// <summary>
	/// This class compiles one grid cell expression and evaluates it for a given row, column and
	/// record. Variable types are resolved through callbacks from the parser.
	/// </summary>
	public class GSPDBGridSettingParser : IDisposable {
		private GSPDSVRefreshValueEventHandler _refreshValueHandler;
		public BRITETIXDataSourceVarHandler DataSourceVarHandler { get; private set; }
		public event RefreshValueEventHandler RefreshValue;

		private TGEPQueryVarDataTypeHandler _getVarTypeHandler;
		// 包含条件宏扩展标记的取数据类型句柄。
		private TGEPQueryVarDataTypeHandler _getVarTypeExHandler;
		public BRITETIXGetGridRecordVarValueEventHandler GetVarValue { get; set; }
		public int Row { get; private set; }
		public int Col { get; private set; }
		public IGSPTable Table { get; private set; }
		public IGSPRecord EvalRecord { get; private set; }
		public ArrayList VarEvaluators { get; private set; }
		public string OriginExpr { get; private set; }
		public GSPDBCustomGridSetting GridSetting { get; set; }
		public IList<string> VarCodes { get; private set; }
		public IList<IGSPVarInfo> VarInfos { get; private set; }
		public int VarCount { 
			get {
				return VarInfos.Count;
			}
		}
		public IGEPParser Parser { get; private set; }
		/// <summary>
		/// 分析器求值后的结果类型
		/// </summary>
		public int ResultDataType {
			get { return Parser.ResultDataType; }
		}

		private void AddVarCode(string varCode, out IGSPVarInfo varInfo) {
			varInfo = Table.AnalyzeVarCode(varCode);
			VarCodes.Add(varCode);
			VarInfos.Add(varInfo);
		}
		/// <summary>
		/// The exp argument must not be empty, because exp[0] is read before any check. A leading
		/// '=' is dropped before the data-source handler sees the expression.
		/// </summary>
		public GSPDBGridSettingParser(GSPDBCustomGridSetting setting, string exp, IGSPTable table) {
			this._getVarTypeHandler = new TGEPQueryVarDataTypeHandler(DoGetVarType);
			this._getVarTypeExHandler = new TGEPQueryVarDataTypeHandler(DoGetVarTypeEx);
			this._refreshValueHandler = new GSPDSVRefreshValueEventHandler(OnRefreshValueWarp);
			
			GridSetting = setting;
			OriginExpr = exp;
			Table = table;
			// Without a table, the engine's default parser is used. Lookups that need a table
			// schema then fail, or report no type.
			if(Table != null) {
				Parser = Table.GEPEngine.CreateParser();
			}else {
				Parser = BRITETIXEngine.Instance().DefaultGEPEngine.CreateParser();
			}
			// Text in [] is treated as code to ignore, and text in {} is treated as a comment.
			Parser.RegisterIgnoreCodeDelimiter('[', ']');
			Parser.RegisterCommentDelimiter('{', '}');
			VarInfos = new List<IGSPVarInfo>();
			VarCodes = new List<string>();
			
			string realExp;
			if(exp[0] == '=') {
				realExp = exp.Substring(1);
			} else {
				realExp = exp;
			}
			
			VarEvaluators = new ArrayList();
			if(!string.IsNullOrEmpty(realExp)) {
			    DataSourceVarHandler = new BRITETIXDataSourceVarHandler(GridSetting, realExp , this._refreshValueHandler, null, null);
			}
			// No expression is set until this runs. If the expression after '=' was empty, no
			// data-source handler exists and the parser is left without an expression.
			OnRefreshValue();
		}
		private void OnRefreshValueWarp(object sender, GSPDSVRefreshValueEventArgs e) {
			OnRefreshValue();
		}
		protected virtual void DoGetVarType(IGEPVarNode node, out byte datetype, object info) {
			byte h;
			
			string varCode = node.VarCode;
			if(!DoHandleGridSettingVarCode(varCode, node, out h)) {
				if(!DoHandleSimpleVarCode(varCode, node, out h)) {
					throw new BRITETIXConfigurationException(string.Format(Strings.SInvalidCode, varCode));
				}
			}
			datetype = h;
		}
		
		/// <summary>
		/// 处理条件宏扩展标记
		/// </summary>
		/// <param name="varCode"></param>
		/// <param name="datetype"></param>
		/// <returns></returns>
		public bool DoGetVarTypeEx_HandleCondMacro(string varCode, out byte datetype) {
			bool result = false;
			datetype = 0;
			
			int nPos_1 = varCode.IndexOf('[');
			
			if (nPos_1 <= 1){
				return result;
			}
			
			int nPos_2 = varCode.LastIndexOf(']');
			
			if (nPos_2 < nPos_1) {
				return result;
			}
			
			// The code is claimed as a macro even when no schema or type is found, and the type is
			// then left at 0.
			result = true;
			
			
			if (this.TableSchema() == null) {
				return result;
			}

			string newVarCode = varCode.Substring(0, nPos_1)
				+ "[]"
				+ varCode.Substring(nPos_2 + 1);
			
			IGSPVarInfo aInfo = this.TableSchema().Table.AnalyzeVarCode(newVarCode);
			if(aInfo != null) {
				datetype = aInfo.DataType;
			}
			
			return result;
		}

		/// <summary>
		/// If the data-source handler is null here, this throws. It is only set up when the
		/// expression is non-empty.
		/// </summary>
		protected virtual void DoGetVarTypeEx(IGEPVarNode node, out byte datetype, object info) {
			string varCode = node.VarCode;
			if(DoHandleGridSettingVarCode(varCode, node, out datetype)) {
				return;
			}

			GSPDBVarCodeInfo aInfo;
			//解析是数据源变量
			if(!DataSourceVarHandler.ParserDataSourceVarCode(varCode, out aInfo)) {
				if(!DoGetVarTypeEx_HandleCondMacro(varCode, out datetype)) {
					DoHandleSimpleVarCode(varCode, node, out datetype);
				}
			} else {
				// An empty variable code after a data-source prefix is typed as an integer.
				if(aInfo.VarCode == "") {
					datetype = TGEPDataType.dtInteger;
					return;
				}
				
				BRITETIXViewProvider aProvider;
				aProvider = aInfo.View;
				// If no view is named, the data source's first view provider is used.
				if (aProvider == null && aInfo.DataSource.ViewProviders.Count > 0) {
					aProvider = aInfo.DataSource.ViewProviders[0].ViewProvider;
				}
				if (aProvider != null && aProvider.TableIntf != null) {
					var aVarInfo = aProvider.TableIntf.AnalyzeVarCode(aInfo.VarCode);
					if(aVarInfo != null){
						datetype = aVarInfo.DataType;
					}
				}
			}
		}
		protected virtual void DoGetVarValue(IGEPVarNode node, object info) {
			if(GetVarValue != null) {
				GetVarValue(this, new BRITETIXGetGridRecordVarValueEventArgs(this.Row, this.Col, node, this.EvalRecord, this.VarEvaluators));
			}
		}
		/// <summary>
		/// 处理表格设置变量。
		/// </summary>
		/// <param name="varCode"></param>
		/// <param name="node"></param>
		/// <param name="datatype"></param>
		/// <returns>处理成功否</returns>
		protected bool DoHandleGridSettingVarCode(string varCode, IGEPVarNode node, out byte datatype) {
			bool result = true;

			if (varCode.ToLower().Equals( "@Level".ToLower()) ){
				datatype = TGEPDataType.dtInteger;
				node.Tag = -2;
			} else if (varCode.ToLower().Equals( "@RowNo".ToLower()) ){
				datatype = TGEPDataType.dtInteger;
				node.Tag = -3;
			} else if (varCode.ToLower().Equals( "@OrderNo".ToLower()) ){
				datatype = TGEPDataType.dtInteger;
				node.Tag = -4;
			} else if (varCode.ToLower().Equals( "@IsRoot".ToLower()) ){
				datatype = TGEPDataType.dtBoolean;
				node.Tag = -5;
			} else if (varCode.ToLower().Equals( "@IsLeaf".ToLower()) ){
				datatype = TGEPDataType.dtBoolean;
				node.Tag = -6;
			} else if (varCode.ToLower().Equals( "@IsTotal".ToLower()) ){
				datatype = TGEPDataType.dtBoolean;
				node.Tag = -7;
			} else if (varCode.ToLower().Equals( "@IsLabel".ToLower()) ){
				datatype = TGEPDataType.dtBoolean;
				node.Tag = -8;
			} else if (varCode.ToLower().Equals( "@CurrentRowNo".ToLower()) ){
				datatype = TGEPDataType.dtInteger;
				node.Tag = -9;
			} else if (varCode.ToLower().Equals( "@CellValue".ToLower()) ){
				datatype = TGEPDataType.dtString;
				node.Tag = -10;
			} else if (varCode.ToLower().Equals( "@RecNo".ToLower()) ){
				datatype = TGEPDataType.dtInteger;
				node.Tag = -11;
			} else if (varCode.ToLower().Equals( "@ColNo".ToLower()) ){
				datatype = TGEPDataType.dtInteger;
				node.Tag = -12;
			} else {
				datatype = 0;
				result = false;
			}

			return result;
		}
		/// <summary>
		/// 处理简单变量。
		/// </summary>
		/// <param name="varCode"></param>
		/// <param name="node"></param>
		/// <param name="datetype"></param>
		/// <returns>处理成功否</returns>
		protected bool DoHandleSimpleVarCode(string varCode, IGEPVarNode node, out byte datetype) {
			bool result = true;
			datetype = 0;
			if(this.TableSchema() == null) {
				return false;
			}
			if(new ArrayList(new char[] { GSPDBGridSettingConsts.CExpressionMark, GSPDBGridSettingConsts.CLookupMark }).Contains(varCode[0])) {
				int nInd = this.TableSchema().FieldSchemas.IndexOf(varCode.Substring(1));
				node.Tag = nInd;
				IGSPVarInfo varInfo;
				AddVarCode(varCode.Substring(1), out varInfo);
				if(nInd != -1) {
					datetype = TGEPDataType.dtString;
					return result;
				}
				if(varInfo == null || varInfo.FieldIndex == -1) {
					return false;
				}
				if(varInfo.TableSchema != this.TableSchema()) {
					return false;
				}
				datetype = TGEPDataType.dtString;
				node.Tag = varInfo.FieldIndex;
			} else {
				int nInd = this.TableSchema().FieldSchemas.IndexOf(varCode);
				if(nInd != -1) {
					// Expression fields are tagged -100, which matches CExtPropsTag, and are typed
					// as strings.
					if(this.TableSchema().FieldSchemas[nInd].FieldKind == TGSPFieldKind.fkExpr) {
						node.Tag = -100;
						datetype = TGEPDataType.dtString;
						return result;
					}
					node.Tag = nInd;
					datetype = BRITETIXHelper.TransDataType(this.TableSchema().FieldSchemas[nInd].DataType);
					IGSPVarInfo aVarInfo;
					AddVarCode(varCode, out aVarInfo);
				} else {
					// A tag of -1 marks a variable that is not a local field. Its type comes from
					// the table's analysis of the code.
					node.Tag = -1;
					IGSPVarInfo varInfo;
					AddVarCode(varCode, out varInfo);
					if(varInfo == null) {
						return false;
					}
					datetype = varInfo.DataType;
				}
			}
			return result;
		}
		/// <summary>
		/// The previous record is restored and the evaluators are cleared even if evaluation
		/// throws, so a nested call leaves the outer state as it was.
		/// </summary>
		public void Evaluate(int row, int col, IGSPRecord evalRecord) {
			IGSPRecord saveRecord = null;
			try {
				this.Row = row;
				this.Col = col;
				saveRecord = this.EvalRecord;
				this.EvalRecord = evalRecord;
				this.Parser.OnQueryVarValue = new TGEPQueryVarValueHandler(DoGetVarValue);
				this.Parser.Evaluate(null, null, null);
			} finally {
				this.EvalRecord = saveRecord;
				VarEvaluators.Clear();
			}
		}
		/// <summary>
		/// Data sources are activated before the expression is set, because type callbacks run
		/// inside SetExpression and may read from the views.
		/// </summary>
		private void OnRefreshValue() {
			VarInfos.Clear();
			VarCodes.Clear();
			if(DataSourceVarHandler != null) {
				for(int i=0; i<DataSourceVarHandler.VarCount;i++) {
					if(DataSourceVarHandler.VarInfos[i].DataSource != null) {
						DataSourceVarHandler.VarInfos[i].DataSource.Active();
					}
				}
				
				// RefreshValue is raised only on the translated path.
				if(DataSourceVarHandler.CanTransExpr) {
					Parser.SetExpression(DataSourceVarHandler.TransExpr, this._getVarTypeHandler, null, null, null, null);
					if(RefreshValue != null) {
						RefreshValue(this, new RefreshValueEventArgs(this));
					}
				} else {
					Parser.SetExpression(OriginExpr, this._getVarTypeExHandler, null, null, null, null);
				}
			}
		}
		protected IGSPTableSchema TableSchema() {
			if(Table == null) {
				return null;
			}
			return Table.TableSchema;
		}
		private void Evaluate(int row, int col) {
			this.Evaluate(row, col, null);
		}
		/// <summary>
		/// The parser's callback is detached before disposal, so a late call cannot reach this
		/// object.
		/// </summary>
		public void Dispose() {
			if(this.DataSourceVarHandler != null) {
				this.DataSourceVarHandler.Dispose();
				this.DataSourceVarHandler = null;
			}
			if(this.Parser != null) {
				this.Parser.OnQueryVarValue = null;
				GrandSysUtils.DisposeObject(this.Parser, true);
				this.Parser = null;
			}
			this.GetVarValue = null;
		}
	}

	public class GSPDBGridSettingExpandRowParser : GSPDBGridSettingParser {
		public GSPDBGridSettingExpandRowParser(GSPDBCustomGridSetting setting, string exp, IGSPTable table)
			: base(setting, exp, table) {
		}
		
		/// <summary>
		/// 根据名称取得TableSchema
		/// </summary>
		/// <param name="AStatTableName"></param>
		/// <returns></returns>
		public IGSPTableSchema DoGetVarType_FindTableSchema(string AStatTableName){
			if (this.GridSetting is GSPDBGridSetting){
				GSPDBGridSetting dbGridSetting = this.GridSetting as GSPDBGridSetting;
				for(int i = 0; i < dbGridSetting.TableSettings.Count; i++){
					if (dbGridSetting.TableSettings[i].RefTableName.ToLower().Equals( AStatTableName.ToLower())){
						return dbGridSetting.TableSettings[i].TableSchema;
					}
				}
				return this.Table.TableSchema;
			} else{
				return this.Table.TableSchema;
			}
		}

		protected override void DoGetVarType(IGEPVarNode node, out byte datetime, object info) {
			datetime = 0;
			if (node.VarCode.ToLower().Equals( "@Level".ToLower())) {
				return;
			}

			if( ConfigurationHelper.IsTotalExpr(node.VarCode)) {
				string tableName;
				string fieldName;
				string funcName;
				ConfigurationHelper.ExtractTotalExpr(node.VarCode, out tableName, out fieldName, out funcName);
				TGSPBaseDataType fieldDateType;
				if(string.IsNullOrEmpty(tableName)){
					// Find is not checked, so an unknown field name throws here.
					fieldDateType = Table.TableSchema.FieldSchemas.Find(fieldName).BaseDataType;
				}else{
					fieldDateType = this.DoGetVarType_FindTableSchema(tableName).FieldSchemas.Find(fieldName).BaseDataType;
				}
				// A field base type not listed in the switch leaves the result type at 0.
				if (funcName.ToLower().Equals( "Distinct".ToLower())) {
					switch(fieldDateType) {
					case TGSPBaseDataType.bdtString:
						datetime = 22; // a string list, as GEP's codes go (20 is its integer list)
						break;
					case TGSPBaseDataType.bdtInteger:
						datetime = 21;
						break;
#if false // 005 has no currency base type (decimal is a float)
					case TGSPBaseDataType.bdtCurrency:
						datetime = 22;
						break;
#endif
					case TGSPBaseDataType.bdtFloat:
						datetime = 21; // a float list, as GEP's codes go (23 is its boolean list)
						break;
					case TGSPBaseDataType.bdtDatetime:
						datetime = 24;
						break;
					}

				}else if (funcName.ToLower().Equals( "Count".ToLower())) {
					datetime = TGEPDataType.dtInteger;
				}else if (funcName.ToLower().Equals( "Average".ToLower())) {
					datetime = 11;
				} else{
					switch(fieldDateType) {
					case TGSPBaseDataType.bdtString:
						datetime = TGEPDataType.dtInteger;
						break;
					case TGSPBaseDataType.bdtInteger:
						datetime = 11;
						break;
#if false // 005 has no currency base type (decimal is a float)
					case TGSPBaseDataType.bdtCurrency:
						datetime = 12;
						break;
#endif
					case TGSPBaseDataType.bdtFloat:
						datetime = 11; // a float, as GEP's codes go (13 is its boolean)
						break;
					case TGSPBaseDataType.bdtDatetime:
						datetime = 14;
						break;
					}
				}
				VarCodes.Add(node.VarCode);
				VarInfos.Add(null);
				node.Tag = -1;
				return;
			}
			base.DoGetVarType(node, out datetime, info);
		}
	}
}
