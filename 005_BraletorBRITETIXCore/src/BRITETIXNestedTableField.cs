/*
 * Nested-table records find the master record that a reference points to. The table schema first
 * sorts the reference into a path type. Depending on that type, the result is this record, the
 * record that owns the nested table's field, or the first record of a property table, which may
 * then be passed to the table's master lookup. An initialization hook registers a builder so that
 * fields of the nested-table kind are created as nested-table fields from an owning record and a
 * field number.
 */
using Braletor.Common;
using Braletor.BRITETIX.Graph;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 嵌套表记录
    /// </summary>
    public class TGSPNestedTableRecord : TGSPRecord
    {
        public TGSPNestedTableRecord(TGSPTable AOwner)
            : base(AOwner)
        { }

        public override TGSPRecord GetMasterRecordObj(IGSPRefInfo ARefInfo)
        {
            TGSPRecord LResult;
            TGSPRefInfo LRefInfo = ARefInfo as TGSPRefInfo;
            TGSPRefPathType LPathType = Table.TableSchema.AnalyzeRefPathType(LRefInfo);

            switch (LPathType)
            {
                case TGSPRefPathType.rptSelf:
                    LResult = this;
                    break;
                case TGSPRefPathType.rptAggregateMaster:
                    // Aggregate paths start from the record that owns this nested table's field
                    // and pass 1. Self-parent and non-aggregate paths start from this record and
                    // pass 0.
                    LResult = Table.GetMasterRecordObj(LRefInfo as TGSPRefInfo, Table.OwnerField.Owner, 1);
                    break;
                case TGSPRefPathType.rptSelfParent:
                case TGSPRefPathType.rptNotAggregateMaster:
                    LResult = Table.GetMasterRecordObj(LRefInfo as TGSPRefInfo, this, 0);
                    break;
                case TGSPRefPathType.rptPropTable:
                    // The property table's first record is taken by the table indexer.
                    LResult = (LRefInfo.TableSchema.Owner as TGSPTable)[0];
                    break;
                case TGSPRefPathType.rptPropTableMaster:
                    // The start record is the first record of the table that owns the schema of
                    // the second foreign key.
                    LResult = Table.GetMasterRecordObj(LRefInfo, 
                        ((LRefInfo.ForeignKeys[1].TableSchema as TGSPTableSchema).Owner as TGSPTable).Records[0], 
                        1);
                    break;
                default:
                    // Path types not listed here give null.
                    LResult = null;
                    break;
            }

            return LResult;
        }

        /// <summary>
        /// Nest variants are treated like their plain forms. The start record is added ahead of its
        /// masters on aggregate and property-table paths, but this record itself is not added on
        /// self-parent paths. Unlisted types give an empty list.
        /// </summary>
        public override TGSPRecordList GetMasterRecordObjs(TGSPRefInfo ARefInfo)
        {
            TGSPRecordList LResult = new TGSPRecordList();
            TGSPRecord LRecord;
            TGSPRefPathType LPathType = Table.TableSchema.AnalyzeRefPathType(ARefInfo);
            
            switch (LPathType)
            {
                case TGSPRefPathType.rptAggregateMaster:
                case TGSPRefPathType.rptAggregateMasterNest:
                    LRecord = Table.OwnerField.Owner;
                    LResult.Add(LRecord);
                    AddMasterRecords(LRecord, 1, ARefInfo, LResult);
                    break;
                case TGSPRefPathType.rptSelfParent:
                case TGSPRefPathType.rptNotAggregateMaster:
                case TGSPRefPathType.rptNotAggregateMasterNest:
                    AddMasterRecords(this, 0, ARefInfo, LResult);
                    break;
                case TGSPRefPathType.rptPropTable:
                    LResult.Add((ARefInfo.TableSchema.Owner as TGSPTable)[0]);
                    break;
                case TGSPRefPathType.rptPropTableMaster:
                case TGSPRefPathType.rptPropTableMasterNest:
                    // Index 1 is read below, so at least two foreign keys are needed.
                    BRITETIXDebug.Assert(ARefInfo.ForeignKeyCount > 1, "");
                    LRecord = ((ARefInfo.ForeignKeys[1].TableSchema as TGSPTableSchema).Owner as TGSPTable)[0];
                    LResult.Add(LRecord);
                    AddMasterRecords(LRecord, 1, ARefInfo, LResult);
                    break;
            }
          
            return LResult;
        }
    }

    /// <summary>
    /// 嵌套表初始化对象
    /// </summary>
    public class BRITETIXNestedTableInit : IGSPInitialization
    {
        public void Initialization()
        {
            UnityContainer.RegisterFieldClass(new BRITETIXNestedTableBuilder(), TGSPFieldKind.fkNestedTable);
        }
    }

    /// <summary>
    /// 嵌套表字段构造器
    /// </summary>
    public class BRITETIXNestedTableBuilder : IObjectBuilder
    {
        /// <summary>
        /// 创建嵌套表字段
        /// </summary>
        /// <param name="args">第一个参数为所属记录，第二个参数为字段序号</param>
        /// <returns>返回创建好的嵌套表字段</returns>
        public object Create(params object[] args)
        {
            // Exactly two arguments are expected, in the order record, then number.
            BRITETIXDebug.Assert(args != null && args.Length == 2, "");

            TGSPRecord LRecord = (TGSPRecord)(args[0] as TGSPRecord);
            // Unboxing needs a boxed byte, so a boxed int here throws InvalidCastException.
            byte LNumber = (byte)args[1];

            return new TGSPNestedTableField(LRecord, LNumber);
        }
    }
}
