/*
 * Provides one shared engine object that hands out models, XML readers and writers, temp tables,
 * lists and sub-model info. The static constructor creates that instance, then runs the data,
 * function, nested-table, prop-table, field and table registrations in order. Only after those
 * does it create the default GEP engine. Factory methods that take an IGEPEngine fall back to that
 * default engine when given null.
 */
using System;
using Braletor.Common;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class BRITETIXEngine : IGSPEngine
	{
		public const string CClassNameFmt = "com.soltavan.shares.{0}.{1}{2}";
		public const string CShareName = "grandsimpleplatform";

		/// <summary>
		/// 唯一实例
		/// </summary>
		public static IGSPEngine FInstance;
		/// <summary>
		/// Set once by the static constructor. DefaultGEPEngine, CreateSubModelInfo and the
		/// null-engine fallbacks all read this value.
		/// </summary>
		private static IGEPEngine FGEPEngine;

		public static IGSPEngine Instance()
		{
			return BRITETIXEngine.FInstance;
		}

		static BRITETIXEngine()
		{
			FInstance = new BRITETIXEngine();
			try
			{
				new BRITETIXDataInit().Initialization();
				new BRITETIXFuncClasses().Initialization();
				new BRITETIXNestedTableInit().Initialization();
				new BRITETIXPropTableInit().Initialization();
				new BRITETIXDataFieldInit().Initialization();
				new BRITETIXTableInit().Initialization();
				// Made after the registrations, so it has them even if a program made a GEP engine before.
				FGEPEngine = new TGEPEngineSvr();
			}
			catch
			{
				// Because this runs in a static constructor, any exception reaches callers as a
				// TypeInitializationException. After that, the type cannot be used for the rest of
				// the application domain.
				throw;
			}
		}

		/// <summary>
		/// Private, so the only instance is the one the static constructor assigns to FInstance.
		/// </summary>
		private BRITETIXEngine()
		{
		}

		public string Version
		{
			get
			{
				return "2.3.11";
			}
		}

		public IGEPEngine DefaultGEPEngine
        {
        	get { return FGEPEngine; }
        }
        
        /// <summary>
        /// Unlike DefaultGEPEngine, every call builds a new, separate engine.
        /// </summary>
        public IGEPEngine CreateGEPEngine()
        {
        	return new TGEPEngineSvr();
        }
		
		/// <summary>
		/// A null AGEPEngine makes the model use the shared default engine.
		/// </summary>
		public TGSPModel CreateModel(bool ALogCommand, IGEPEngine AGEPEngine)
		{
			if (AGEPEngine == null)
				return new TGSPModel(ALogCommand, DefaultGEPEngine);
			else
				return new TGSPModel(ALogCommand, AGEPEngine);
		}

		public IGSPModelXMLReader CreateModelXMLReader(bool ASimpleDataIntf)
		{
			return new BRITETIXModelXMLReader(ASimpleDataIntf);
		}

		public IGSPModelXMLWriter CreateModelXMLWriter()
		{
			return new BRITETIXModelXMLWriter();
		}

		public IGSPTableXMLReader CreateTableXMLReader()
		{
			// The version string passed here is the same value that Version returns.
			return new BRITETIXTableXMLReader("2.3.11", false);
		}

		public IGSPTableXMLWriter CreateTableXMLWriter()
		{
			return new BRITETIXTableXMLWriter();
		}

		/// <summary>
		/// The engine falls back to the default when null. Model is assigned only for a non-null
		/// AModel. The schema name is always set, even to an empty string.
		/// </summary>
		public IGSPTable CreateTempTable(string ATableName, TGSPModel AModel, IGEPEngine AGEPEngine)
		{
			TGSPTempTable __result;
			if (AGEPEngine == null)
				__result = new TGSPTempTableWrapper(null, DefaultGEPEngine, null);
			else
				__result = new TGSPTempTableWrapper(null, AGEPEngine, null);
			if (AModel != null)
				__result.Model = AModel;
			__result.TableSchema.Name = ATableName;
			return __result;
		}

		#region IGSPEngine 成员

		/// <summary>
		/// Explicit interface member that forwards to the public overload returning the concrete
		/// TGSPModel.
		/// </summary>
		IGSPModel IGSPEngine.CreateModel(bool ALogCommand, IGEPEngine AGEPEngine)
		{
			return CreateModel(ALogCommand, AGEPEngine);
		}

		/// <summary>
		/// A null AModel passes through the cast. Any IGSPModel that is not a TGSPModel throws
		/// InvalidCastException here.
		/// </summary>
		public IGSPTable CreateTempTable(string ATableName = "", IGSPModel AModel = null, IGEPEngine AGEPEngine = null)
		{
			return CreateTempTable(ATableName, (TGSPModel)AModel, AGEPEngine);
		}

		#endregion

		#region IGSPEngine 成员


		public IGSPRecordList CreateRecordList()
		{
			return new TGSPRecordList();
		}

		public IGSPTableSchemaList CreateTableSchemaList()
		{
			return new TGSPTableSchemaList();
		}

		#endregion

		#region IGSPEngine 成员


		public IGSPApplyUpdateCommands CreateApplyUpdateCommands()
		{
			return new BRITETIXApplyUpdateCommands();
		}

		#endregion

		#region IGSPEngine 成员


		public IGSPIntegerList CreateIntegerList()
		{
			return new BRITETIXIntegerList();
		}

		public IGSPStringList CreateStringList()
		{
			return new BRITETIXStringList();
		}

		#endregion

		#region IGSPEngine 成员


		public IGSPSubModelInfo CreateSubModelInfo()
		{
			return new TGSPSubModelInfo(this.DefaultGEPEngine);
		}

		#endregion

		#region IGSPEngine 成员


        /// <summary>
        /// Auto-property that stays null until a caller assigns it.
        /// </summary>
        public IDisposeQueue DisposeQueue
        {
            get;
            set;
        }

		#endregion
	}
}
