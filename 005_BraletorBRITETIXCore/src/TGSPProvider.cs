/*
 * Provider with a parser lifecycle built on hooks that subclasses fill in. BuildParser creates the
 * parser and evaluates it at once if it has no variables. Otherwise it tries to bind the variables
 * through RefVar and evaluates only when none were bound. ClearParser unbinds before freeing, and
 * UnRefVar drops the associations and any graph vertices held for this provider in
 * Context.ProviderCenter.
 */
namespace Braletor.BRITETIX.Core {
    
    using Braletor.GEP.Core;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// 用于实现绑定的类，<see cref="TGSPProvider" /> is the TGSPProvider.<br/>
    ///</summary>
    public abstract class TGSPProvider : TGSPCustomProvider {
        
        /// <summary>
        /// Null by default. BuildParser and RefVar use Context.ProviderCenter without checking it,
        /// so a provider whose parser has variables needs a non-null Context on those paths.
        /// </summary>
        public virtual TGSPContext Context {
            get {
                return null;
            }
        }
        
        /// <summary>
        /// BuildParse是创建对象
        ///</summary>
        /// <returns>
        ///</returns>
        public override void BuildParser() {
            base.BuildParser();
            this.DoCreateParser();
            // Without a parser, the result data is reset to null and nothing is bound.
            if ((this.Parser == null)) {
                this.DoSetParserResultData(null);
                return;
            }
            // A parser with no variables is constant, so it is evaluated with null and its result
            // is stored.
            if ((this.Parser.VarCount == 0)) {
                this.Parser.Evaluate(null);
                this.DoSetParserResultData(this.Parser.ResultData);
                return;
            }
            // RefVar runs here for its side effects as well, including DoSetAssocInfos. Only when
            // it binds nothing is the parser evaluated here, against the vertex list
            // ProviderCenter gives for this provider.
            if ((!(this.RefVar()))) {
                this.Parser.Evaluate(Context.ProviderCenter.GetRefVerticeList(this));
                this.DoSetParserResultData(this.Parser.ResultData);
            }
        }
        
        public override void ClearParser() {
            base.ClearParser();
            if ((this.Parser == null)) {
                return;
            }
            // Unbinding must come before DoFreeParser because UnRefVar returns early once Parser
            // is null.
            this.UnRefVar();
            this.DoFreeParser();
        }
        
        /// <summary>
        /// 增加
        ///</summary>
        /// <returns>
        ///</returns>
        protected virtual void DoCreateParser() {
        }
        
        /// <summary>
        /// 释放
        ///</summary>
        /// <returns>
        ///</returns>
        protected virtual void DoFreeParser() {
        }
        
        protected virtual TGSPProvider DoRefVarByVarInfo(TGSPRefVarInfo AVarInfo) {
            return null;
        }
        
        /// <summary>
        /// 获取
        ///</summary>
        /// <returns>
        /// <see cref="TGSPParser" />
        ///</returns>
        public virtual TGSPParser Parser {
            get {
                return null;
            }
        }
        
        /// <summary>
        /// An empty or null list means every variable is resolved. Otherwise each variable index
        /// reads its own entry, so the list needs at least VarCount entries or indexing throws.
        /// </summary>
        protected virtual List<bool> GetRegVarOptimalInfos() {
            return new List<bool>();
        }
        
        public override bool RefVar() {
            bool result = false;
            if ((this.Parser == null)) {
                return false;
            }
            TGSPParser lvParser = this.Parser;
            if ((lvParser.VarCount == 0)) {
                return false;
            }
            TGSPProvider lvRefProvider;
            List<bool> lvRegVarOptimalInfos = this.GetRegVarOptimalInfos();
            for (int lvIndex = 0; (lvIndex < lvParser.VarCount); lvIndex++) {
                TGSPRefVarInfo lvVarInfo = lvParser.VarInfos[lvIndex];
                if (((lvRegVarOptimalInfos == null) 
                            || (lvRegVarOptimalInfos.Count == 0))) {
                    lvRefProvider = this.DoRefVarByVarInfo(lvVarInfo);
                }
                else {
                    // A false entry skips resolving that variable and instead records a relation
                    // with a null first argument for this provider in ProviderCenter.
                    if (lvRegVarOptimalInfos[lvIndex]) {
                        lvRefProvider = this.DoRefVarByVarInfo(lvVarInfo);
                    }
                    else {
                        lvRefProvider = null;
                        this.Context.ProviderCenter.AddRelation(null, this);
                    }
                }
                if ((lvRefProvider == null)) {
                    continue;
                }
                try {
                    // Result becomes true as soon as any variable resolves to a provider,
                    // including a field provider. Exceptions here are rethrown unchanged.
                    result = true;
                    if ((lvRefProvider.ProviderType == TGSPProviderType.ptField)) {
                        lvRefProvider = null;
                    }
                }
                catch (System.Exception ee) {
                    throw;
                }
            }
            // This runs after the loop even when nothing was bound, but not after the early
            // returns for a missing parser or zero variables.
            this.DoSetAssocInfos();
            return result;
        }
        
        protected virtual void DoSetAssocInfos() {
        }
        
        protected virtual void DoSetParserResultData(IGEPData AData) {
        }
        
        public override void UnRefVar() {
            base.UnRefVar();
            if ((this.Parser == null)) {
                return;
            }
            this.ClearAssocInfos();
            // With no Context only the associations are cleared. Vertices are cleared only when
            // ProviderCenter has a vertex for this provider.
            if (((this.Context != null) 
                        && (this.Context.ProviderCenter.FindVertice(this) != null))) {
                this.Context.ProviderCenter.ClearRefVertices(this);
            }
        }
    }
}
