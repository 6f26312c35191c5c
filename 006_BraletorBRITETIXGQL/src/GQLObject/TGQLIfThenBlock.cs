/*
 * Represents one branch of an IF statement: a condition expression and the statements it guards.
 * An empty condition expression marks an ELSE branch. Both children are created in Initialize. The
 * syntax check, the constant and parameter translation, and the queries for variables, custom
 * functions and macros visit the condition first and then the statements. Include expansion and
 * referenced-file collection visit only the statements. GetGQLText rebuilds the IF ... THEN text
 * and wraps the body in BEGIN/END when needed.
 */
using System;
using System.Collections;
using System.Text;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLObject.Collections;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	/// <summary>条件句法对象。
	/// </summary>
	public class TGQLIfThenBlock : TGQLObject
	{
		/// <summary>条件表达式，如果为空代表ELSE块，否则为IF THEN子句。
		/// </summary>
		private TGQLExprStatement _condition;
		/// <summary>满足条件时执行的语句集对象。
		/// </summary>
		private TGQLStatements _executeStatements;

		/// <summary>条件表达式，如果为空代表ELSE块，否则为IF THEN子句。
		/// </summary>
		/// <seealso cref="TGQLExprStatement"/>
		public TGQLExprStatement Condition
		{
			get { return _condition; }
		}

		/// <summary>满足条件时执行的语句集对象。
		/// </summary>
		/// <seealso cref="TGQLStatements"/>
		public TGQLStatements ExecuteStatements
		{
			get { return this._executeStatements; }
		}

		public TGQLIfThenBlock(TGQLObject owner, TGQLMapInfos mapInfos) : this(owner, mapInfos, 0, string.Empty)
		{
		}

		public TGQLIfThenBlock(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : base(owner, mapInfos, offset, gqlText)
		{
		}

		#region Public, Protected, Internal

		public override void Clear()
		{
			base.Clear();
			// Clear checks for missing children, unlike the other passes here, so it also works
			// before Initialize has created them.
			if (_condition != null) {
				_condition.Clear();
			}
			if (_executeStatements != null) {
				_executeStatements.Clear();
			}
		}

		internal override void DoQueryRefVars(ArrayList varCodes)
		{
			base.DoQueryRefVars(varCodes);
			_condition.DoQueryRefVars(varCodes);
			_executeStatements.DoQueryRefVars(varCodes);
		}

		internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
		{
			base.DoTransConsts(globalConstHash, localConstHash);
			_condition.DoTransConsts(globalConstHash, localConstHash);
			_executeStatements.DoTransConsts(globalConstHash, localConstHash);
		}

		internal override void DoTransParams(Hashtable paramHash)
		{
			base.DoTransParams(paramHash);
			_condition.DoTransParams(paramHash);
			_executeStatements.DoTransParams(paramHash);
		}

		#endregion

		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			// Both children are copied into this block's existing objects. source must be a
			// TGQLIfThenBlock.
			_condition.Assign((source as TGQLIfThenBlock)._condition);
			_executeStatements.Assign((source as TGQLIfThenBlock)._executeStatements);
		}

		public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
		{
			base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			_condition.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
			_executeStatements.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
		}

		internal override void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName)
		{
			// A condition cannot pull in files, so only the statements are searched.
			_executeStatements.DoBuildRefFiles(refFiles, baseDir, fileName);
		}

		/// <summary>扩展所有包含的GQL语句集，INCLUDE语句将强制作展开处理。
		/// </summary>
		internal override void DoExpandInclude(TGQLRefFiles refFiles, string baseDir)
		{
			_executeStatements.DoExpandInclude(refFiles, baseDir);
		}

		internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
		{
			base.DoQueryRefCustomFuncs(funcNames);
			_condition.DoQueryRefCustomFuncs(funcNames);
			_executeStatements.DoQueryRefCustomFuncs(funcNames);
		}

		public override string GetGQLText(int indentSpace)
		{
			StringBuilder result = new StringBuilder();
			string FCondition;
			string FExecuteText = _executeStatements.GetGQLText(indentSpace + 2);
			// The body is wrapped when it holds more than one statement, or when its only
			// statement is itself an IF.
			if (_executeStatements.Count > 1 || (_executeStatements.Count == 1 && this.ExecuteStatements[0].GQLType == TGQLType.gtIf)) {
				// The result is the indent, a line break and BEGIN, the body, then a new line with
				// the indent and END.
				FExecuteText = Braletor.GEP.Core.GEPUtils.Indent(indentSpace) + "\r\nBEGIN\r\n" + FExecuteText + Environment.NewLine + Braletor.GEP.Core.GEPUtils.Indent(indentSpace) + "END";
			}
			// A non-empty condition produces "IF <condition> THEN" followed by the body. An ELSE
			// branch writes only its body, and no ELSE keyword is added here.
			if (_condition.Expression != "") {			//IF
				FCondition = _condition.AsString;
				result.Append(Braletor.GEP.Core.GEPUtils.Indent(indentSpace) + "IF " + FCondition + " THEN\r\n" + FExecuteText);
			} else {
				result.Append(FExecuteText);
			}
			return result.ToString();
		}

		internal override bool HasRefMacro()
		{
			// The result is true if either the condition or any guarded statement refers to a
			// macro.
			return _condition.HasRefMacro() || _executeStatements.HasRefMacro();
		}

		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos);
			_condition = new TGQLExprStatement(this, mapInfos, 0, "");
			_executeStatements = new TGQLStatements(this, mapInfos, 0, "");
		}
	}
}
