/*
 * Gathers the declarations found in a model's GQL scripts into separate collections by kind, for
 * code hints: functions, procedures, views, macros, constants, sub-models and indexes. Every
 * constructor first creates empty collections, then may parse the scripts of a given database or
 * of a model's first database. Each non-blank script is parsed, syntax-checked against this
 * instance and split into statements, which Add routes to the matching collection. Clear empties
 * the collections but keeps the same collection objects.
 */
using System;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.Graph;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Functions;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Procedure;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Table;
using Braletor.BRITETIX.GQL.GQLObject.Statements.View;
using Braletor.BRITETIX.GQL.GQLContainer;
using TGQLDefineConstStatement = Braletor.BRITETIX.GQL.GQLObject.Statements.TGQLDefineConstStatement;
using TGQLDeclareMacroStatement = Braletor.BRITETIX.GQL.GQLObject.Statements.TGQLDeclareMacroStatement;
using TGQLDeclareSubModelStatement = Braletor.BRITETIX.GQL.GQLObject.Statements.TGQLDeclareSubModelStatement;

namespace Braletor.BRITETIX.GQL {
  /// <summary>
  /// 数据库脚本信息类,为了代码提示功能
  /// </summary>
  public class TGQLModelScriptsInfo {
    /// <summary>
    /// These collections are created in Initialize and never reassigned in this class, so the
    /// properties below always hand out the same instances, and later Add or Clear calls show
    /// through them.
    /// </summary>
    private TGQLModelFunctions _funcs;
    private TGQLModelProcedures _procs;
    private TGQLModelViews _views;
    private TGQLModelMacros _macros;
    private TGQLModelConsts _consts;
    private TGQLModelSubModels _subModels;
    private TGQLModelIndexes _indexes;

    /// <summary>
    /// 自定义函数集合
    /// </summary>
    public TGQLModelFunctions Funcs {
      get {
        return _funcs;
      }
    }
    /// <summary>
    /// 存储过程集合
    /// </summary>
    public TGQLModelProcedures Procs {
      get {
        return _procs;
      }
    }
    /// <summary>
    /// 视图集合
    /// </summary>
    public TGQLModelViews Views {
      get {
        return _views;
      }
    }
    /// <summary>
    /// 宏集合
    /// </summary>
    public TGQLModelMacros Macros {
      get {
        return _macros;
      }
    }
    /// <summary>
    /// 常量集合
    /// </summary>
    public TGQLModelConsts Consts {
      get {
        return _consts;
      }
    }

    public TGQLModelIndexes Indexes {
      get {
        return _indexes;
      }
    }

    /// <summary>
    /// 子模型集合
    /// </summary>
    public TGQLModelSubModels SubModels {
      get { return _subModels; }
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public TGQLModelScriptsInfo() {
      Initialize();
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    public TGQLModelScriptsInfo(IGSPDatabase database) {
      Initialize();

      if(database != null) {
        //处理模型中的Script
        DoHandleScripts(database);
      }
    }

    /// <summary>
    /// Routes a statement to the first collection whose statement type matches. The map infos from
    /// the statement's parse go with it. Statements of any other type are dropped silently.
    /// </summary>
    public void Add(GQLObject.Statements.TGQLStatement statement, TGQLMapInfos mapInfos) {
      if(statement is TGQLDeclareFunctionStatement) {
        this._funcs.Add(statement, mapInfos);
      } else if(statement is TGQLDeclareProcedureStatement) {
        this._procs.Add(statement, mapInfos);
      } else if(statement is TGQLCreateViewStatement) {
        this._views.Add(statement, mapInfos);
      } else if(statement is TGQLDeclareMacroStatement) {
        this._macros.Add(statement, mapInfos);
      } else if(statement is TGQLDefineConstStatement) {
        this._consts.Add(statement, mapInfos);
      } else if(statement is TGQLDeclareSubModelStatement) {
        this._subModels.Add(statement, mapInfos);
      } else if (statement is TGQLCreateIndexStatement) {
        this._indexes.Add(statement, mapInfos);
      }
    }
    /// <summary>
    /// Empties each collection in place rather than replacing it, so references obtained earlier
    /// from the properties stay valid.
    /// </summary>
    public void Clear() {
      if(_funcs != null) {
        _funcs.Clear();
      }
      if(_procs != null) {
        _procs.Clear();
      }
      if(_views != null) {
        _views.Clear();
      }
      if(_macros != null) {
        _macros.Clear();
      }
      if(_consts != null) {
        _consts.Clear();
      }
      if(_subModels != null) {
        _subModels.Clear();
      }
      if (_indexes != null) {
        _indexes.Clear();
      }
    }
    /// <summary>
    /// 构造函数
    /// </summary>
    public TGQLModelScriptsInfo(IGSPModel model) {
      // Only the database at index 0 is read. A null model, or one with no databases, leaves all
      // collections empty.
      Initialize();

      if(model != null && model.DatabaseCount > 0) {
        //处理模型中的Script
        DoHandleScripts(model.GetDatabases(0));
      }
    }

    private void DoHandleScripts(IGSPDatabase database) {
      TGQLStatements tgqlStatements;
      // One map-info object is shared by every script and cleared before each parse, so positions
      // from an earlier script do not mix into the next one.
      TGQLMapInfos mapInfos = new TGQLMapInfos();
      for(int iDbScript = 0; iDbScript < database.Scripts.Count; iDbScript++) {
        var gqlScript = database.Scripts[iDbScript].ScriptText;
        // Scripts that are empty or whitespace-only are skipped before they reach the parser.
        if(gqlScript.Trim() == "") {
          continue;
        }

        mapInfos.Clear();
        tgqlStatements = TGQLParser.ParseGQL(gqlScript, mapInfos, 1);
        // This instance is passed to the check. At this point it holds only declarations from
        // earlier scripts, because this script's statements are added in the loop below.
        tgqlStatements.CheckSyntax("", this, mapInfos);

        // Statements are added in parse order, script by script.
        for(int iSt = 0; iSt < tgqlStatements.Count; iSt++) {
          this.Add(tgqlStatements[iSt], mapInfos);
        }
      }

    }

    /// <summary>
    /// Runs first in every constructor, so DoHandleScripts and Add always find non-null
    /// collections.
    /// </summary>
    private void Initialize() {
      _funcs = new TGQLModelFunctions();
      _procs = new TGQLModelProcedures();
      _views = new TGQLModelViews();
      _macros = new TGQLModelMacros();
      _consts = new TGQLModelConsts();
      _subModels = new TGQLModelSubModels();
      _indexes = new TGQLModelIndexes();
    }
  }
}
