/*
 * Keeps one index file for each field marked as an index field in the table schema. Build creates
 * them and fills a lookup array by field position. AddRecord and RemoveRecord pass each record
 * change to every index file, keeping them in step, and Find resolves an index by field position
 * or field name.
 */
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    #region Class TGSPIndexFiles

    public class TGSPIndexFiles : IGSPIndexFiles
    {
        internal TGSPTable FTable;
        private List<TGSPIndexFile> FList = new List<TGSPIndexFile>();
        /// <summary>
        /// Indexed by field position: each entry is that field's index file, or null. The array
        /// itself is null after Clear and when no field is indexed, and Find then returns null.
        /// </summary>
        private TGSPIndexFile[] FHash;
        #region property

        public Int32 Count
        {
            get
            {
                return FList.Count;
            }
        }

        public IGSPIndexFile this[Int32 AIndex]
        {
            get
            {
                if (AIndex < 0 || AIndex >= FList.Count)
                {
                    BRITETIXException.BRITETIXIndexFilesError("下标访问越界", this, 50);
                }
                return FList[AIndex];
            }
        }

        public object Tag { get; set; }

        #endregion

        public TGSPIndexFiles(TGSPTable ATable)
        {
            BRITETIXDebug.Assert(ATable != null, "Debug Check");
            FTable = ATable;
        }

        public void AddRecord(TGSPRecord ARecord)
        {
            for (Int32 APos = 0; APos < FList.Count; APos++)
            {
                FList[APos].AddRecord(ARecord);
            }
        }

        public void Build()
        {
            // Clearing first drops the files of an earlier build, so a second Build does not trip
            // the duplicate check in DoAddIndexFile.
            Clear();
            FHash = new TGSPIndexFile[FTable.TableSchema.FieldSchemas.Count];
            for (Int32 APos = 0; APos < FTable.TableSchema.FieldSchemas.Count; APos++)
            {
                if (FTable.TableSchema.FieldSchemas[APos].IsIndexField)
                {
                    FHash[APos] = DoAddIndexFile(APos);
                }
                else
                {
                    FHash[APos] = null;
                }
            }
            // With no index field the array would hold only nulls, so it is dropped.
            if (FList.Count == 0)
            {
                FHash = null;
            }
        }

        public void Clear()
        {
            FList.Clear();
            FHash = null;
        }

        private TGSPIndexFile DoAddIndexFile(Int32 AFieldIndex)
        {
            TGSPIndexFile ret;
            String AIndexName = FTable.TableSchema.FieldSchemas[AFieldIndex].FieldName;
            // IndexOf compares the field name against each file's IndexName without case. A name
            // already present reports an index-files error.
            if (IndexOf(AIndexName) != -1)
            {
                BRITETIXException.BRITETIXIndexFilesErrorFmt(
                    String.Format("表[{0}]字段[{1}]对应索引文件已存在", FTable.Name, AIndexName), this, 9001);
            }
            ret = new TGSPIndexFile(this, AFieldIndex);
            FList.Add(ret);
            return ret;
        }

        public TGSPIndexFile Find(Int32 AFieldIndex)
        {
            TGSPIndexFile ret;
            // -1 is the "not found" position a failed name lookup yields. It and a missing array
            // both give null; any other index is only debug-checked against the array length.
            if (AFieldIndex == -1 || FHash == null)
            {
                ret = null;
            }
            else
            {
                BRITETIXDebug.Assert(AFieldIndex >= 0 && AFieldIndex < FHash.Length, "Debug Check");
                ret = FHash[AFieldIndex];
            }
            return ret;
        }

        public IGSPIndexFile Find(String AIndexName)
        {
            Int32 AFieldIndex;
            IGSPIndexFile ret;
            // The name is resolved to a field position through the schema, so only field names
            // find an index here.
            AFieldIndex = FTable.TableSchema.FieldSchemas.IndexOf(AIndexName);
            if (AFieldIndex == -1 || FHash == null)
            {
                ret = null;
            }
            else
            {
                ret = FHash[AFieldIndex];
            }
            return ret;
        }

        public Int32 IndexOf(String AIndexName)
        {
            Int32 ret;
            for (Int32 i = 0; i < Count; i++)
            {
                if (this[i].IndexName.Equals(AIndexName, StringComparison.OrdinalIgnoreCase))
                {
                    return i; // return
                }
            }
            ret = -1;
            return ret;
        }

        public void RemoveRecord(TGSPRecord ARecord)
        {
            for (Int32 APos = 0; APos < FList.Count; APos++)
            {
                FList[APos].RemoveRecord(ARecord);
            }
        }
    }

    #endregion
}
