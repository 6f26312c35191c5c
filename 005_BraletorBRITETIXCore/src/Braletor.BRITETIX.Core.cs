/*
 * Adapts delegate callbacks to the GEP event interfaces, and also manages extension-property
 * definitions, record command locations and key/value text. Each handler class stores one delegate
 * and forwards its interface method's arguments to it, so the caller that holds the interface
 * reaches the delegate without knowing its type. Extension-property definitions are "code=value"
 * pairs kept in a list. Each definition reports its edits back to that list, which then drops its
 * cached code-to-index map. The map is rebuilt by Compile or by a binary load. The command-info
 * class turns a database name, table name and record ID into a record, table or table schema
 * inside a model, and the key/value classes parse and rebuild delimited "key=value" text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braletor.Common;
using Braletor.Common.IO;
using Braletor.Common.Xml;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    #region BRITETIXBaseEvents
    /// <summary>
    /// 获取子模型前事件实现类
    /// </summary>
    public class TGSPBeforeGetSubModelHandler : IGSPBeforeGetSubModelEvent
    {
        /// <summary>
        /// The delegate that receives every forwarded call. It may be null, and the forwarding
        /// method then does nothing.
        /// </summary>
        private BRITETIXBeforeGetSubModelEvent Event;
        public TGSPBeforeGetSubModelHandler(BRITETIXBeforeGetSubModelEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeGetSubModelEvent 成员

        /// <summary>
        /// ACanCreate is passed through by reference, so the delegate can clear it to stop the
        /// sub-model being created. With no delegate, the flag keeps whatever value the caller set
        /// before raising the event.
        /// </summary>
        public void OnBeforeGetSubModel(Braletor.BRITETIX.Core.IGSPModel AModel, Braletor.BRITETIX.Core.IGSPSubModelInfo ASubModelInfo, ref bool ACanCreate)
        {
            if (Event != null)
            {
                Event(AModel, ASubModelInfo, ref ACanCreate);
            }
        }

        #endregion
    }


    /// <summary>
    /// 获取子模型后事件实现类
    /// </summary>
    public class TGSPAfterGetSubModelHandler : IGSPAfterGetSubModelEvent
    {
        private BRITETIXAfterGetSubModelEvent Event;
        public TGSPAfterGetSubModelHandler(BRITETIXAfterGetSubModelEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPAfterGetSubModelEvent 成员

        /// <summary>
        /// Both the parent model and the sub-model just obtained are handed to the delegate
        /// unchanged. There is no return value or ref flag here, so this event can only observe the
        /// result.
        /// </summary>
        public void OnAfterGetSubModel(
            Braletor.BRITETIX.Core.IGSPModel AModel, 
            Braletor.BRITETIX.Core.IGSPModel ASubModel, 
            Braletor.BRITETIX.Core.IGSPSubModelInfo ASubModelInfo)
        {
            if (Event != null)
            {
                Event(AModel, ASubModel, ASubModelInfo);
            }
        }

        #endregion
    }

    /// <summary>
    /// 应用更新前事件实现类
    /// </summary>
    public class TGSPBeforeApplyUpdateHandler : IGSPBeforeApplyUpdateEvent
    {

        private BRITETIXBeforeApplyUpdateEvent Event;
        public TGSPBeforeApplyUpdateHandler(BRITETIXBeforeApplyUpdateEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeApplyUpdateEvent 成员

        /// <summary>
        /// The ref flag lets the delegate cancel applying the command set. When Event is null, the
        /// caller's own default for ACanApplyUpdate stands.
        /// </summary>
        public void OnBeforeApplyUpdate(IGSPModel AModel, IGSPApplyUpdateCommands ACommands, ref bool ACanApplyUpdate)
        {
            if (Event != null)
            {
                Event(AModel, ACommands, ref ACanApplyUpdate);
            }
        }
        #endregion

    }

    /// <summary>
    /// 应用更新后事件实现类
    /// </summary>
    public class TGSPAfterApplyUpdateHandler : IGSPAfterApplyUpdateEvent
    {

        private BRITETIXAfterApplyUpdateEvent Event;
        public TGSPAfterApplyUpdateHandler(BRITETIXAfterApplyUpdateEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPAfterApplyUpdateEvent 成员

        public void OnAfterApplyUpdate(IGSPModel AModel, IGSPApplyUpdateCommands ACommands)
        {
            if (Event != null)
            {
                Event(AModel, ACommands);
            }
        }
        #endregion

    }


    /// <summary>
    /// 插入数据库前事件实现类
    /// </summary>
    public class TGSPBeforeInsertDatabaseHandler : IGSPBeforeInsertDatabaseEvent
    {

        private BRITETIXBeforeInsertDatabaseEvent Event;
        public TGSPBeforeInsertDatabaseHandler(BRITETIXBeforeInsertDatabaseEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeInsertDatabaseEvent 成员

        /// <summary>
        /// AIndex is the position the caller intends to insert at, and it is forwarded as is. The
        /// delegate can refuse the insertion through ACanInsert, but it cannot change the index.
        /// </summary>
        public void OnBeforeInsertDatabase(int AIndex, IGSPDatabase ADatabase, ref bool ACanInsert)
        {
            if (Event != null)
            {
                Event(AIndex, ADatabase, ref ACanInsert);
            }


        }

        #endregion

    }


    /// <summary>
    /// 插入数据库后事件实现类
    /// </summary>
    public class TGSPAfterInsertDatabaseHandler : IGSPAfterInsertDatabaseEvent
    {
        private BRITETIXAfterInsertDatabaseEvent Event;
        public TGSPAfterInsertDatabaseHandler(BRITETIXAfterInsertDatabaseEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPAfterInsertDatabaseEvent 成员

        /// <summary>
        /// This is a notification only: the inserted database is passed on and nothing flows back.
        /// </summary>
        public void OnAfterInsertDatabase(IGSPDatabase ADatabase)
        {

            if (Event != null)
            {
                Event(ADatabase);
            }

        }

        #endregion

    }


    /// <summary>
    /// 删除数据库前事件实现类
    /// </summary>
    public class TGSPBeforeDeleteDatabaseHandler : IGSPBeforeDeleteDatabaseEvent
    {
        private BRITETIXBeforeDeleteDatabaseEvent Event;
        public TGSPBeforeDeleteDatabaseHandler(BRITETIXBeforeDeleteDatabaseEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeDeleteDatabaseEvent 成员

        /// <summary>
        /// Setting ACanDelete to false in the delegate is the only way this handler can block the
        /// deletion.
        /// </summary>
        public void OnBeforeDeleteDatabase(IGSPDatabase ADatabase, ref bool ACanDelete)
        {
            if (Event != null)
            {
                Event(ADatabase, ref ACanDelete);
            }
        }
        #endregion

    }


    /// <summary>
    /// 删除数据库后事件实现类
    /// </summary>
    public class TGSPAfterDeleteDatabaseHandler : IGSPAfterDeleteDatabaseEvent
    {

        private BRITETIXAfterDeleteDatabaseEvent Event;
        public TGSPAfterDeleteDatabaseHandler(BRITETIXAfterDeleteDatabaseEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPAfterDeleteDatabaseEvent 成员

        public void OnAfterDeleteDatabase(IGSPDatabase ADatabase)
        {
            if (Event != null)
            {
                Event(ADatabase);
            }

        }
        #endregion

    }

    /// <summary>
    /// 移动数据库前事件实现类
    /// </summary>
    public class TGSPBeforeMoveDatabaseHandler : IGSPBeforeMoveDatabaseEvent
    {

        private BRITETIXBeforeMoveDatabaseEvent Event;
        public TGSPBeforeMoveDatabaseHandler(BRITETIXBeforeMoveDatabaseEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeMoveDatabaseEvent 成员

        /// <summary>
        /// The from and to positions are forwarded as given, so any range rules for them belong to
        /// the model that raises the event, not to this handler.
        /// </summary>
        public void OnBeforeMoveDatabase(IGSPModel AModel, int AFromIndex, int AToIndex, ref bool ACanMove)
        {
            if (Event != null)
            {
                Event(AModel, AFromIndex, AToIndex, ref ACanMove);
            }
        }


        #endregion

    }

    /// <summary>
    /// 移动数据库后事件实现类
    /// </summary>
    public class TGSPAfterMoveDatabaseHandler : IGSPAfterMoveDatabaseEvent
    {

        private BRITETIXAfterMoveDatabaseEvent Event;
        public TGSPAfterMoveDatabaseHandler(BRITETIXAfterMoveDatabaseEvent AEvent)
        {
            this.Event = AEvent;
        }
        #region IGSPAfterMoveDatabaseEvent 成员
        /// <summary>
        /// This fires after the move, so the indices describe a move that has already happened, and
        /// nothing flows back to the caller.
        /// </summary>
        public void OnAfterMoveDatabase(IGSPModel AModel, int AFromIndex, int AToIndex)
        {
            if (Event != null)
            {
                Event(AModel, AFromIndex, AToIndex);
            }
        }

        #endregion

    }

    /// <summary>
    /// 插入数据表前事件实现类
    /// </summary>
    public class TGSPBeforeInsertTableHandler : IGSPBeforeInsertTableEvent
    {
        private BRITETIXBeforeInsertTableEvent Event;
        public TGSPBeforeInsertTableHandler(BRITETIXBeforeInsertTableEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeInsertTableEvent 成员
        /// <summary>
        /// This has the same veto-by-reference pattern as the database insert handler, applied to a
        /// table and its target index.
        /// </summary>
        public void OnBeforeInsertTable(int AIndex, IGSPTable ATable, ref bool ACanInsert)
        {
            if (Event != null)
            {
                Event(AIndex, ATable, ref ACanInsert);
            }
        }

        #endregion

    }


    /// <summary>
    /// 插入数据表后事件实现类
    /// </summary>
    public class TGSPAfterInsertTableHandler : IGSPAfterInsertTableEvent
    {
        private BRITETIXAfterInsertTableEvent Event;
        public TGSPAfterInsertTableHandler(BRITETIXAfterInsertTableEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPAfterInsertTableEvent 成员
        public void OnAfterInsertTable(IGSPTable ATable)
        {
            if (Event != null)
            {
                Event(ATable);
            }

        }

        #endregion

    }

    /// <summary>
    /// 删除数据表前事件实现类
    /// </summary>
    public class TGSPBeforeDeleteTableHandler : IGSPBeforeDeleteTableEvent
    {
        private BRITETIXBeforeDeleteTableEvent Event;
        public TGSPBeforeDeleteTableHandler(BRITETIXBeforeDeleteTableEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeDeleteTableEvent 成员
        /// <summary>
        /// A delegate that leaves ACanDelete untouched lets the table deletion go ahead with the
        /// caller's default.
        /// </summary>
        public void OnBeforeDeleteTable(IGSPTable ATable, ref bool ACanDelete)
        {
            if (Event != null)
            {
                Event(ATable, ref ACanDelete);
            }
        }
        #endregion

    }

    /// <summary>
    /// 删除数据表后事件实现类
    /// </summary>
    public class TGSPAfterDeleteTableHandler : IGSPAfterDeleteTableEvent
    {

        private BRITETIXAfterDeleteTableEvent Event;
        public TGSPAfterDeleteTableHandler(BRITETIXAfterDeleteTableEvent AEvent)
        {
            this.Event = AEvent;
        }

        public void OnAfterDeleteTable(IGSPTable ATable)
        {
            if (Event != null)
            {
                Event(ATable);
            }
        }


    }

    /// <summary>
    /// 移动数据表前事件实现类
    /// </summary>
    public class TGSPBeforeMoveTableHandler : IGSPBeforeMoveTableEvent
    {

        private BRITETIXBeforeMoveTableEvent Event;
        public TGSPBeforeMoveTableHandler(BRITETIXBeforeMoveTableEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeMoveTableEvent 成员
        /// <summary>
        /// The database that owns the tables is passed with the two positions, and ACanMove can
        /// stop the move.
        /// </summary>
        public void OnBeforeMoveTable(IGSPDatabase ADatabase, int AFromIndex, int AToIndex, ref bool ACanMove)
        {
            if (Event != null)
            {
                Event(ADatabase, AFromIndex, AToIndex, ref ACanMove);
            }
        }

        #endregion

    }

    /// <summary>
    /// 移动数据表后事件实现类
    /// </summary>
    public class TGSPAfterMoveTableHandler : IGSPAfterMoveTableEvent
    {

        private BRITETIXAfterMoveTableEvent Event;
        public TGSPAfterMoveTableHandler(BRITETIXAfterMoveTableEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPAfterMoveTableEvent 成员
        public void OnAfterMoveTable(IGSPDatabase ADatabase, int AFromIndex, int AToIndex)
        {
            if (Event != null)
            {
                Event(ADatabase, AFromIndex, AToIndex);
            }
        }

        #endregion

    }

    /// <summary>
    /// 插入记录前事件实现类
    /// </summary>
    public class TGSPBeforeInsertRecordHandler : IGSPBeforeInsertRecordEvent
    {
        private BRITETIXBeforeInsertRecordEvent Event;
        public TGSPBeforeInsertRecordHandler(BRITETIXBeforeInsertRecordEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeInsertRecordEvent 成员
        /// <summary>
        /// The record and its intended index reach the delegate before insertion, and ACanInsert
        /// carries the decision back.
        /// </summary>
        public void OnBeforeInsertRecord(int AIndex, IGSPRecord ARecord, ref bool ACanInsert)
        {
            if (Event != null)
            {
                Event(AIndex, ARecord, ref ACanInsert);
            }
        }

        #endregion

    }

    /// <summary>
    /// 插入记录后事件实现类
    /// </summary>
    public class TGSPAfterInsertRecordHandler : IGSPAfterInsertRecordEvent
    {
        private BRITETIXAfterInsertRecordEvent Event;
        public TGSPAfterInsertRecordHandler(BRITETIXAfterInsertRecordEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPAfterInsertRecordEvent 成员
        public void OnAfterInsertRecord(IGSPRecord ARecord)
        {
            if (Event != null)
            {
                Event(ARecord);
            }
        }

        #endregion

    }

    /// <summary>
    /// 删除记录前事件实现类
    /// </summary>
    public class TGSPBeforeDeleteRecordHandler : IGSPBeforeDeleteRecordEvent
    {
        private BRITETIXBeforeDeleteRecordEvent Event;
        public TGSPBeforeDeleteRecordHandler(BRITETIXBeforeDeleteRecordEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeDeleteRecordEvent 成员
        /// <summary>
        /// The delegate sees the record before it is removed and may keep it by clearing
        /// ACanDelete.
        /// </summary>
        public void OnBeforeDeleteRecord(IGSPRecord ARecord, ref bool ACanDelete)
        {
            if (Event != null)
            {
                Event(ARecord, ref ACanDelete);
            }
        }

        #endregion

    }

    /// <summary>
    /// 删除记录后事件实现类
    /// </summary>
    public class TGSPAfterDeleteRecordHandler : IGSPAfterDeleteRecordEvent
    {
        private BRITETIXAfterDeleteRecordEvent Event;
        public TGSPAfterDeleteRecordHandler(BRITETIXAfterDeleteRecordEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPAfterDeleteRecordEvent 成员

        public void OnAfterDeleteRecord(IGSPRecord ARecord)
        {
            if (Event != null)
            {
                Event(ARecord);
            }
        }

        #endregion

    }

    /// <summary>
    /// 移动记录前事件实现类
    /// </summary>
    public class TGSPBeforeMoveRecordHandler : IGSPBeforeMoveRecordEvent
    {
        private BRITETIXBeforeMoveRecordEvent Event;
        public TGSPBeforeMoveRecordHandler(BRITETIXBeforeMoveRecordEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeMoveRecordEvent 成员
        /// <summary>
        /// The table is passed together with both record positions, so the delegate can check the
        /// move against the table's contents.
        /// </summary>
        public void OnBeforeMoveRecord(IGSPTable ATable, int AFromIndex, int AToIndex, ref bool ACanMove)
        {
            if (Event != null)
            {
                Event(ATable, AFromIndex, AToIndex, ref ACanMove);
            }
        }


        #endregion

    }

    /// <summary>
    /// 移动记录后事件实现类
    /// </summary>
    public class TGSPAfterMoveRecordHandler : IGSPAfterMoveRecordEvent
    {
        private BRITETIXAfterMoveRecordEvent Event;
        public TGSPAfterMoveRecordHandler(BRITETIXAfterMoveRecordEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPAfterMoveRecordEvent 成员
        public void OnAfterMoveRecord(IGSPTable ATable, int AFromIndex, int AToIndex)
        {
            if (Event != null)
            {
                Event(ATable, AFromIndex, AToIndex);
            }
        }

        #endregion

    }

    /// <summary>
    /// 更新字段前事件实现类
    /// </summary>
    public class TGSPBeforeUpdateFieldHandler : IGSPBeforeUpdateFieldEvent
    {
        private BRITETIXBeforeUpdateFieldEvent Event;
        public TGSPBeforeUpdateFieldHandler(BRITETIXBeforeUpdateFieldEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPBeforeUpdateFieldEvent 成员
        /// <summary>
        /// ANewValue is a ref, so the delegate can replace the value about to be written, not only
        /// veto it through ACanChange. AIsExprUpdate is passed through read-only to tell the
        /// delegate which kind of update triggered the call.
        /// </summary>
        public void OnBeforeUpdateField(IGSPField AField, ref object ANewValue, bool AIsExprUpdate, ref bool ACanChange)
        {
            if (Event != null)
            {
                Event(AField, ref ANewValue, AIsExprUpdate, ref ACanChange);
            }


        }

        #endregion

    }

    /// <summary>
    /// 更新字段后事件实现类
    /// </summary>
    public class TGSPAfterUpdateFieldHandler : IGSPAfterUpdateFieldEvent
    {

        private BRITETIXAfterUpdateFieldEvent Event;
        public TGSPAfterUpdateFieldHandler(BRITETIXAfterUpdateFieldEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPAfterUpdateFieldEvent 成员

        /// <summary>
        /// This is the after-update counterpart: the field already holds its new value, and the
        /// same expression-update flag is repeated.
        /// </summary>
        public void OnAfterUpdateField(IGSPField AField, bool AIsExprUpdate)
        {
            if (Event != null)
            {
                Event(AField, AIsExprUpdate);
            }

        }
        #endregion

    }


    /// <summary>
    /// 查询ID字段事件实现类
    /// </summary>
    public class TGSPQueryIDValueHandler : IGSPQueryIDValueEvent
    {
        private BRITETIXQueryIDValueEvent Event;
        public TGSPQueryIDValueHandler(BRITETIXQueryIDValueEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPQueryIDValueEvent 成员
        /// <summary>
        /// The delegate may write a record ID into AIDValue. When Event is null, the value the
        /// caller passed in comes back unchanged.
        /// </summary>
        public void OnQueryIDValue(IGSPRecord ARecord, ref int AIDValue)
        {
            if (Event != null)
            {
                Event(ARecord, ref AIDValue);
            }

        }
        #endregion

    }


    /// <summary>
    /// 查询实数字段精度事件实现类
    /// </summary>
    public class TGSPQueryDecimalHandler : IGSPQueryDecimalEvent
    {
        private BRITETIXQueryDecimalEvent Event;
        public TGSPQueryDecimalHandler(BRITETIXQueryDecimalEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPQueryDecimalEvent 成员

        /// <summary>
        /// The delegate can override the number of decimals reported for the field through
        /// ADecimal. Otherwise the caller's value is kept.
        /// </summary>
        public void OnQueryDecimal(IGSPField AField, ref int ADecimal)
        {
            if (Event != null)
            {
                Event(AField, ref ADecimal);
            }

        }
        #endregion

    }

    /// <summary>
    /// 记录过滤事件实现
    /// </summary>
    public class TGSPFilterRecordHandler : IGSPFilterRecordEvent
    {
        private BRITETIXFilterRecordEvent Event;
        public TGSPFilterRecordHandler(BRITETIXFilterRecordEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPFilterRecordEvent 成员

        /// <summary>
        /// Accept is passed by reference, so the delegate decides whether the record passes the
        /// filter. Without a delegate, the caller's initial value decides.
        /// </summary>
        public void OnFilterRecord(IGSPRecord ARecord, ref bool Accept)
        {
            if (Event != null)
            {
                Event(ARecord, ref Accept);
            }
        }

        #endregion

    }


    /// <summary>
    /// 表达式取值改变事件实现
    /// </summary>
    public class TGSPEvaluatorRefreshValueHandler : IGSPEvaluatorRefreshValueEvent
    {
        private BRITETIXEvaluatorRefreshValueEvent Event;
        public TGSPEvaluatorRefreshValueHandler(BRITETIXEvaluatorRefreshValueEvent AEvent)
        {
            this.Event = AEvent;
        }
        #region IGSPEvaluatorRefreshValueEvent 成员


        /// <summary>
        /// Only the evaluator whose value was refreshed is passed on, and the delegate reads
        /// whatever it needs from it.
        /// </summary>
        public void OnEvaluatorRefreshValue(IGSPExprEvaluator AEvaluator)
        {
            if (Event != null)
            {
                Event(AEvaluator);
            }
        }
        #endregion

    }

    /// <summary>
    /// 用于判断两个记录大小的事件实现类
    /// </summary>
    public class TGSPRecordCompareHandler : IGSPRecordCompareEvent
    {
        private BRITETIXRecordCompareEvent Event;
        public TGSPRecordCompareHandler(BRITETIXRecordCompareEvent AEvent)
        {
            this.Event = AEvent;
        }

        #region IGSPRecordCompareEvent 成员

        /// <summary>
        /// This is the one handler whose method returns a value: the comparison result comes
        /// straight from the delegate.
        /// </summary>
        public TGSPCompareResult OnRecordCompare(IGSPRecord ARecord1, IGSPRecord ARecord2)
        {

            // There is no null test here, so the constructor must be given a non-null delegate
            // before this method is called.
            return Event(ARecord1, ARecord2);

        }

        #endregion

    }

    #endregion



    #region BRITETIXExtPropDefs

    /// <summary>
    /// 单个扩展属性的定义类
    /// </summary>
    public class BRITETIXExtPropDef : IGSPExtPropDef
    {

        /// <summary>
        /// The setter notifies the owner list around the change, stores the trimmed text (null
        /// becomes ""), and clears the owner's code map so later lookups do not use stale indices.
        /// _owner is dereferenced here, so a definition must be created with a non-null owner.
        /// </summary>
        public string Code
        {
            get { return _code; }
            set
            {
                _owner.OnChanging();
                // The length check runs on the same trimmed text that is then stored, before _code
                // changes.
                BRITETIXHelper.CheckStrLenOverflow(string.IsNullOrEmpty(value) ? "" : value.Trim());

                _code = string.IsNullOrEmpty(value) ? "" : value.Trim();

                // The owner's map is keyed by code, so a renamed definition would otherwise still
                // be found under its old code.
                _owner.FreeCodeHash();
                _owner.OnChanged();
            }
        }

        /// <summary>
        /// The getter joins code and value with '='. The setter splits at the first '=' and assigns
        /// through Code and Value, so trimming, the length check and owner notifications all apply.
        /// For example, "Color = Red=1" gives Code "Color" and Value "Red=1".
        /// </summary>
        public string AsString
        {
            get { return string.Format("{0}={1}", _code, _value); }
            set
            {
                int FIndex;
                // IndexOf finds only the first '=', which is what lets a value keep its own '='
                // characters.
                FIndex = value.IndexOf('=');
                if (FIndex == -1)
                {
                    // With no '=' the whole trimmed text becomes the code and the value is reset
                    // to "". For example, "Visible" gives Code "Visible" and Value "".
                    Code = string.IsNullOrEmpty(value) ? "" : value.Trim();
                    Value = "";

                }
                else
                {
                    Code = value.Substring(0, FIndex).Trim();
                    Value = value.Substring(FIndex + 1).Trim();

                }

            }
        }

        /// <summary>
        /// The value is trimmed and null becomes "". The owner is notified, but its code map is
        /// left alone because the map does not depend on values.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                _owner.OnChanging();
                _value = string.IsNullOrEmpty(value) ? "" : value.Trim();
                _owner.OnChanged();
            }
        }

        public object Tag { get; set; }


        private string _code = string.Empty;
        private string _value = string.Empty;

        /// <summary>
        /// This is the list this definition belongs to. It receives the OnChanging/OnChanged calls
        /// and owns the code map that Code clears.
        /// </summary>
        private BRITETIXExtPropDefs _owner;

        public BRITETIXExtPropDef(BRITETIXExtPropDefs AOwner)
        {
            _owner = AOwner;
        }


        /// <summary>
        /// Both attributes go through the property setters, so a missing or blank attribute ends up
        /// as "" and each assignment notifies the owner.
        /// </summary>
        public void LoadFromXML(IXMLNode node)
        {
            Code = BRITETIXHelper.ReadStrFromXMLAttr(node, "Code", null);
            Value = BRITETIXHelper.ReadStrFromXMLAttr(node, "Value", null);
        }

        public void SaveToXML(IXMLNode node)
        {
            BRITETIXHelper.WriteStrToXMLAttr(node, "Code", _code, null);
            BRITETIXHelper.WriteStrToXMLAttr(node, "Value", _value, null);
        }

        /// <summary>
        /// The read order, short string for the code then memo for the value, must match
        /// SaveToStream exactly, or later fields in the stream are misread.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            Code = BRITETIXHelper.ReadShortString(stream, null);
            Value = BRITETIXHelper.ReadMemoFromStream(stream);
        }

        public void SaveToStream(Stream stream)
        {
            BRITETIXHelper.WriteShortStringToStream(stream, _code);
            BRITETIXHelper.WriteMemoToStream(stream, _value);
        }

    }



    /// <summary>
    /// This is a list of extension-property definitions plus an optional map from code to list
    /// index. Every structural change clears the map. Compile or LoadFromStream rebuilds it.
    /// IndexOf uses it when present and scans the list when it is not.
    /// </summary>
    public class BRITETIXExtPropDefs : List<BRITETIXExtPropDef>, IGSPExtPropDefs
    {

        /// <summary>
        /// Null means the map has not been built or has been discarded since the last change.
        /// </summary>
        private BraletorHashtable FCodeHash = null;

        /// <summary>
        /// The getter joins each definition's "code=value" with " | ". For example, two definitions
        /// give "A=1 | B=2", and an empty list gives "".
        /// </summary>
        public string AsString
        {
            get
            {
                string FResult;
                int i;
                if (Count == 0)
                {
                    FResult = "";
                }
                else
                {
                    FResult = this[0].AsString;
                    for (i = 1; i < Count; i++)
                    {
                        FResult = FResult + " | " + this[i].AsString;
                    }
                }
                return FResult;
            }
            set
            {
                // Clear runs before the blank-text test, so assigning null, "" or whitespace
                // leaves the list empty.
                Clear();
                if (!string.IsNullOrEmpty(value == null ? string.Empty : value.Trim()))
                {
                    // Each piece between '|' characters becomes one definition. Its own '=' split
                    // and trimming happen in the definition's AsString setter.
                    TStringDynArray FArray = BRITETIXHelper.ExtractDelimitedStrings(value, '|');
                    for (int i = 0; i < FArray.Count; i++)
                    {
                        // Insert(-1) takes the append branch, so the definitions keep the order
                        // they had in the text.
                        Insert(-1).AsString = FArray[i];
                    }
                }
            }
        }

        /// <summary>
        /// An out-of-range index raises an error through BRITETIXError before the list is read.
        /// </summary>
        public BRITETIXExtPropDef this[int index]
        {
            get
            {
                if (index < 0 || index >= this.Count)
                {
                    BRITETIXException.BRITETIXError("下标访问越界");
                }
                return base[index];
            }
        }

        /// <summary>
        /// Lookup goes through Find, so an unknown code gives null instead of an error.
        /// </summary>
        public BRITETIXExtPropDef this[string code]
        {
            get
            {
                return this.Find(code) as BRITETIXExtPropDef;
            }
        }

        public object Tag { get; set; }



        protected virtual BRITETIXExtPropDef DoCreateExtPropDef()
        {
            return new BRITETIXExtPropDef(this);
        }


        /// <summary>
        /// The map is rebuilt from scratch in list order. An empty code or a repeated code raises
        /// an error. For codes "A","B","A", entries A-&gt;0 and B-&gt;1 are added and then index 2
        /// fails as a duplicate.
        /// </summary>
        private void BuildCodeHash()
        {
            if (FCodeHash != null) { FCodeHash = null; }
            FCodeHash = new BraletorHashtable();
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    string FCode = this[i].Code;
                    // Code is never null, because its setter turns null into "", so comparing with
                    // "" catches every definition whose code was never set.
                    if (FCode == "")
                    {
                        BRITETIXException.BRITETIXError("扩展属性代码不能为空");
                    }
                    else if (!FCodeHash.ContainsKey(FCode))
                    {
                        FCodeHash.Add(FCode, i);
                    }
                    else
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("扩展属性代码[{0}]重复", this[i].Code));
                    }
                }
            }
            catch
            {
                // Any exception leaves the map null before rethrowing, so a half-built map is
                // never used by IndexOf.
                FCodeHash = null;
                throw;
            }
        }

        /// <summary>
        /// This Clear hides List.Clear with new. Calls made through a
        /// List&lt;BRITETIXExtPropDef&gt; reference reach the base method and skip the
        /// notifications and the map reset.
        /// </summary>
        new public void Clear()
        {
            OnChanging();
            base.Clear();
            FreeCodeHash();
            OnChanged();
        }

        /// <summary>
        /// These are empty hooks for subclasses. They are called around every list change and by
        /// each definition's Code and Value setters.
        /// </summary>
        public virtual void OnChanging() { }

        public virtual void OnChanged() { }

        public void FreeCodeHash()
        {
            FCodeHash = null;
        }

        /// <summary>
        /// Compile builds the map only when none is cached. After any change it builds again on the
        /// next call, and it raises the same empty or duplicate code errors as BuildCodeHash.
        /// </summary>
        public void Compile()
        {
            if (FCodeHash == null)
            {
                this.BuildCodeHash();
            }
        }



        /// <summary>
        /// OnChanging is raised before the index is checked. The map is cleared because every later
        /// definition shifts down one position.
        /// </summary>
        public virtual void Delete(int AIndex)
        {
            OnChanging();
            if (AIndex < 0 || AIndex >= this.Count)
            {
                BRITETIXException.BRITETIXError("下标访问越界");
            }
            this.RemoveAt(AIndex);
            FreeCodeHash();
            OnChanged();
        }

        public void ClearCompileInfo()
        {
            FreeCodeHash();
        }

        /// <summary>
        /// The copy goes through the binary stream, so this list ends up with its own definitions
        /// owned by itself, and a code map is rebuilt. The source must be a BRITETIXExtPropDefs.
        /// </summary>
        internal void Assign(IGSPExtPropDefs ASource)
        {
            using (MemoryStreamEx oStream = new MemoryStreamEx())
            {
                (ASource as BRITETIXExtPropDefs).SaveToStream(oStream);
                // SaveToStream leaves the position at the end of the written data, so it is
                // rewound before LoadFromStream reads the count back.
                oStream.Position = 0;
                LoadFromStream(oStream);
            }
        }




        /// <summary>
        /// This adds a new definition with an empty code, which Compile rejects until a code is
        /// assigned.
        /// </summary>
        public IGSPExtPropDef Add()
        {
            return Insert(-1);
        }

        /// <summary>
        /// An index outside 0..Count-1 appends. For example, with Count 3, both -1 and 3 place the
        /// new item at 3, while 1 places it at 1 and shifts the old items 1 and 2 to 2 and 3. The
        /// map is cleared because indices may have moved.
        /// </summary>
        public IGSPExtPropDef Insert(int index)
        {
            OnChanging();
            BRITETIXExtPropDef oNew = DoCreateExtPropDef();
            IGSPExtPropDef result;
            int FIndex;
            if (index < 0 || index >= this.Count)
            {
                this.Add(oNew);
                FIndex = this.Count - 1;
            }
            else
            {
                // This is the two-argument List.Insert, not this method, so no extra notifications
                // are raised here.
                this.Insert(index, oNew);
                FIndex = index;
            }
            result = this[FIndex];
            FreeCodeHash();
            OnChanged();
            return result;
        }

        /// <summary>
        /// IndexOf returns -1 for an unknown code, and Delete's range check then reports the
        /// out-of-range error.
        /// </summary>
        public void Remove(string code)
        {
            Delete(this.IndexOf(code));
        }

        /// <summary>
        /// toIndex counts positions after the item has been removed. For [A,B,C], Move(0,2) removes
        /// A to leave [B,C] and then inserts it at 2, giving [B,C,A]. Delete raises its own nested
        /// change notifications inside this pair.
        /// </summary>
        public void Move(int fromIndex, int toIndex)
        {
            OnChanging();
            if (fromIndex == toIndex) { return; }
            if (fromIndex < 0 || fromIndex >= this.Count)
            {
                BRITETIXException.BRITETIXError("下标访问越界");
            }
            if (toIndex < 0 || toIndex >= this.Count)
            {
                BRITETIXException.BRITETIXError("下标访问越界");
            }
            BRITETIXExtPropDef item = this[fromIndex];
            this.Delete(fromIndex);
            // This is the two-argument List.Insert, placing the same definition object back
            // instead of creating a new one.
            this.Insert(toIndex, item);
            FreeCodeHash();
            OnChanged();
        }


        /// <summary>
        /// Find returns null when no definition has the code. A match is read back through the
        /// range-checked indexer.
        /// </summary>
        public IGSPExtPropDef Find(string code)
        {
            BRITETIXExtPropDef FResult = null;
            int FIndex = this.IndexOf(code);
            if (FIndex != -1)
            {
                FResult = this[FIndex];
            }
            return FResult;
        }


        /// <summary>
        /// A map hit returns the cached index. Without a map, or when the code is not in it, the
        /// list is scanned with a case-sensitive string.Compare and the first match wins. The
        /// result is -1 when nothing matches.
        /// </summary>
        public int IndexOf(string code)
        {
            if (FCodeHash != null && FCodeHash.ContainsKey(code))
            {
                return (int)FCodeHash[code];
            }
            int FResult = -1;
            BRITETIXExtPropDef FExtPropDef;
            for (int i = 0; i < this.Count; i++)
            {
                FExtPropDef = this[i];
                if (string.Compare(FExtPropDef.Code, code) == 0)
                {
                    FResult = i;
                    break;
                }
            }
            return FResult;

        }

        /// <summary>
        /// One definition is created per child node, whatever the node's name. Unlike
        /// LoadFromStream, no code map is built afterwards, so empty or duplicate codes only
        /// surface when Compile runs.
        /// </summary>
        public void LoadFromXML(IXMLNode iNode)
        {
            Clear();
            BRITETIXExtPropDef FExtPropDef;
            foreach (IXMLNode item in iNode.Childs)
            {
                FExtPropDef = new BRITETIXExtPropDef(this);
                FExtPropDef.LoadFromXML(item);
                // With one argument this resolves to List.Add, not the parameterless Add of this
                // class.
                this.Add(FExtPropDef);
            }
        }

        /// <summary>
        /// One "o:ExtPropDef" child is appended per definition. Existing children of the node are
        /// not removed first.
        /// </summary>
        public void SaveToXML(IXMLNode iXMLNode)
        {
            for (int i = 0; i < this.Count; i++)
            {
                this[i].SaveToXML(iXMLNode.AddChild("o:ExtPropDef"));
            }
        }

        /// <summary>
        /// The layout is a count followed by each definition's code and value. LoadFromStream
        /// relies on the count to know how many definitions to read.
        /// </summary>
        public void SaveToStream(Stream stream)
        {
            BRITETIXHelper.WriteIntToStream(stream, this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                this[i].SaveToStream(stream);
            }
        }

        /// <summary>
        /// The local Count shadows the list's own Count property. The map is built right after
        /// loading, so a stream with empty or repeated codes raises an error once the list is
        /// already filled.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            Clear();
            int Count = BRITETIXHelper.ReadIntFromStream(stream);
            BRITETIXExtPropDef FExtPropDef;
            for (int i = 0; i < Count; i++)
            {
                FExtPropDef = new BRITETIXExtPropDef(this);
                FExtPropDef.LoadFromStream(stream);
                this.Add(FExtPropDef);
            }
            BuildCodeHash();
        }


        /// <summary>
        /// This is an alias for Find, with the same null result for an unknown code.
        /// </summary>
        public IGSPExtPropDef ExtPropByName(string ACode)
        {
            return Find(ACode);
        }

        /// <summary>
        /// The interface indexers route to the typed ones, so interface callers get the same range
        /// check and the same null result for an unknown code.
        /// </summary>
        IGSPExtPropDef IGSPExtPropDefs.this[int AIndex]
        {
            get { return this[AIndex]; }
        }

        IGSPExtPropDef IGSPExtPropDefs.this[string ACode]
        {
            get { return this[ACode]; }
        }
    }

    #endregion


    #region TGSPRecordCommandInfo
    /// <summary>
    /// 在GEP中记录更新命令基类
    /// </summary>
    public class TGSPRecordCommandInfo : IGSPRecordCommandInfo
    {

        /// <summary>
        /// The name is trimmed and null becomes "". GetTableSchema treats "" as the model's first
        /// database.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                return FDatabaseName;
            }
            set
            {
                FDatabaseName = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }
        public string TableName
        {
            get
            {
                return FTableName;
            }
            set
            {
                FTableName = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public int RecordID
        {
            get
            {
                return FRecordID;
            }
            set
            {
                FRecordID = value;
            }
        }

        /// <summary>
        /// The table is resolved by the helper from the stored names, and the record is then looked
        /// up in it.
        /// </summary>
        public TGSPRecord GetRecord(TGSPModel AModel)
        {
            return GetRecord(this.GetTable(AModel));
        }

        /// <summary>
        /// For a property table, record 0 is returned whatever RecordID holds. Otherwise the record
        /// is looked up by ID, and a missing record raises an error showing the ID. ATable must be
        /// non-null.
        /// </summary>
        public TGSPRecord GetRecord(TGSPTable ATable)
        {
            TGSPRecord oResult;
            if (ATable.TableKind == TGSPTableKind.tkPropTable)
            {
                // 如果是property，则默认定位在第一个记录上
                oResult = ATable[0];
            }
            else
            {
                oResult = ATable.FindByID(FRecordID);
            }

            if (oResult == null)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("记录ID[{0}]不存在", FRecordID));
            }
            return oResult;
        }

        public TGSPTable GetTable(TGSPModel AModel)
        {
            // The as cast gives null when the helper's result is not a TGSPTable.
            return BRITETIXHelper.GetCommandTable(AModel, FDatabaseName, FTableName) as TGSPTable;
        }

        /// <summary>
        /// The table name takes one of three forms. An empty name means the database's first table.
        /// "T" means the schema of table T. "T,x,F" means the nested-table schema of field F in
        /// table T. For example, "Orders,Sub,Lines" resolves field Lines of table Orders.
        /// </summary>
        public IGSPTableSchema GetTableSchema(TGSPModel AModel)
        {
            IGSPTableSchema oResult;
            TGSPDatabase FDatabase;
            if (string.IsNullOrEmpty(FDatabaseName) == true)
            {
                // 为空定位在第一个数据库中
                FDatabase = AModel[0];
            }
            else
            {
                FDatabase = AModel.Find(FDatabaseName);
            }
            if (FDatabase == null)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("数据库名称[{0}]非法", FDatabaseName));
            }
            // The first comma splits off the top-level table name, and the last comma splits off
            // the nested field name.
            if (string.IsNullOrEmpty(FTableName) == false)
            {
                int FPos = FTableName.IndexOf(',');
                if (FPos == -1)
                {
                    oResult = FDatabase.Tables.Find(FTableName).TableSchema as IGSPTableSchema;
                }
                else
                {
                    TGSPTable FTable = FDatabase.Tables.Find(FTableName.Substring(0, FPos));
                    if (FTable == null)
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("表名{0}非法，", FTableName));
                    }
                    int FPos1 = FTableName.LastIndexOf(',');
                    // 如果相等，则只有一个逗号，比较非法
                    if (FPos1 == FPos)
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("嵌套表名[{0}]非法", FTableName));
                    }

                    // 从FTable中定位到FieldSchema
                    string FFieldName = FTableName.Substring(FPos1 + 1).Trim();
                    if (string.IsNullOrEmpty(FFieldName))
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("嵌套表名[{0}]中包含的字段名[{1}]非法", FTableName, FFieldName));
                    }
                    // The field is looked up only in the top-level table's schema, so any segments
                    // between the first and last comma are not read.
                    IGSPFieldSchema FFieldSchema = FTable.TableSchema.FieldSchemas.Find(FFieldName) as IGSPFieldSchema;
                    if (FFieldSchema == null)
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("嵌套表名[{0}]中包含的字段名[{1}]非法", FTableName, FFieldName));
                    }
                    // A field that exists but is not a nested-table field is rejected, because
                    // only such a field carries a nested table schema.
                    if (FFieldSchema.FieldKind != TGSPFieldKind.fkNestedTable)
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("嵌套表名[{0}]非法", FTableName));
                    }
                    oResult = (FFieldSchema as IGSPNestedTableFieldSchema).NestedTableSchema;
                }
            }
            else
            {
                // With no table name, the first table of the chosen database is used.
                oResult = FDatabase.Tables[0].TableSchema as IGSPTableSchema;
            }
            if (oResult == null)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("表名{0}非法，", FTableName));
            }
            return oResult;
        }


        /// <summary>
        /// Fields are read in the order SaveToStream writes them: database name, table name, then
        /// record ID. They go straight into the fields, so the trimming in the property setters is
        /// not applied on load.
        /// </summary>
        public virtual void LoadFromStream(Stream AStream)
        {
            BRITETIXHelper.ReadStrFromStream(AStream, ref FDatabaseName);
            BRITETIXHelper.ReadStrFromStream(AStream, ref FTableName);
            BRITETIXHelper.ReadIntFromStream(AStream, ref FRecordID);

        }


        public virtual void SaveToStream(Stream AStream)
        {

            BRITETIXHelper.WriteShortStringToStream(AStream, FDatabaseName);
            BRITETIXHelper.WriteShortStringToStream(AStream, FTableName);
            BRITETIXHelper.WriteIntToStream(AStream, FRecordID);


        }


        /// <summary>
        /// 数据库名称
        /// </summary>
        private string FDatabaseName = string.Empty;
        /// <summary>
        /// 表名
        /// </summary>
        private string FTableName = string.Empty;

        /// <summary>
        /// 记录ID
        /// </summary>
        private int FRecordID = 0;

    }
    #endregion

    #region TGSPKeyValueItem

    /// <summary>
    /// 键值对类，存储一个键值对
    /// </summary>
    public class TGSPKeyValueItem
    {

        /// <summary>
        /// Key and Value setters trim, and they turn null into "", so neither string is ever null.
        /// </summary>
        public string Key
        {
            get
            {
                return FKey;
            }
            set
            {
                FKey = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public string Value
        {
            get
            {
                return FValue;
            }
            set
            {
                FValue =string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        /// <summary>
        /// Convert.ToBoolean(string) accepts "True" or "False" in any case. Any other text,
        /// including "", throws FormatException.
        /// </summary>
        public bool AsBoolean
        {
            get
            {
                bool FResult;
                FResult = Convert.ToBoolean(FValue);
                return FResult;
            }
            set
            {
                FValue = GrandStrUtils.BoolToStr(value, true);
            }
        }

        /// <summary>
        /// The text is parsed with 0 passed as the fallback. The setter stores the integer's
        /// ToString form.
        /// </summary>
        public int AsInteger
        {
            get
            {
                int FResult = GrandStrUtils.StrToIntDef(FValue, 0);
                return FResult;
            }
            set
            {
                FValue = value.ToString();
            }
        }


        /// <summary>
        /// The setter formats with Convert.ToString, which uses the current culture's number
        /// formatting.
        /// </summary>
        public double AsFloat
        {
            get
            {
                double FResult;
                FResult = GrandStrUtils.StrToFloatDef(FValue, 0);
                return FResult;
            }
            set
            {
                FValue = Convert.ToString(value);
            }
        }

        /// <summary>
        /// A value of "" gives just the key, so "Debug" with "" becomes "Debug" while "Port" with
        /// "80" becomes "Port=80". Parsing that text back yields the same key and value.
        /// </summary>
        public string KeyValue
        {
            get
            {
                string FResult;
                if (string.IsNullOrEmpty(FValue))
                {
                    FResult = FKey;
                }
                else
                {
                    FResult = string.Format("{0}={1}", FKey, FValue);
                }
                return FResult;
            }
        }

        #region private fields
        /// <summary>
        /// 键
        /// </summary>
        private string FKey = string.Empty;

        /// <summary>
        /// 值
        /// </summary>
        private string FValue = string.Empty;
        #endregion

        /// <summary>
        /// The constructor writes the fields directly but applies the same trim and null-to-"" rule
        /// as the setters.
        /// </summary>
        public TGSPKeyValueItem(string AKey, string AValue)
        {
            FKey = string.IsNullOrEmpty(AKey) ? "" : AKey.Trim();  
            FValue = string.IsNullOrEmpty(AValue) ? "" : AValue.Trim();
        }

    }
    #endregion

    #region BRITETIXKeyValueItems

    /// <summary>
    /// 键值对列表类，可以通过键值对列表字符串构造对象或者通过调用Add方法添加键值对，使用 AsString可以得到键值对列表字符串
    /// </summary>
    public class BRITETIXKeyValueItems
    {

        /// <summary>
        /// Items are joined with the delimiter and a space. For example, with ';' two items give
        /// "A=1; B".
        /// </summary>
        public string AsString
        {
            get
            {
                string FResult;
                int FCount = Count;
                if (FCount == 0)
                {
                    FResult = "";
                }
                else
                {
                    FResult = this[0].KeyValue;
                    for (int i = 1; i < FCount; i++)
                    {
                        FResult = FResult + FDelimiter + " " + this[i].KeyValue;
                    }
                }
                return FResult;
            }
            // The text is split into lines at '\r'. Trimming removes the '\n' left at the start of
            // the next line. Each line is then split at the delimiter and each piece at its first
            // '='. For example, "A=1; B\r\nC=x=y" gives A="1", B="" and C="x=y".
            set
            {
                FList.Clear();
                List<string> FArray = BRITETIXHelper.ExtractDelimitedStrings(value, '\r');
                for (int j = 0; j < FArray.Count; j++)
                {
                    string FStr = (FArray[j]).Trim();

                    int FPos2 = FStr.IndexOf(@"//");
                    if (FPos2 != -1)
                    {
                        FStr = FStr.Substring(0, FPos2).Trim();
                    }
                    if (!string.IsNullOrEmpty(FStr))
                    {

                        List<string> FKVString = BRITETIXHelper.ExtractDelimitedStrings(FStr, FDelimiter);
                        for (int i = 0; i < FKVString.Count; i++)
                        {
                            string AStr = (FKVString[i]).Trim();
                            if (!string.IsNullOrEmpty(AStr))
                            {
                                int FPos = AStr.IndexOf('=');

                                string FKey;
                                string FValue;
                                if (FPos == -1)
                                {
                                    FKey = AStr;
                                    FValue = string.Empty;
                                }
                                else
                                {
                                    FKey = AStr.Substring(0, FPos).Trim();
                                    FValue = AStr.Substring(FPos + 1).Trim();
                                }
                                // Pieces with an empty key, such as "=5", are skipped instead of
                                // being stored.
                                if (!string.IsNullOrEmpty(FKey))
                                {
                                    FList.Add(new TGSPKeyValueItem(FKey, FValue));
                                }
                            }
                        }
                    }
                }
            }
        }

        public int Count
        {
            get
            {
                int FResult = FList.Count;
                return FResult;
            }
        }

        /// <summary>
        /// The List indexer throws ArgumentOutOfRangeException for an index outside 0..Count-1.
        /// </summary>
        public TGSPKeyValueItem this[int AIndex]
        {
            get
            {
                TGSPKeyValueItem FResult = FList[AIndex] as TGSPKeyValueItem;
                return FResult;
            }
        }


        /// <summary>
        /// The delimiter defaults to ';'. Null or empty text gives an empty list, and other text is
        /// parsed through the AsString setter.
        /// </summary>
        public BRITETIXKeyValueItems(string AItems = null, char ADelimiter = ';')
        {
            FList = new List<TGSPKeyValueItem>();
            FDelimiter = ADelimiter;
            if (!string.IsNullOrEmpty(AItems))
            {
                AsString = AItems;
            }
        }

        /// <summary>
        /// No check for repeated keys is made. Find returns the earliest item that matches.
        /// </summary>
        public void Add(string AKey, string AValue)
        {
            FList.Add(new TGSPKeyValueItem(AKey, AValue));
        }

        /// <summary>
        /// New items are created from the source's key and value strings, so later changes to the
        /// source's items do not show up here.
        /// </summary>
        public void AppendFrom(BRITETIXKeyValueItems ASource)
        {
            for (int i = 0; i < ASource.Count; i++)
            {
                Add(ASource[i].Key, ASource[i].Value);
            }
        }

        /// <summary>
        /// Clear runs before copying, so the result holds exactly the source's items in the
        /// source's order.
        /// </summary>
        public void Assign(BRITETIXKeyValueItems ASource)
        {
            Clear();
            AppendFrom(ASource);
        }

        public void Clear()
        {
            FList.Clear();
        }

        public void Delete(int AIndex)
        {
            FList.RemoveAt(AIndex);
        }

        /// <summary>
        /// Keys are compared case-insensitively by lowering both sides with the current culture,
        /// and the first match is returned. AKey must be non-null, because ToLower is called on it.
        /// </summary>
        public TGSPKeyValueItem Find(string AKey)
        {
            TGSPKeyValueItem FResult = null;
            for (int i = 0; i < Count; i++)
            {
                if (AKey.ToLower().Equals(this[i].Key.ToLower()))
                {
                    FResult = this[i];
                    return FResult;
                }
            }
            return FResult;
        }

        /// <summary>
        /// A missing key and a key whose value is empty both return "". Use Find to tell the two
        /// apart.
        /// </summary>
        public string ValueOf(string AKey)
        {
            string FResult;
            TGSPKeyValueItem FItem = Find(AKey);
            if (FItem == null)
            {
                FResult = "";
            }
            else
            {
                FResult = FItem.Value;
            }
            return FResult;
        }

        #region private fields
        /// <summary>
        /// 用于存储项的List
        /// </summary>
        private List<TGSPKeyValueItem> FList;

        /// <summary>
        /// 分割符
        /// </summary>
        private char FDelimiter;

        #endregion
    }

    #endregion

}
