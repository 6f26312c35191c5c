/*
 * Builds a dependency graph over a table schema: every field parser and modify-rule parser is
 * scanned for the variables it references. Each reference becomes an edge from the referenced
 * field schema or macro definition to the item whose expression uses it. Vertices are found or
 * created by key, so a schema object referenced from many expressions gets a single vertex. Macro
 * references recurse into the macro's own parser with the macro as the new target, so chains of
 * macros are followed transitively. Nested tables are walked recursively at the position of their
 * owning field.
 */
using System;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXSchemaRefGraph
    {
        /// <summary>
        /// Find-or-add by key keeps one vertex per schema object; every edge builder below goes
        /// through it, so repeated references reuse the same vertex.
        /// </summary>
        private static TGSPCustomVertice DoBuildGraph_DoGetVertice(TGSPSchemaRefGraph AGraph, Object AKey)
        {
            TGSPCustomVertice AVertice = AGraph.Find(AKey);
            if (AVertice == null)
                AVertice = AGraph.AddVertice(AKey);
            return AVertice;
        }

        private static void DoBuildGraph_DoBuildRefField(TGSPSchemaRefGraph AGraph, TGSPRefFieldInfo AVarInfo, Object AToKey)
        {
            TGSPCustomVertice AFieldVertice = DoBuildGraph_DoGetVertice(AGraph, AVarInfo.FieldSchema);
            TGSPCustomVertice AToSchemaVertice = DoBuildGraph_DoGetVertice(AGraph, AToKey);
            // The edge points from the referenced field to the dependent key, so following edges
            // forward leads from a source to the items whose expressions read it.
            AGraph.AddEdge(AFieldVertice, AToSchemaVertice);
            ((TGSPSchemaRefVertice)(Object)AFieldVertice).AddRefInfo(AVarInfo);
        }

        private static void DoBuildGraph_DoBuildRefParam(TGSPSchemaRefGraph AGraph, TGSPRefParamInfo AVarInfo, Object AToKey)
        {
            TGSPCustomVertice AFieldVertice = DoBuildGraph_DoGetVertice(AGraph, AVarInfo.FieldSchema);
            TGSPCustomVertice AToSchemaVertice = DoBuildGraph_DoGetVertice(AGraph, AToKey);
            AGraph.AddEdge(AFieldVertice, AToSchemaVertice);
            ((TGSPSchemaRefVertice)(Object)AFieldVertice).AddRefInfo(AVarInfo);
        }

        private static void DoBuildGraph_DoBuildRefConditionMacro(TGSPSchemaRefGraph AGraph, TGSPRefConditionMacroInfo AVarInfo, Object AToKey)
        {
            TGSPCustomVertice AMacroVertice = DoBuildGraph_DoGetVertice(AGraph, AVarInfo.MacroDef);
            TGSPCustomVertice AToSchemaVertice = DoBuildGraph_DoGetVertice(AGraph, AToKey);
            AGraph.AddEdge(AMacroVertice, AToSchemaVertice);
            ((TGSPSchemaRefVertice)(Object)AMacroVertice).AddRefInfo(AVarInfo);
            // A condition macro also depends on the field it is defined on, so that field gets an
            // edge into the macro vertex; it is registered with a null ref info because no parser
            // variable stands behind this edge.
            TGSPCustomVertice AMacroFieldVertice = DoBuildGraph_DoGetVertice(AGraph, AVarInfo.MacroDef.FieldSchema);
            AGraph.AddEdge(AMacroFieldVertice, AMacroVertice);
            ((TGSPSchemaRefVertice)(Object)AMacroFieldVertice).AddRefInfo(null);
            // Recursing with the macro's key as target makes each variable inside the condition
            // point at the macro, which in turn points at the original target.
            DoBuildGraph(AGraph, AVarInfo.MacroDef.ConditionParser, AMacroVertice.Key);
        }

        private static void DoBuildGraph_DoBuildRefCustomMacro(TGSPSchemaRefGraph AGraph, TGSPRefCustomMacroInfo AVarInfo, Object AToKey)
        {
            TGSPCustomVertice AMacroVertice = DoBuildGraph_DoGetVertice(AGraph, AVarInfo.MacroDef);
            TGSPCustomVertice AToSchemaVertice = DoBuildGraph_DoGetVertice(AGraph, AToKey);
            AGraph.AddEdge(AMacroVertice, AToSchemaVertice);
            ((TGSPSchemaRefVertice)(Object)AMacroVertice).AddRefInfo(AVarInfo);
            // Custom macros get no field edge; only their parser's variables are chained through
            // the macro vertex.
            DoBuildGraph(AGraph, AVarInfo.MacroDef.Parser, AMacroVertice.Key);
        }

        public static void DoBuildGraph(TGSPSchemaRefGraph AGraph, TGSPParser AParser, Object AToKey)
        {
            // A null parser adds nothing, so callers and the macro recursion can pass one without
            // checking.
            if (AParser == null)
                return;
            for (int I = 0; I < AParser.VarCount; I ++)
            {
                TGSPRefVarInfo VarInfo = AParser.VarInfos[I];
                // Reference kinds not listed here are ignored and add no vertex or edge.
                switch (VarInfo.RefVarType()) {
                    case TGSPRefVarType.rvtField:
                        DoBuildGraph_DoBuildRefField(AGraph, (TGSPRefFieldInfo)(Object)VarInfo, AToKey);
                        break;
                    case TGSPRefVarType.rvtParam:
                        DoBuildGraph_DoBuildRefParam(AGraph, (TGSPRefParamInfo)(Object)VarInfo, AToKey);
                        break;
                    case TGSPRefVarType.rvtConditionMacro:
                        DoBuildGraph_DoBuildRefConditionMacro(AGraph, (TGSPRefConditionMacroInfo)(Object)VarInfo, AToKey);
                        break;
                    case TGSPRefVarType.rvtTableCustomMacro:
                    case TGSPRefVarType.rvtRecordCustomMacro:
                        DoBuildGraph_DoBuildRefCustomMacro(AGraph, (TGSPRefCustomMacroInfo)(Object)VarInfo, AToKey);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the graph for one table schema. Fields with a nested table recurse into that
        /// table instead of reading their own parser. Modify rules without a parser are skipped.
        /// </summary>
        public static void BuildSchemaRefGraph(TGSPSchemaRefGraph AGraph, TGSPTableSchema ATableSchema)
        {
            for (int I = 0; I < ATableSchema.FieldSchemas.Count; I ++)
            {
                TGSPFieldSchema FieldSchema = ATableSchema.FieldSchemas[I];
                if (FieldSchema.NestedTableSchema != null)
                    BuildSchemaRefGraph(AGraph, FieldSchema.NestedTableSchema);
                else
                {
                    TGSPParser Parser = FieldSchema.Parser;
                    if (Parser != null)
                        DoBuildGraph(AGraph, Parser, FieldSchema);
                }
            }
            for (int I = 0; I < ATableSchema.ModifyRuleDefs.Count; I ++)
            {
                TGSPModifyRuleDef ModifyRule = ATableSchema.ModifyRuleDefs[I];
                if (ModifyRule.Parser != null)
                    DoBuildGraph(AGraph, ModifyRule.Parser, ModifyRule);
            }
        }
    }
}
