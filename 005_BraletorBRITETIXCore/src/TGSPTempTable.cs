/*
 * Builds a standalone table with its own private context model: the constructor creates a
 * TGSPTempModel in design mode with one database holding this table and adopts that model's
 * Context, so providers, parsers and variables live apart from other models. A real model can be
 * attached separately through Model, which keeps that model's TempTables list in step. Dispose
 * detaches the table and empties the private database. Mode changes are copied to the context
 * model. The design, load and runtime transitions build or clear the context's provider center and
 * calc field graph. Name lookups treat an empty database name, and an empty table name, as this
 * table.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGSPTempTable : TGSPTable, IDisposable
	{
		private TGSPModel FModel;
		private TGSPModel FContextModel;

		/// <summary>
		/// GetModel returns the private context model, while GetModelObj and Model return the
		/// attached one, so the two can differ.
		/// </summary>
		public override IGSPModel GetModel()
		{
			return FContextModel;
		}

		public override TGSPModel GetModelObj()
		{
			return FModel;
		}

		public override TGSPModel Model
		{
			get
			{
				return FModel;
			}
			set
			{
				// Leaving the old model's TempTables before joining the new one keeps the table in
				// at most one such list. Setting null detaches it.
				if (FModel != null)
				{
					FModel.TempTables.Remove(this);
				}
				FModel = value;
				if (FModel != null)
				{
					FModel.TempTables.Add(this);
				}
			}
		}

		public override TGSPModel ContextModel
		{
			get
			{
				TGSPModel result = FContextModel;
				return result;
			}
		}

		public override TGSPMode Mode
		{
			get
			{
				return base.Mode;
			}
			set
			{
				FContextModel.Mode = value;
				base.Mode = value;
			}
		}

		public TGSPTempTable(TGSPTables AOwner, IGEPEngine AGEPEngine, object AInfo = null) : base(AOwner, AGEPEngine, AInfo)
		{
			BRITETIXDebug.Assert(AGEPEngine != null, "");
			FContextModel = new TGSPTempModel(false, AGEPEngine);
			FContextModel.Mode = TGSPMode.gmDesign;
			Context = FContextModel.Context;
			// Hooks removal of providers from this private context so that macro providers are
			// unregistered or rechecked through DoRemoveProvider.
			Context.ProviderCenter.OnRemoveProvider = new TGSPRemoveProviderEvent(DoRemoveProvider);
			TGSPDatabase tBRITETIXDatabase = new TGSPDatabase(FContextModel, false);
			((TGSPTempModel)FContextModel).Add(new TGSPDatabase[] { tBRITETIXDatabase });
			tBRITETIXDatabase.Tables.Add(this);
			// Stays false even though the table was just added to the private database's Tables.
			InDatabase = false;
			TableKind = TGSPTableKind.tkTempTable;
		}

		protected TGSPTempTable()
		{
		}

		protected override void CheckParam(TGSPTables AOwner, object AInfo)
		{
			// The assertion expects a null owner for temp tables.
			BRITETIXDebug.Assert(AOwner == null, "");
		}

		protected override TGSPTableSchema CreateTableSchema(object AInfo)
		{
			TGSPTableSchema result = new TGSPTempTableSchema(this);
			return result;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// Lets a wrapper compare equal to the temp table it wraps, by reference. Every other
			// object falls back to base equality.
			if (obj != null && obj.GetType() == typeof(TGSPTempTableWrapper))
			{
				return object.ReferenceEquals(this, ((TGSPTempTableWrapper)obj).WrappedObj);
			}
			return base.Equals(obj);
		}

		public override void DoDesignToLoad(TGSPTable oOriginTable = null)
		{
			// The base receives a fresh wrapper instead of an original table. Then the calc field
			// graph is built and the custom macro definitions are compiled for this table alone.
			base.DoDesignToLoad(new TGSPTempTableWrapper(base.Tables, GEPEngine, null));
			TableSchema.BuildCalcFieldSchemaGraph(Context.ProviderCenter.CalcFieldSchemaGraph);
			BRITETIXModelUtils.DoCompileCustomMacroDefs(new TGSPTempTable[]
			{
				this
			});
		}

		public override void DoLoadToDesign()
		{
			base.DoLoadToDesign();
			// Clears the calc field graph built in DoDesignToLoad.
			Context.ProviderCenter.CalcFieldSchemaGraph.Clear();
		}

		public override void DoLoadToRuntime()
		{
			base.DoLoadToRuntime();
			CheckValidaty();
			SetMasterRecord();
			// The flag and the observer lock cover the whole parser build and are always released
			// in finally. A failed build cancels the update and rethrows. Field relations are
			// cleared only when refreshing calc fields is not ignored.
			Context.InLoadToRuntime = true;
			Context.BeginLockObservers();
			try
			{
				Context.BeginUpdate();
				try
				{
					BuildParsers();
					Context.EndUpdate();
					if (!Context.IgnoreRefreshCalcField)
					{
						Context.ProviderCenter.ClearFieldRelations();
					}
				}
				catch
				{
					Context.CancelUpdate();
					throw;
				}
				BuildDynamicViewFilterTriggers();
				NotifyObserversRebuild();
			}
			finally
			{
				Context.InLoadToRuntime = false;
				Context.EndLockObservers();
			}
		}

		private void DoRemoveProvider(IGSPProvider AProvider)
		{
			TGSPCustomProvider tBRITETIXCustomProvider = (TGSPCustomProvider)AProvider;
			// Only the four macro provider types are handled, and the cast assumes a
			// TGSPCustomProvider. Macros of another table are rechecked through the attached
			// Model's provider center, which must exist.
			if (tBRITETIXCustomProvider.ProviderType == TGSPProviderType.ptConditionMacro || tBRITETIXCustomProvider.ProviderType == TGSPProviderType.ptCustomMacro || tBRITETIXCustomProvider.ProviderType == TGSPProviderType.ptRowRefMacro || tBRITETIXCustomProvider.ProviderType == TGSPProviderType.ptKeyValueMacro)
			{
				TGSPTable table = tBRITETIXCustomProvider.Table;
				if (table == null)
					return;
				if (table == this)
				{
					UnRegisterMacro(tBRITETIXCustomProvider);
				}
				else
				{
					BRITETIXDebug.Assert(Model != null, "");
					TGSPProviderVertice tBRITETIXProviderVertice = Model.ProviderCenter.FindVertice(tBRITETIXCustomProvider);
					if (tBRITETIXProviderVertice != null)
					{
						Model.ProviderCenter.CheckVertice(tBRITETIXProviderVertice);
					}
				}
			}
		}

		public override void DoRuntimeToLoad()
		{
			base.DoRuntimeToLoad();
			TGSPProviderCenter providerCenter = Context.ProviderCenter;
			// Clear runs between BeginLockOnRemoveProvider and EndLockOnRemoveProvider, and End
			// sits in finally so the lock is released even if Clear fails.
			providerCenter.BeginLockOnRemoveProvider();
			try
			{
				providerCenter.Clear();
			}
			finally
			{
				providerCenter.EndLockOnRemoveProvider();
			}
		}

		public override bool IsSelfDatabase(string ADatabaseName)
		{
			// Any non-empty database name counts as a different database.
			bool result = string.IsNullOrEmpty(ADatabaseName);
			return result;
		}

		public override bool IsSelfName(string AName)
		{
			bool result;
			if (string.IsNullOrEmpty(AName))
			{
				result = true;
			}
			else
			{
				// Compares case-insensitively through ToLower against Name, against AliasName if
				// set, against FullName if NameSpace is set, and against FullAliasName if both are
				// set. For example, "ORDERS" matches a Name of "Orders".
				result = (AName.ToLower().Equals(Name.ToLower()) || (!string.IsNullOrEmpty(AliasName) && AName.ToLower().Equals(AliasName.ToLower())) || (!string.IsNullOrEmpty(NameSpace) && AName.ToLower().Equals(FullName.ToLower())) || (!string.IsNullOrEmpty(NameSpace) && !string.IsNullOrEmpty(AliasName) && AName.ToLower().Equals(FullAliasName.ToLower())));
			}
			return result;
		}

		public override void PreCompile()
		{
		}

		public override TGSPTable QueryTable(string ADatabaseName, string ATableName)
		{
			TGSPTable result;
			if (string.IsNullOrEmpty(ADatabaseName))
			{
				if (IsSelfName(ATableName))
				{
					result = this;
				}
				else
				{
					result = null;
				}
			}
			else
			{
				// A named database is looked up in the attached Model, not in the private context
				// model.
				TGSPDatabase tBRITETIXDatabase = Model.FindDatabase(ADatabaseName);
				if (tBRITETIXDatabase == null)
				{
					result = null;
				}
				else
				{
					result = tBRITETIXDatabase.FTables.FindTable(ATableName);
				}
			}
			return result;
		}

		public override TGSPVariableRegister VariableRegister()
		{
			TGSPVariableRegister result;
			if (Context == null)
            {
                result = null;
            }
			else
			{
				// Uses the attached model's variables when one is attached, and this table's own
				// context otherwise.
				result = (FModel == null ? Context : FModel.Context).VariableRegister;
			}
			return result;
		}

		public virtual void Dispose()
		{
			if (FModel != null)
			{
				FModel.TempTables.Remove(this);
			}
			if (FContextModel != null)
			{
				// Index 0 is the single database the constructor added to the context model.
				FContextModel[0].Tables.Clear();
			}
		}
	}
}
