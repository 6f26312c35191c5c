/*
 * Builds lookup tables of functions, views, procedures and per-table rules from a business model's
 * database scripts, for later GQL translation. The constructor creates every table and then calls
 * Load. Load joins all scripts into one GQL text, parses and expands it, and runs a SQL Server
 * transfer over the statements to collect function tables, view tables and procedures. It then
 * walks the parsed statements and groups insert, delete, modify and constraint rules by the table
 * they are on. After construction the Find and Get methods only read these tables.
 */
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Procedure;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Rules;
using Braletor.BRITETIX.GQL.GQLTransfer.RuleCenter;
using Braletor.BRITETIX.GQL.GQLTransfer.Transfer;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
	public class GQLModelScriptsCenter
    {
        /// <summary>
        /// Chooses the transfer in Load; only ptSQLServer leads to a transfer, and every other
        /// value throws.
        /// </summary>
        private GQLProviderType FProviderType;
        /// <summary>
        /// Maps a function name to the table the transfer produced for it; FindFuncTable and
        /// FuncExists read it.
        /// </summary>
        private Hashtable FFuncHash;
        /// <summary>
        /// Maps a view name to the view's table, as reported by the transfer.
        /// </summary>
        private Hashtable FViewHash;
        /// <summary>
        /// Maps a procedure name to a TGQLCreateProcedureStatement that Assign filled from the
        /// transfer's procedure object.
        /// </summary>
        private Hashtable FProcedureHash;
        /// <summary>
        /// These four tables map an OnTableName to the rule center holding every rule of that kind
        /// for the table. A constraint rule lands in FConstraintRuleHash only when its OnSelect
        /// list is empty.
        /// </summary>
        private Hashtable FInsertRuleHash;
        private Hashtable FDeleteRuleHash;
        private Hashtable FModifyRuleHash;
        private Hashtable FConstraintRuleHash;
        private TGQLModelScriptsInfo FModelScriptsInfo;
        /// <summary>
        /// Receives every constraint rule that has OnSelect entries, whatever table it is on.
        /// </summary>
        private GQLCustomConstraintRuleCenter FCustomConstraintRuleCenter;
        public TGQLModelScriptsInfo ModelScriptsInfo
        {
            get { return FModelScriptsInfo; }
            set { FModelScriptsInfo = value; }
        }

        /// <summary>
        /// Every table must exist and FModelScriptsInfo must be set before Load runs. Load fills
        /// the tables and passes the scripts info to the expansion, the transfer and the function
        /// lookup.
        /// </summary>
        public GQLModelScriptsCenter(IGSPModel ABizModel, TGQLModelScriptsInfo AModelScriptsInfo, GQLProviderType AProviderType)
        {
            FProviderType = AProviderType;
			FFuncHash = new BraletorHashtable();
			FViewHash = new BraletorHashtable();
			FProcedureHash = new BraletorHashtable();
			FInsertRuleHash = new BraletorHashtable();
			FDeleteRuleHash = new BraletorHashtable();
			FModifyRuleHash = new BraletorHashtable();
			FConstraintRuleHash = new BraletorHashtable();
            FCustomConstraintRuleCenter = new GQLCustomConstraintRuleCenter();

            FModelScriptsInfo = AModelScriptsInfo;
            Load(ABizModel);
        }

        private void Load(IGSPModel ABizModel)
        {
            string script;
            string gql;
            string func;
            TGQLStatements statements;
            BaseGQLTransfer tranfer;
            IGEPFunction gepFunc;
            TGQLCreateProcedureStatement createProcedure;
            GQLInsertRuleCenter insertRuleCenter;
            GQLDeleteRuleCenter deleteRuleCenter;
            GQLModifyRuleCenter modifyRuleCenter = null;
            GQLConstraintRuleCenter constraintRuleCenter;

            // The scripts come only from the database the model finds under "Business". Without it
            // no GQL can be loaded, so construction fails with GQLTransferException.
            IGSPDatabase database = ABizModel.Find("Business");
            if (database == null)
            {
                throw new GQLTransferException();
            }

            gql = string.Empty;
            for (int i = 0; i < database.Scripts.Count; i++)
            {
                script = database.Scripts[i].ScriptText.Trim();
                // Each trimmed script gets a closing semicolon if it lacks one, so adjacent
                // scripts cannot run together; for example "select 1" becomes "select 1;". An
                // empty script adds only a newline and no semicolon.
                if (!string.IsNullOrEmpty(script) && script[script.Length - 1] != ';')
                {
                    script += ";";
                }
                gql = gql + Environment.NewLine + script;
            }
            // The whole text is parsed once, and TGQLRefFiles.Expand then works on that same
            // statement list before any transfer sees it.
            statements = TGQLParser.ParseGQL(gql, null, 1);
            TGQLRefFiles.Expand(statements, "", FModelScriptsInfo, null);

            // Only SQL Server has a transfer here. Sybase, Oracle, DB2, MySQL and any other
            // provider throw GQLTransferException before anything is stored.
            switch (FProviderType)
            {
                case GQLProviderType.ptSQLServer:
                    tranfer = new GQLSQLServerTransfer(ABizModel, FModelScriptsInfo, null);
                    break;
                case GQLProviderType.ptSybase:
                case GQLProviderType.ptOracle:
                case GQLProviderType.ptDb2:
                case GQLProviderType.ptMySQL:
                default:
                    throw new GQLTransferException();
            }
            // GenerateSQL must run first, because it fills the FuncTables, ViewTables and
            // Procedures that the loops below copy.
            tranfer.GenerateSQL(statements, null, "", 0);

            // Each generated function is stored by name. The function of that name in the scripts
            // info is then registered with the shared GEP function center, so expressions parsed
            // later can call it.
            foreach (object item in ((Hashtable)tranfer.FuncTables).Keys)
            {
                func = item.ToString();
                FFuncHash.Add(func, ((Hashtable)tranfer.FuncTables)[item]);
                gepFunc = FModelScriptsInfo.Funcs.Find(func);
                TGQLParser.GEPEngine().FunctionCenter.Register(((IGEPCustomFunction)gepFunc));
            }

            foreach (object item in ((Hashtable)tranfer.ViewTables).Keys)
            {
                FViewHash.Add(item, ((Hashtable)tranfer.ViewTables)[item]);
            }

            // Each procedure is stored as a new TGQLCreateProcedureStatement that Assign fills
            // from the transfer's object, not as the transfer's object itself.
            foreach (object item in ((Hashtable)tranfer.Procedures).Keys)
            {
                createProcedure = new TGQLCreateProcedureStatement(null, null, 0, "");
                createProcedure.Assign(((Hashtable)tranfer.Procedures)[item] as TGQLObject);
                FProcedureHash.Add(item, createProcedure);
            }

            // Rules come from the parsed statements, not from the transfer, and other statement
            // types are ignored here. The first rule for a table creates its center, and later
            // rules for that table are added to it in script order.
            for (int i = 0; i < statements.Count; i++)
            {
                switch (statements[i].GQLType)
                {
                    case GQLType.TGQLType.gtCreateInsertRule:
                        {
                            TGQLCreateInsertRuleStatement insertRule = statements[i] as TGQLCreateInsertRuleStatement;
                            insertRuleCenter = FInsertRuleHash[insertRule.OnTableName] as GQLInsertRuleCenter;
                            if (insertRuleCenter == null)
                            {
                                insertRuleCenter = new GQLInsertRuleCenter(insertRule.OnTableName);
                                FInsertRuleHash.Add(insertRule.OnTableName, insertRuleCenter);
                            }
                            insertRuleCenter.Add(insertRule);
                            break;
                        }
                    case GQLType.TGQLType.gtCreateDeleteRule:
                        {
                            TGQLCreateDeleteRuleStatement deleteRule = statements[i] as TGQLCreateDeleteRuleStatement;
                            deleteRuleCenter = FDeleteRuleHash[deleteRule.OnTableName] as GQLDeleteRuleCenter;
                            if (deleteRuleCenter == null)
                            {
                                deleteRuleCenter = new GQLDeleteRuleCenter(deleteRule.OnTableName);
                                FDeleteRuleHash.Add(deleteRule.OnTableName, deleteRuleCenter);
                            }
                            deleteRuleCenter.Add(deleteRule);
                            break;
                        }
                    case GQLType.TGQLType.gtCreateModifyRule:
                        {
                            TGQLCreateModifyRuleStatement modifyRule = statements[i] as TGQLCreateModifyRuleStatement;
                            modifyRuleCenter = FModifyRuleHash[modifyRule.OnTableName] as GQLModifyRuleCenter;
                            if (modifyRuleCenter == null)
                            {
                                modifyRuleCenter = new GQLModifyRuleCenter(modifyRule.OnTableName);
                                FModifyRuleHash.Add(modifyRule.OnTableName, modifyRuleCenter);
                            }
                            modifyRuleCenter.Add(modifyRule);
                            break;
                        }
                    case GQLType.TGQLType.gtCreateConstraintRule:
                        {
                            TGQLCreateConstraintRuleStatement constraintRule = statements[i] as TGQLCreateConstraintRuleStatement;
                            // A constraint rule with no OnSelect entries goes to its table's
                            // center; one with OnSelect entries goes to the single custom center
                            // instead.
                            if (constraintRule.OnSelect.Count == 0)
                            {
                                constraintRuleCenter = FConstraintRuleHash[constraintRule.OnTableName] as GQLConstraintRuleCenter;
                                if (constraintRuleCenter == null)
                                {
                                    constraintRuleCenter = new GQLConstraintRuleCenter(constraintRule.OnTableName);
                                    FConstraintRuleHash.Add(constraintRule.OnTableName, constraintRuleCenter);
                                }
                                constraintRuleCenter.Add(constraintRule);
                            }
                            else
                            {
                                FCustomConstraintRuleCenter.Add(constraintRule);
                            }

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// The Find methods return null when nothing is stored under the given name.
        /// </summary>
        public GQLConstraintRuleCenter FindConstraintRules(string ATableName)
        {
            return (GQLConstraintRuleCenter)FConstraintRuleHash[ATableName];
        }

        public GQLDeleteRuleCenter FindDeleteRules(string ATableName)
        {
            return (GQLDeleteRuleCenter)FDeleteRuleHash[ATableName];
        }

        public IGSPTable FindFuncTable(string AFuncName)
        {
            object temp = FFuncHash[AFuncName];
            if (temp != null)
            {
                return (IGSPTable)temp;
            }
            return null;
        }

        public GQLInsertRuleCenter FindInsertRules(string ATableName)
        {
            return (GQLInsertRuleCenter)FInsertRuleHash[ATableName];
        }

        public TGQLCreateProcedureStatement FindProcedure(string AProcedureName)
        {
            return (TGQLCreateProcedureStatement)FProcedureHash[AProcedureName];
        }

        public GQLModifyRuleCenter FindModifyRules(string ATableName)
        {
            return (GQLModifyRuleCenter)FModifyRuleHash[ATableName];
        }

        public IGSPTable FindViewTable(string ATableName)
        {
            object temp = FViewHash[ATableName];
            if (temp != null)
            {
                return (IGSPTable)temp;
            }
            return null;
        }

        /// <summary>
        /// True only for functions collected in Load; this does not consult the GEP function
        /// center.
        /// </summary>
        public bool FuncExists(string AFuncName)
        {
            return FFuncHash.ContainsKey(AFuncName);
        }

        /// <summary>
        /// Lists every per-table constraint center in hashtable enumeration order, not script
        /// order. Custom constraint rules are left out; GetCustomConstraintRules returns them.
        /// </summary>
        public List<GQLConstraintRuleCenter> GetConstraintRules()
        {
            List<GQLConstraintRuleCenter> rules = new List<GQLConstraintRuleCenter>();

            foreach (var rule in FConstraintRuleHash.Values)
            {
                rules.Add(rule as GQLConstraintRuleCenter);
            }

            return rules;
        }

        public GQLCustomConstraintRuleCenter GetCustomConstraintRules()
        {
            return FCustomConstraintRuleCenter;
        }
    }
}
