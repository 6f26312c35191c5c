/*
 * Wraps a data model and forwards table lookups, SQL, pending-command, transaction, update and
 * observer-lock calls to it. The model comes from the overridable OnLoadModel each time the
 * component activates or rebuilds, and the base version returns null. When the model is swapped
 * out or the component is disposed, and this provider owns the model, every handler attached to
 * the event containers of the model, its databases, their tables and the tables' field schemas is
 * detached. A command-log component is bound to this provider in both directions through
 * CommandLog. LogCommand raises OnLogCommand only while AllowLogCommand is true.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using Braletor.BRITETIX.Core;
using System.Windows.Forms;


namespace Braletor.BRITETIX.WinForm
{
	[DesignTimeVisible(false)]
	public partial class BRITETIXModelProvider : BRITETIXComponent, IPersistentable
	{
		/// <summary>
		/// Key object under which OnLogCommand handlers are stored and raised through the base
		/// class's AddEventHandler, RemoveEventHandler and FireEvent. The parameterless constructor
		/// assigns it a fresh object so that the key is unique to this instance.
		/// </summary>
		private object EventOnLogCommand;

		/// <summary>
		/// When true, OnActive and OnDispose strip every event handler from the outgoing model
		/// before dropping it. When false, the outgoing model is left untouched and is only
		/// unreferenced.
		/// </summary>
		private bool _isModelOwner = true;

		/// <summary>
		/// Readonly stores its value here, so the setting is kept even while no model is loaded.
		/// </summary>
		private bool _readonly;

		/// <summary>
		/// Backing field for CommandLog. When it is non-null, that log's TargetModel is this
		/// provider.
		/// </summary>
		private GSPDBCommandLog _commandLog;

		public BRITETIXModelProvider()
		{
			this.InitializeComponent();

			this.EventOnLogCommand = new Object();
		}



		/// <summary>
		/// Handlers are not kept in a delegate field; they go into the base class's handler store
		/// under the EventOnLogCommand key.
		/// </summary>
		[Browsable(true)]
		[Category("BRITETIX")]
		[Description("记录命令日志时发生")]
		public event EventHandler OnLogCommand
		{
			add { this.AddEventHandler(this.EventOnLogCommand, value); }
			remove { this.RemoveEventHandler(this.EventOnLogCommand, value); }
		}

		/// <summary>
		/// Null until OnActive loads a model, and set back to null in OnDispose. Only this class
		/// and its subclasses can assign it.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IGSPModel ModelIntf
		{
			get;
			protected set;
		}

		/// <summary>
		/// 获取或设置要使用的命令日志组件
		/// </summary>
		[Browsable(true)]
		[Category("BRITETIX")]
		[Description("获取或设置要使用的命令日志组件")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GSPDBCommandLog CommandLog
		{
			get { return this._commandLog; }
			// Returns early when the value is unchanged, which also ends the round trip when the
			// log's TargetModel setter calls back into this setter.
			set
			{
				if (value == this._commandLog) return;

				// The incoming log is first detached from whatever provider it was bound to, so
				// that it ends up bound only to this one.
				if (value != null) value.TargetModel = null;

				// Unbinds the log being replaced, so it no longer points at this provider. The field
				// is cleared first, so the log's call back to this setter returns at once.
				GSPDBCommandLog oldLog = this._commandLog;
				this._commandLog = null;
				if (oldLog != null) oldLog.TargetModel = null;

				this._commandLog = value;

				// Binding happens last, after the old log is unbound and the field holds the new
				// value.
				if (this._commandLog != null) this._commandLog.TargetModel = this;
			}
		}


		/// <summary>
		/// Gates LogCommand. The two-argument constructor, which the bool constructor also reaches,
		/// sets it to true; the parameterless constructor leaves it at the auto-property default of
		/// false.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool AllowLogCommand
		{
			get;
			set;
		}

		/// <summary>
		/// Set to psFromFile by the two-argument constructor; the parameterless constructor leaves
		/// the enum default.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual PersistentStyle PersistentStyle
		{
			get;
			set;
		}

		/// <summary>
		/// Edited at design time by an editor type that is named only by string. FileName returns
		/// this value unchanged.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Editor("Braletor.BRITETIX.Design.BRITETIXPersistentValueEditor,Braletor.BRITETIX.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public virtual string PersistentValue
		{
			get;
			set;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Readonly
		{
			get { return this._readonly; }
			// Pushed to the model loaded at the time of the call, if any, and always stored
			// locally.
			set
			{
				if (ModelIntf != null) ModelIntf.Readonly = value;
				this._readonly = value;
			}
		}
        

		/// <summary>
		/// Read-only alias for PersistentValue.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string FileName
		{
			get
			{
				return PersistentValue;
			}
		}

		public BRITETIXModelProvider(bool isModelOwner)
			: this(null, isModelOwner)
		{
		}

		/// <summary>
		/// The defaults are applied after base(owner) runs. Readonly = false goes through the
		/// setter, but ModelIntf is still null at that point, so only the field is set.
		/// </summary>
		public BRITETIXModelProvider(IGSPComponent owner, bool isModelOwner)
			: base(owner)
		{
			this._isModelOwner = isModelOwner;
			this.AllowLogCommand = true;
			this.Readonly = false;
			this.PersistentStyle = PersistentStyle.psFromFile;
		}

		/// <summary>
		/// Fires with EventArgs.Empty. While AllowLogCommand is false the call does nothing.
		/// </summary>
		public void LogCommand()
		{
			if (this.AllowLogCommand) this.FireEvent(this.EventOnLogCommand, EventArgs.Empty);
		}

		/// <summary>
		/// 在数据模型中查找指定的表
		/// </summary>
		public IGSPTable FindTable(String databaseName, String tableName)
		{
			// Returns null instead of throwing when no model is loaded.
			if (ModelIntf == null) return null;
			return ModelIntf.FindTable(databaseName, tableName);
		}


		/// <summary>
		/// The table name comes before the database name here, the reverse of FindTable. The
		/// optional database name defaults to an empty string and is passed through unchanged.
		/// </summary>
		public IGSPTable TableByName(string tableName, string databaseName = "")
		{
			if (ModelIntf == null)
				return null;
			return ModelIntf.TableByName(tableName, databaseName);
		}
		/// <summary>
		/// 检查数据模型中是否存在未执行的命令
		/// </summary>
		/// <returns>如果存在返回True，否则返回False</returns>
		public bool HasCommand()
		{
			// Reports false when no model is loaded.
			if (ModelIntf == null) return false;
			return ModelIntf.HasCommand();
		}

		/// <summary>
		/// 返回数据模型中未执行的命令，调用该方法后，命令链表中的命令将被删除
		/// </summary>
		public IGSPCommand FetchCommand()
		{
			// Returns null when no model is loaded.
			if (ModelIntf == null) return null;
			return ModelIntf.FetchCommand();
		}

		public IGSPTable ExecuteSQL(string sqlText)
		{
			// Returns null when no model is loaded. Otherwise the model's result for the SQL text
			// is returned, with false as the second argument.
			if (ModelIntf == null) return null;
			return ModelIntf.ExecuteSQL(sqlText, false);
		}

		/// <summary>
		/// 锁定数据模型的事件调用接口
		/// </summary>
		public void BeginLockObservers()
		{
			ModelIntf.BeginLockObservers();
		}

		/// <summary>
		/// 解锁数据模型时间调用接口
		/// </summary>
		public void EndLockObservers()
		{
			ModelIntf.EndLockObservers();
		}

		/// <summary>
		/// Null-guarded, unlike the lock calls themselves: it reports false when no model is
		/// loaded.
		/// </summary>
		public bool InLockObserversState()
		{
			if (ModelIntf == null) return false;
			return ModelIntf.InLockObserversState();
		}

		/// <summary>
		/// 启动数据模型事务
		/// </summary>
		public void BeginTransaction()
		{
			ModelIntf.BeginTransaction();
		}

		/// <summary>
		/// 提交数据模型事务
		/// </summary>
		public void EndTransaction()
		{
			ModelIntf.EndTransaction();
		}

		/// <summary>
		/// 回滚数据模型事务
		/// </summary>
		public void Rollback()
		{
			ModelIntf.Rollback();
		}

		/// <summary>
		/// 检查数据模型是否处于事务状态中
		/// </summary>
		public bool InTransaction()
		{
			return ModelIntf.InTransaction();
		}

		/// <summary>
		/// BeginUpdate, EndUpdate, CancelUpdate and InUpdate forward to the model without a null
		/// check, so a model must be loaded before any of them is called.
		/// </summary>
		public void BeginUpdate()
		{
			ModelIntf.BeginUpdate();
		}

		public void EndUpdate()
		{
			ModelIntf.EndUpdate();
		}

		public void CancelUpdate()
		{
			ModelIntf.CancelUpdate();
		}

		public bool InUpdate()
		{
			return ModelIntf.InUpdate();
		}

		/// <summary>
		/// 清除缓存的数据和命令
		/// </summary>
		public void DiscardCommand()
		{
			// Fetches from the model's pending commands and drops the returned command instead of
			// handing it to the caller.
			ModelIntf.FetchCommand();
		}

		public void SaveToFile(String fileName)
		{
			// Passes the current model to the helper as is, even when it is null.
			BRITETIXModelHelper.SaveModelToFile(this.ModelIntf, fileName);
		}


		protected override void OnActive()
		{
			base.OnActive();

			// OnLoadModel supplies the model each time this runs, and that includes every call
			// made by OnRebuild.
			IGSPModel newModel = this.OnLoadModel();
			// When the same instance comes back, nothing changes and its handlers are kept.
			// Example: holding model A as owner, a load that returns B detaches A's handlers and
			// then sets ModelIntf to B; a load that returns null strips A and leaves ModelIntf
			// null.
			if (this.ModelIntf != newModel)
			{
				// Handlers are stripped only when a previous model exists and this provider owns
				// it.
				if ((this.ModelIntf != null) && this._isModelOwner)
				{
					this.DetectTriggerLeaks(this.ModelIntf);
					this.ModelIntf = null;
				}
				this.ModelIntf = newModel;
			}
		}

		#region 

		/// <summary>
		/// Empties every model-level event list, then walks each database. Each loop counts down
		/// from Count - 1 to 0, so detaching entry i never shifts an entry that has not been
		/// visited yet. With three handlers it detaches indices 2, 1 and 0; a forward loop would
		/// skip entries as the list shrinks.
		/// </summary>
		protected void DetectTriggerLeaks(IGSPModel model)
		{
			for (int i = model.ModelEventContainer.AfterApplyUpdateEventList.Count - 1; i >= 0; i--)
			{
				model.ModelEventContainer.AfterApplyUpdateEventList.Detach(model.ModelEventContainer.AfterApplyUpdateEventList[i]);
			}
			for (int i = model.ModelEventContainer.AfterGetSubModelEventList.Count - 1; i >= 0; i--)
			{
				model.ModelEventContainer.AfterGetSubModelEventList.Detach(model.ModelEventContainer.AfterGetSubModelEventList[i]);
			}
			for (int i = model.ModelEventContainer.AfterModeChangeEventList.Count - 1; i >= 0; i--)
			{
				model.ModelEventContainer.AfterModeChangeEventList.Detach(model.ModelEventContainer.AfterModeChangeEventList[i]);
			}
			for (int i = model.ModelEventContainer.BeforeApplyUpdateEventList.Count - 1; i >= 0; i--)
			{
				model.ModelEventContainer.BeforeApplyUpdateEventList.Detach(model.ModelEventContainer.BeforeApplyUpdateEventList[i]);
			}
			for (int i = model.ModelEventContainer.BeforeGetSubModelEventList.Count - 1; i >= 0; i--)
			{
				model.ModelEventContainer.BeforeGetSubModelEventList.Detach(model.ModelEventContainer.BeforeGetSubModelEventList[i]);
			}
			for (int i = model.ModelEventContainer.BeforeModeChangeEventList.Count - 1; i >= 0; i--)
			{
				model.ModelEventContainer.BeforeModeChangeEventList.Detach(model.ModelEventContainer.BeforeModeChangeEventList[i]);
			}
			for (int i = model.DatabaseEventContainer.AfterDeleteEventList.Count - 1; i >= 0; i--)
			{
				model.DatabaseEventContainer.AfterDeleteEventList.Detach(model.DatabaseEventContainer.AfterDeleteEventList[i]);
			}
			for (int i = model.DatabaseEventContainer.AfterInsertEventList.Count - 1; i >= 0; i--)
			{
				model.DatabaseEventContainer.AfterInsertEventList.Detach(model.DatabaseEventContainer.AfterInsertEventList[i]);
			}
			for (int i = model.DatabaseEventContainer.AfterMoveEventList.Count - 1; i >= 0; i--)
			{
				model.DatabaseEventContainer.AfterMoveEventList.Detach(model.DatabaseEventContainer.AfterMoveEventList[i]);
			}
			for (int i = model.DatabaseEventContainer.BeforeDeleteEventList.Count - 1; i >= 0; i--)
			{
				model.DatabaseEventContainer.BeforeDeleteEventList.Detach(model.DatabaseEventContainer.BeforeDeleteEventList[i]);
			}
			for (int i = model.DatabaseEventContainer.BeforeInsertEventList.Count - 1; i >= 0; i--)
			{
				model.DatabaseEventContainer.BeforeInsertEventList.Detach(model.DatabaseEventContainer.BeforeInsertEventList[i]);
			}
			for (int i = model.DatabaseEventContainer.BeforeMoveEventList.Count - 1; i >= 0; i--)
			{
				model.DatabaseEventContainer.BeforeMoveEventList.Detach(model.DatabaseEventContainer.BeforeMoveEventList[i]);
			}
			for (int i = model.TableEventContainer.AfterDeleteEventList.Count - 1; i >= 0; i--)
			{
				model.TableEventContainer.AfterDeleteEventList.Detach(model.TableEventContainer.AfterDeleteEventList[i]);
			}
			for (int i = model.TableEventContainer.AfterInsertEventList.Count - 1; i >= 0; i--)
			{
				model.TableEventContainer.AfterInsertEventList.Detach(model.TableEventContainer.AfterInsertEventList[i]);
			}
			for (int i = model.TableEventContainer.AfterMoveEventList.Count - 1; i >= 0; i--)
			{
				model.TableEventContainer.AfterMoveEventList.Detach(model.TableEventContainer.AfterMoveEventList[i]);
			}
			for (int i = model.TableEventContainer.BeforeDeleteEventList.Count - 1; i >= 0; i--)
			{
				model.TableEventContainer.BeforeDeleteEventList.Detach(model.TableEventContainer.BeforeDeleteEventList[i]);
			}
			for (int i = model.TableEventContainer.BeforeInsertEventList.Count - 1; i >= 0; i--)
			{
				model.TableEventContainer.BeforeInsertEventList.Detach(model.TableEventContainer.BeforeInsertEventList[i]);
			}
			for (int i = model.TableEventContainer.BeforeMoveEventList.Count - 1; i >= 0; i--)
			{
				model.TableEventContainer.BeforeMoveEventList.Detach(model.TableEventContainer.BeforeMoveEventList[i]);
			}
			for (int i = model.RecordEventContainer.AfterDeleteEventList.Count - 1; i >= 0; i--)
			{
				model.RecordEventContainer.AfterDeleteEventList.Detach(model.RecordEventContainer.AfterDeleteEventList[i]);
			}
			for (int i = model.RecordEventContainer.AfterInsertEventList.Count - 1; i >= 0; i--)
			{
				model.RecordEventContainer.AfterInsertEventList.Detach(model.RecordEventContainer.AfterInsertEventList[i]);
			}
			for (int i = model.RecordEventContainer.AfterMoveEventList.Count - 1; i >= 0; i--)
			{
				model.RecordEventContainer.AfterMoveEventList.Detach(model.RecordEventContainer.AfterMoveEventList[i]);
			}
			for (int i = model.RecordEventContainer.BeforeDeleteEventList.Count - 1; i >= 0; i--)
			{
				model.RecordEventContainer.BeforeDeleteEventList.Detach(model.RecordEventContainer.BeforeDeleteEventList[i]);
			}
			for (int i = model.RecordEventContainer.BeforeInsertEventList.Count - 1; i >= 0; i--)
			{
				model.RecordEventContainer.BeforeInsertEventList.Detach(model.RecordEventContainer.BeforeInsertEventList[i]);
			}
			for (int i = model.RecordEventContainer.BeforeMoveEventList.Count - 1; i >= 0; i--)
			{
				model.RecordEventContainer.BeforeMoveEventList.Detach(model.RecordEventContainer.BeforeMoveEventList[i]);
			}
			for (int i = model.FieldEventContainer.AfterUpdateEventList.Count - 1; i >= 0; i--)
			{
				model.FieldEventContainer.AfterUpdateEventList.Detach(model.FieldEventContainer.AfterUpdateEventList[i]);
			}
			for (int i = model.FieldEventContainer.BeforeUpdateEventList.Count - 1; i >= 0; i--)
			{
				model.FieldEventContainer.BeforeUpdateEventList.Detach(model.FieldEventContainer.BeforeUpdateEventList[i]);
			}

			// Database-level containers are separate from the model's, so each database is cleared
			// in turn.
			for (int i = 0; i < model.DatabaseCount; i++)
			{
				IGSPDatabase db = model.GetDatabases(i);
				DetectDatabaseTriggerLeaks(db);
			}

		}

		/// <summary>
		/// Clears one database's table, record and field event lists, then descends into the schema
		/// of every table in the database.
		/// </summary>
		protected void DetectDatabaseTriggerLeaks(IGSPDatabase db)
		{
			for (int i = db.TableEventContainer.AfterDeleteEventList.Count - 1; i >= 0; i--)
			{
				db.TableEventContainer.AfterDeleteEventList.Detach(db.TableEventContainer.AfterDeleteEventList[i]);
			}
			for (int i = db.TableEventContainer.AfterInsertEventList.Count - 1; i >= 0; i--)
			{
				db.TableEventContainer.AfterInsertEventList.Detach(db.TableEventContainer.AfterInsertEventList[i]);
			}
			for (int i = db.TableEventContainer.AfterMoveEventList.Count - 1; i >= 0; i--)
			{
				db.TableEventContainer.AfterMoveEventList.Detach(db.TableEventContainer.AfterMoveEventList[i]);
			}
			for (int i = db.TableEventContainer.BeforeDeleteEventList.Count - 1; i >= 0; i--)
			{
				db.TableEventContainer.BeforeDeleteEventList.Detach(db.TableEventContainer.BeforeDeleteEventList[i]);
			}
			for (int i = db.TableEventContainer.BeforeInsertEventList.Count - 1; i >= 0; i--)
			{
				db.TableEventContainer.BeforeInsertEventList.Detach(db.TableEventContainer.BeforeInsertEventList[i]);
			}
			for (int i = db.TableEventContainer.BeforeMoveEventList.Count - 1; i >= 0; i--)
			{
				db.TableEventContainer.BeforeMoveEventList.Detach(db.TableEventContainer.BeforeMoveEventList[i]);
			}
			for (int i = db.RecordEventContainer.AfterDeleteEventList.Count - 1; i >= 0; i--)
			{
				db.RecordEventContainer.AfterDeleteEventList.Detach(db.RecordEventContainer.AfterDeleteEventList[i]);
			}
			for (int i = db.RecordEventContainer.AfterInsertEventList.Count - 1; i >= 0; i--)
			{
				db.RecordEventContainer.AfterInsertEventList.Detach(db.RecordEventContainer.AfterInsertEventList[i]);
			}
			for (int i = db.RecordEventContainer.AfterMoveEventList.Count - 1; i >= 0; i--)
			{
				db.RecordEventContainer.AfterMoveEventList.Detach(db.RecordEventContainer.AfterMoveEventList[i]);
			}
			for (int i = db.RecordEventContainer.BeforeDeleteEventList.Count - 1; i >= 0; i--)
			{
				db.RecordEventContainer.BeforeDeleteEventList.Detach(db.RecordEventContainer.BeforeDeleteEventList[i]);
			}
			for (int i = db.RecordEventContainer.BeforeInsertEventList.Count - 1; i >= 0; i--)
			{
				db.RecordEventContainer.BeforeInsertEventList.Detach(db.RecordEventContainer.BeforeInsertEventList[i]);
			}
			for (int i = db.RecordEventContainer.BeforeMoveEventList.Count - 1; i >= 0; i--)
			{
				db.RecordEventContainer.BeforeMoveEventList.Detach(db.RecordEventContainer.BeforeMoveEventList[i]);
			}
			for (int i = db.FieldEventContainer.AfterUpdateEventList.Count - 1; i >= 0; i--)
			{
				db.FieldEventContainer.AfterUpdateEventList.Detach(db.FieldEventContainer.AfterUpdateEventList[i]);
			}
			for (int i = db.FieldEventContainer.BeforeUpdateEventList.Count - 1; i >= 0; i--)
			{
				db.FieldEventContainer.BeforeUpdateEventList.Detach(db.FieldEventContainer.BeforeUpdateEventList[i]);
			}
			for (int i = 0; i < db.Tables.Count; i++)
			{
				IGSPTableSchema tbSchema = db.Tables[i].TableSchema;
				DetectTableTriggerLeaks(tbSchema);
			}
		}

		/// <summary>
		/// Clears one table schema's record and field event lists, then clears each of its field
		/// schemas.
		/// </summary>
		protected void DetectTableTriggerLeaks(IGSPTableSchema tbSchema)
		{
			for (int i = tbSchema.RecordEventContainer.AfterDeleteEventList.Count - 1; i >= 0; i--)
			{
				tbSchema.RecordEventContainer.AfterDeleteEventList.Detach(tbSchema.RecordEventContainer.AfterDeleteEventList[i]);
			}
			for (int i = tbSchema.RecordEventContainer.AfterInsertEventList.Count - 1; i >= 0; i--)
			{
				tbSchema.RecordEventContainer.AfterInsertEventList.Detach(tbSchema.RecordEventContainer.AfterInsertEventList[i]);
			}
			for (int i = tbSchema.RecordEventContainer.AfterMoveEventList.Count - 1; i >= 0; i--)
			{
				tbSchema.RecordEventContainer.AfterMoveEventList.Detach(tbSchema.RecordEventContainer.AfterMoveEventList[i]);
			}
			for (int i = tbSchema.RecordEventContainer.BeforeDeleteEventList.Count - 1; i >= 0; i--)
			{
				tbSchema.RecordEventContainer.BeforeDeleteEventList.Detach(tbSchema.RecordEventContainer.BeforeDeleteEventList[i]);
			}
			for (int i = tbSchema.RecordEventContainer.BeforeInsertEventList.Count - 1; i >= 0; i--)
			{
				tbSchema.RecordEventContainer.BeforeInsertEventList.Detach(tbSchema.RecordEventContainer.BeforeInsertEventList[i]);
			}
			for (int i = tbSchema.RecordEventContainer.BeforeMoveEventList.Count - 1; i >= 0; i--)
			{
				tbSchema.RecordEventContainer.BeforeMoveEventList.Detach(tbSchema.RecordEventContainer.BeforeMoveEventList[i]);
			}
			for (int i = tbSchema.FieldEventContainer.AfterUpdateEventList.Count - 1; i >= 0; i--)
			{
				tbSchema.FieldEventContainer.AfterUpdateEventList.Detach(tbSchema.FieldEventContainer.AfterUpdateEventList[i]);
			}
			for (int i = tbSchema.FieldEventContainer.BeforeUpdateEventList.Count - 1; i >= 0; i--)
			{
				tbSchema.FieldEventContainer.BeforeUpdateEventList.Detach(tbSchema.FieldEventContainer.BeforeUpdateEventList[i]);
			}
			for (int i = 0; i < tbSchema.FieldSchemas.Count; i++)
			{
				IGSPFieldSchema fieldSchema = tbSchema.FieldSchemas[i];
				DetechFieldTriggerLeaks(fieldSchema);
			}
		}

		/// <summary>
		/// Resets the OnQueryDecimal callback to null and empties both field-update event lists of
		/// one field schema.
		/// </summary>
		protected void DetechFieldTriggerLeaks(IGSPFieldSchema fieldSchema)
		{
			fieldSchema.OnQueryDecimal = null;
			for (int i = fieldSchema.FieldEventContainer.AfterUpdateEventList.Count - 1; i >= 0; i--)
			{
				fieldSchema.FieldEventContainer.AfterUpdateEventList.Detach(fieldSchema.FieldEventContainer.AfterUpdateEventList[i]);
			}
			for (int i = fieldSchema.FieldEventContainer.BeforeUpdateEventList.Count - 1; i >= 0; i--)
			{
				fieldSchema.FieldEventContainer.BeforeUpdateEventList.Detach(fieldSchema.FieldEventContainer.BeforeUpdateEventList[i]);
			}
		}
		#endregion

		/// <summary>
		/// A rebuild reruns activation, so the model is reloaded and a replaced model is stripped
		/// under the same ownership rule.
		/// </summary>
		protected override void OnRebuild()
		{
			this.OnActive();
		}

		/// <summary>
		/// Deactivates first, then strips the model's handlers if this provider owns it. ModelIntf
		/// is cleared whether or not the model is owned, and the base dispose runs last.
		/// </summary>
		protected override void OnDispose()
		{
			this.Deactive();

			if ((this.ModelIntf != null) && this._isModelOwner)
			{
				this.DetectTriggerLeaks(this.ModelIntf);
			}
			this.ModelIntf = null;

			base.OnDispose();
		}

		/// <summary>
		/// Subclasses override this to supply the model. Returning the instance already held keeps
		/// it and its handlers, and returning null leaves the provider without a model.
		/// </summary>
		protected virtual IGSPModel OnLoadModel()
		{
			return null;
		}

	}
}
