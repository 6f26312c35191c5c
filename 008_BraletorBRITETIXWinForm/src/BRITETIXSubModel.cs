/*
 * A component that derives a sub-model from another model provider, SourceModel, using a sub-model
 * definition read either from XML text in PersistentValue or from a file. Changing the style or
 * the value discards the cached TGSPSubModelInfo and rebuilds, while clearing the value or the
 * source deactivates it. OnLoadModel rereads the cached definition when needed and copies each
 * evaluated parameter into the definition. It then activates the source, asks it for the
 * sub-model, lets BeforeSwitchToRuntime adjust the result and finally sets runtime mode.
 */
using System.ComponentModel;
using System.Drawing.Design;

using Braletor.BRITETIX.Core;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// Called with the new sub-model while it is still outside runtime mode, just before
    /// OnLoadModel switches it over.
    /// </summary>
    public delegate void BeforeSwitchToRuntimeHandler(BRITETIXSubModel sender,IGSPModel model);

    public class BRITETIXSubModel : BRITETIXModelProvider
    {
        private GSPDBParameters _parameters;
        private BRITETIXModelProvider _srcModel;
        /// <summary>
        /// Cached definition; null means it must be reread from PersistentValue or FileName before
        /// the next model is created.
        /// </summary>
        private TGSPSubModelInfo _subModelInfo;

        public BRITETIXSubModel():base(true)
        {
            _parameters = new GSPDBParameters(this);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BeforeSwitchToRuntimeHandler BeforeSwitchToRuntime { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TGSPSubModelInfo SubModelInfo{get { return _subModelInfo; }}

        /// <summary>
        /// 保存方式
        /// </summary>
        [DefaultValue(Braletor.BRITETIX.WinForm.PersistentStyle.psFromFile)]
        [Description("获取或设置保存方式")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Category("BRITETIX")]
        [Editor("Braletor.BRITETIX.Design.BRITETIXSubPersistentValueEditor,Braletor.BRITETIX.Design",typeof(UITypeEditor))]
        public override Braletor.BRITETIX.WinForm.PersistentStyle PersistentStyle
        {
            get { return base.PersistentStyle; }
            set
            {
                if (this.PersistentStyle==value) { return;}
                base.PersistentStyle = value;
                // The cached definition belongs to the old style, so it is dropped and reread on
                // the next load.
                _subModelInfo = null;
                Rebuild();
            }
        }

    
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Editor("Braletor.BRITETIX.Design.BRITETIXSubPersistentValueEditor,Braletor.BRITETIX.Design",typeof( UITypeEditor))]
        [Browsable(true)]
        [Category("BRITETIX")]
        [Description("获取或设置子模型数据")]
        override public string PersistentValue
        {
            get { return base.PersistentValue; }
            set { 
                if (this.PersistentValue==value){return;}
                base.PersistentValue = value;
                _subModelInfo = null;
                // An empty value leaves no definition to read, so the component is deactivated and
                // no rebuild happens.
                if(string.IsNullOrEmpty(this.PersistentValue)) { Deactive();return;}
                Rebuild();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public BRITETIXModelProvider SourceModel 
        { 
            get { return _srcModel; }
            set
            {
                if (_srcModel == value){return;}
                _srcModel = value;
                // Without a source OnLoadModel would return null, so the component is deactivated
                // instead of rebuilt.
                if (_srcModel == null) {Deactive(); return;}
                Rebuild();
            }
        }
        [Category("BRITETIX")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GSPDBParameters Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }
        
        public void LoadSubModelInfo()
        {
            OnLoadSubModelInfo();
        }

        protected virtual void OnLoadSubModelInfo()
        {
            var xmlDoc = XMLUtils.Create();
            // psFromDFM means PersistentValue holds the XML text itself; every other style reads
            // the XML from FileName.
            if(this.PersistentStyle == Braletor.BRITETIX.WinForm.PersistentStyle.psFromDFM)
            {
                xmlDoc.XML = this.PersistentValue;
            }else
            {
                xmlDoc.LoadFromFile(this.FileName);
            }
            // A new definition object replaces the cache on every call, so parameter values
            // written into the old one are not carried over.
            _subModelInfo = new TGSPSubModelInfo(BRITETIXEngine.Instance().DefaultGEPEngine);
            _subModelInfo.LoadFromXML(xmlDoc);
        }

        protected override IGSPModel OnLoadModel() 
        {
            // No source means no sub-model; null is returned without touching the cache.
            if (this.SourceModel == null)
            {
                return null;
            }
            if (_subModelInfo == null)
            {
                OnLoadSubModelInfo();
            }
            // TransValue is called on the whole parameter collection before the loop reads each
            // parameter's EvalTransValue.
            _parameters.TransValue();
            foreach (GSPDBParam param in _parameters)
            {
                // A component parameter whose code is missing from the definition is added with
                // the component's data type, so every component parameter reaches the sub-model.
                var info = _subModelInfo.Parameters.Find(param.Code);
                if(info == null)
                {
                    info = new TGSPSubModelParameter(_subModelInfo.Parameters, param.Code, param.DataType);
                    _subModelInfo.Parameters.Add(info);
                }
                var paramValue = param.EvalTransValue;
                // A null evaluated value marks the definition value as null instead of assigning
                // it.
                if(paramValue == null)
                {
                    info.Value.IsNull = true;
                }else
                {
                    info.Value.Assign(paramValue);
                }
                
            }
            // The source is activated before its ModelIntf creates the sub-model from the filled
            // definition.
            this.SourceModel.Active();
            var result= this.SourceModel.ModelIntf.CreateSubModel(_subModelInfo, AllowLogCommand, false,true);
            if (BeforeSwitchToRuntime != null)
            {
                BeforeSwitchToRuntime(this,result);
            }
            result.Mode = TGSPMode.gmRuntime;
            return result;
        }
    }
}
