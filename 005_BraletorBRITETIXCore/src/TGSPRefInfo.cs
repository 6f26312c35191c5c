/*
 * Describes how a reference reaches a table. It holds a target table schema and a list of
 * foreign-key field schemas. The calculated-field walk treats a count of zero with a matching
 * table as a field in the same record. Assign copies another instance into this one, and the
 * interface members forward through casts that give null for foreign types.
 */
namespace Braletor.BRITETIX.Core {
    
    using System.Collections.Generic;
    
    
    /// <summary>
    /// 计算变量，用于定义前期变量，<see cref="TGSPRefInfo" /> is the TGSPRefInfo.<br/>
    ///</summary>
    public class TGSPRefInfo : IGSPRefInfo {
        
        private TGSPTableSchema fTableSchema;
        
        /// <summary>
        /// 获取 表的表结构
        ///</summary>
        /// <returns>
        /// <see cref="TGSPTableSchema" />
        ///</returns>
        public TGSPTableSchema TableSchema {
            get {
                return this.fTableSchema;
            }
            set {
                this.fTableSchema = value;
            }
        }
        
        private List<IGSPForeignKeyFieldSchema> fForeignKeys = new List<IGSPForeignKeyFieldSchema>();
        
        public int ForeignKeyCount {
            get {
                return this.fForeignKeys.Count;
            }
        }
        
        public List<IGSPForeignKeyFieldSchema> ForeignKeys {
            get {
                return this.fForeignKeys;
            }
        }
        
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="AIndex">
        /// 序号
        /// </param>
        /// <returns>
        /// void
        ///</returns>
        public void DeleteForeignKey(int AIndex) {
            // RemoveAt throws ArgumentOutOfRangeException for an index outside 0 to
            // ForeignKeyCount - 1, whatever the assert does.
            BRITETIXDebug.Assert(((AIndex >= 0) 
                            && (AIndex < this.ForeignKeyCount)));
            this.fForeignKeys.RemoveAt(AIndex);
        }
        
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="AFieldSchema">
        /// 字段结构
        /// </param>
        /// <returns>
        /// void
        ///</returns>
        public void AddForeignKey(TGSPFieldSchema AFieldSchema) {
            // Null is allowed and is stored as a null entry that ForeignKeyCount still counts. A
            // non-null schema that is not a foreign key makes the cast throw InvalidCastException.
            BRITETIXDebug.Assert(((AFieldSchema == null) 
                            || (AFieldSchema is IGSPForeignKeyFieldSchema)));
            this.fForeignKeys.Add(((IGSPForeignKeyFieldSchema)(AFieldSchema)));
        }
        
        public virtual void Assign(TGSPRefInfo AVarInfo) {
            // The table schema is replaced, but the foreign keys are appended to the existing
            // ones. Assigning the same source twice therefore doubles its keys, and a null source
            // throws NullReferenceException.
            this.fTableSchema = AVarInfo.TableSchema;
            this.fForeignKeys.AddRange(AVarInfo.ForeignKeys.ToArray());
        }
        
        public void AddForeignKey(IGSPFieldSchema AFieldSchema) {
            // A schema that is not a TGSPFieldSchema becomes null through the as cast and is added
            // as a null entry.
            this.AddForeignKey((AFieldSchema as TGSPFieldSchema));
        }
        
        void IGSPRefInfo.Assign(IGSPRefInfo AVarInfo) {
            // An argument that is not a TGSPRefInfo becomes null, and Assign then throws
            // NullReferenceException when it reads TableSchema.
            this.Assign((AVarInfo as TGSPRefInfo));
        }
        
        IGSPTableSchema IGSPRefInfo.TableSchema {
            get {
                return this.TableSchema;
            }
            set {
                // A value that is not a TGSPTableSchema is stored as null.
                this.TableSchema = (value as TGSPTableSchema);
            }
        }
    }
}
