/*
 * Abstract base for one field item of a GQL statement. It holds a trimmed field name, a child
 * expression statement, and a referenced foreign-key field name that is worked out from the
 * expression. Most overrides (Assign, CheckSyntax, Clear and the DoQuery/DoTrans walkers) run the
 * base TGQLObject behaviour first and then forward to the expression statement, so constants,
 * parameters, variables and custom functions inside the expression are handled together with the
 * field. Subclasses supply name checking through DoCheckFieldName and do their own parsing and
 * text output. The Expression setter creates the statement if it is missing and derives the
 * foreign-key name again on every assignment.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Fields
{
    using Braletor.BRITETIX.GQL.GQLObject.Statements;
    using Braletor.BRITETIX.GQL.Utils;
    using System;
    using System.Collections;

    public abstract class TGQLField : TGQLObject
    {
        /// <summary>
        /// Child statement holding the field's expression, created in Initialize. Apart from Clear
        /// and the Expression accessors, the members here use it without a null check, so it must
        /// exist before they run.
        /// </summary>
        protected TGQLExprStatement _exprStatement;
        protected string _fieldName = string.Empty;
        /// <summary>
        /// Set by ParseRefForeignKeyFieldExpr each time Expression is assigned. Subclass parsing
        /// also sets it directly.
        /// </summary>
        protected string _refForeignKeyFieldName = string.Empty;

        /// <summary>
        /// Builds a field from a name and an expression rather than from GQL text, passing the base
        /// null map infos and offset 0.
        /// </summary>
        public TGQLField(TGQLObject owner, string fieldName, string expr = "") : base(owner, null, 0, "")
        {
            this._fieldName = base.Trim(fieldName);
            // Assigns through the property rather than the field, so the expression statement is
            // created if needed and the foreign-key name is derived from the new text.
            this.Expression = base.Trim(expr);
        }

        public TGQLField(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "") : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// The source must be a TGQLField. Its expression statement is copied into this object's
        /// existing statement rather than replacing the reference.
        /// </summary>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            this._fieldName = (source as TGQLField)._fieldName;
            this._refForeignKeyFieldName = (source as TGQLField)._refForeignKeyFieldName;
            this._exprStatement.Assign((source as TGQLField)._exprStatement);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // Checks the name at the offset stored under the "FieldName" key, so errors point at
            // the name and not at the start of the whole item.
            this.DoCheckFieldName(this._fieldName, base.GetOffset(mapInfos, "FieldName"));
            this._exprStatement.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        public override void Clear()
        {
            base.Clear();
            this._fieldName = "";
            this._refForeignKeyFieldName = "";
            // Only this step is null-guarded, so Clear works even on a field whose expression
            // statement has not been created.
            if (this._exprStatement != null)
            {
                this._exprStatement.Clear();
            }
        }

        /// <summary>
        /// Subclass hook that validates a field name and reports any error at the given source
        /// offset.
        /// </summary>
        protected abstract void DoCheckFieldName(string fieldName, int offset);

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);
            this._exprStatement.DoQueryRefCustomFuncs(funcNames);
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            this._exprStatement.DoQueryRefVars(varCodes);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            this._exprStatement.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            this._exprStatement.DoTransParams(paramHash);
        }

        internal override bool HasRefMacro()
        {
            // The result comes from the expression alone. The base object's HasRefMacro is not
            // consulted here.
            return this._exprStatement.HasRefMacro();
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            this._exprStatement = new TGQLExprStatement(this, mapInfos, 0, "");
        }

        public bool IsWildCard
        {
            get
            {
                // Whether the field is a wildcard is judged only from the stored name, through
                // GQLParserUtils.IsWildCardFieldName.
                return GQLParserUtils.IsWildCardFieldName(this._fieldName);
            }
        }

        public string FieldName
        {
            get
            {
                return this._fieldName;
            }
            set
            {
                // Trims the incoming value, so a null value fails on Trim.
                this._fieldName = value.Trim();
            }
        }

        public string Expression
        {
            get
            {
                if (this._exprStatement == null)
                {
                    // Returns null rather than an empty string before the statement exists.
                    // Callers that compare with "" should allow for this.
                    return null;
                }
                return this._exprStatement.Expression;
            }
            set
            {
                if (this._exprStatement == null)
                {
                    // Creates the expression statement on demand when the setter runs first, as it
                    // does from the name-and-expression constructor.
                    this.Initialize(null);
                }
                if (this._exprStatement != null)
                {
                    this._exprStatement.Expression = value.Trim();
                    // Re-derives the foreign-key field name from the trimmed expression on every
                    // assignment, so RefForeignKeyFieldName follows the current expression text.
                    GQLParserUtils.ParseRefForeignKeyFieldExpr(this._exprStatement.Expression, out this._refForeignKeyFieldName);
                }
            }
        }

        public TGQLExprStatement ExprStatement
        {
            get
            {
                return this._exprStatement;
            }
        }

        public string RefForeignKeyFieldName
        {
            get
            {
                return this._refForeignKeyFieldName;
            }
            // The protected setter lets subclass parsing store a name that it found itself.
            protected set
            {
                this._refForeignKeyFieldName = value;
            }
        }
    }
}
