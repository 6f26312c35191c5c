/*
 * Takes a parser that has exactly one variable and copies that variable's table schema, code,
 * field schema and foreign keys, together with the parser's result data type, so they can be read
 * without the parser. More foreign keys can be appended later through AddForeignKey.
 */
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    public class TGSPVarInfo : IGSPVarInfo
    {
        /// <summary>
        /// Held as object and cast to IGSPTableSchema on each read of TableSchema.
        /// </summary>
        private object FTableSchema;

        private TGSPFieldSchema FFieldSchema;

        private byte FDataType;

        private string FVarCode = string.Empty;

        private List<IGSPForeignKeyFieldSchema> FForeignKeys = new List<IGSPForeignKeyFieldSchema>();

        /// <summary>
        /// TableSchema
        /// </summary>
        public IGSPTableSchema TableSchema
        {
            get
            {
                IGSPTableSchema RESULT = (IGSPTableSchema)FTableSchema;
                return RESULT;
            }
        }

        /// <summary>
        /// FieldIndex
        /// </summary>
        public int FieldIndex
        {
            get
            {
                int RESULT;
                // Returns -1 for a variable that is not a field reference.
                if (FFieldSchema == null)
                {
                    RESULT = -1;
                }
                else
                {
                    RESULT = FFieldSchema.Index;
                }
                return RESULT;
            }
        }

        /// <summary>
        /// DataType
        /// </summary>
        public byte DataType
        {
            get
            {
                byte RESULT = FDataType;
                return RESULT;
            }
        }

        /// <summary>
        /// VarCode
        /// </summary>
        public string VarCode
        {
            get
            {
                string RESULT = FVarCode;
                return RESULT;
            }
        }

        /// <summary>
        /// ForeignKeyCount
        /// </summary>
        public int ForeignKeyCount
        {
            get
            {
                return FForeignKeys.Count;
            }
        }

        public TGSPVarInfo(TGSPParser AParser)
        {
            // Only the first variable is read, so the parser is expected to hold exactly one.
            BRITETIXDebug.Assert(AParser.VarCount == 1, "");
            FTableSchema = AParser.VarInfos[0].TableSchema;
            FVarCode = AParser.VarInfos[0].VarCode;
            FDataType = AParser.ResultDataType;
            // The field schema is kept only for field references. Other kinds leave it null, which
            // makes FieldIndex -1.
            if (AParser.VarInfos[0].RefVarType() == TGSPRefVarType.rvtField)
            {
                FFieldSchema = ((TGSPRefFieldInfo)AParser.VarInfos[0]).FieldSchema;
            }
            else
            {
                FFieldSchema = null;
            }
            for (var I = 0; I < AParser.VarInfos[0].ForeignKeyCount; I++)
            {
                AddForeignKey(AParser.VarInfos[0].ForeignKeys[I]);
            }
        }

        public void AddForeignKey(IGSPForeignKeyFieldSchema AFieldSchema)
        {
            // Accepts null or a TGSPForeignKeyFieldSchema. Null entries are stored and count
            // toward ForeignKeyCount.
            BRITETIXDebug.Assert(AFieldSchema == null || AFieldSchema is TGSPForeignKeyFieldSchema, "");
            FForeignKeys.Add(AFieldSchema);
        }

        public IGSPForeignKeyFieldSchema GetForeignKeys(int AIndex)
        {
            return FForeignKeys[AIndex];
        }
    }
}
