/*
 * A design-time model component that builds its model from a file path held in PersistentValue.
 * The constructor turns logging on, clears read-only and selects file-based persistence. Changing
 * PersistentStyle or PersistentValue calls Rebuild, and setting an empty value calls Deactive
 * instead. When the base class asks for the model through OnLoadModel, one is created through the
 * engine, filled from the file, switched to runtime mode and its command fetched.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 单据模型控件，在Application的余层里直接映射到Entity.Model对象
    /// </summary>
    [ToolboxBitmap(typeof(BRITETIXModel), "Components.BRITETIXModel.bmp"), DesignTimeVisible(true), ToolboxItem(true)]
    public class BRITETIXModel : BRITETIXModelProvider
    {
        public BRITETIXModel():this(null){}
        /// <summary>
        /// The true passed to the base is the same flag the parameterless path uses, because that
        /// path chains here with a null owner.
        /// </summary>
        public BRITETIXModel(IGSPComponent owner) : base(owner, true)
        {
            AllowLogCommand = true;
            Readonly = false;
            PersistentStyle = WinForm.PersistentStyle.psFromFile;
        }

        /// <summary>
        /// 设置只读
        /// </summary>
        [Browsable(true)]
        [Description("获取或设置是否只读")]
        [Category("BRITETIX")]
        [DefaultValue(false)]
        public override bool Readonly
        {
            get { return base.Readonly; }
            set { base.Readonly = value; }
        }

        /// <summary>
        /// 获取或设置日志开关
        /// </summary>
        [DefaultValue(true)]      
        [Browsable(true)]
        [Category("BRITETIX")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("获取或设置是否允许记录日志")]
        public override bool AllowLogCommand
        {
            get { return base.AllowLogCommand; }
            set { base.AllowLogCommand = value; }
        }

        /// <summary>
        /// 保存方式
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Category("BRITETIX")]
        [DefaultValue(Braletor.BRITETIX.WinForm.PersistentStyle.psFromFile)]
        [Description("获取或设置保存方式")]
        public override Braletor.BRITETIX.WinForm.PersistentStyle PersistentStyle
        {
            get { return base.PersistentStyle; }
            set
            {
                // Returning on an equal value keeps a reassignment of the same style from
                // rebuilding the model.
                if (this.PersistentStyle == value) { return;}
                base.PersistentStyle = value;
                Rebuild();
            }
        }

        [Category("BRITETIX")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        
        [Description("获取或设置模型数据")]
        [Browsable(true)]        override public string PersistentValue
        {
            get { return base.PersistentValue; }
            set { 
                if (this.PersistentValue==value){return;}
                base.PersistentValue = value;
                // A null or empty path leaves nothing to load, so the model is deactivated rather
                // than rebuilt.
                if (string.IsNullOrEmpty(this.PersistentValue)) { Deactive(); }
                else{Rebuild();}
            }
        }

        /// <summary>
        /// 装载模型
        /// </summary>
        /// <returns></returns>
        protected override IGSPModel OnLoadModel()
        {
            // The model is created with the current AllowLogCommand, so a change to that flag only
            // takes effect on the next load.
            var result = BRITETIXEngine.Instance().CreateModel(AllowLogCommand,null);
            // Only file-based loading is handled; any other style throws
            // BRITETIXComponentException, whose message says an XML load was attempted.
            if(this.PersistentStyle == Braletor.BRITETIX.WinForm.PersistentStyle.psFromFile)
            {
                BRITETIXModelHelper.LoadModelFromFile(result,this.PersistentValue);
            }else
            {
                throw  new BRITETIXComponentException(this, "试图从XML加载模型");
            }
            // Runtime mode is set only after the file has been loaded into the model, and
            // FetchCommand is then called on the loaded model.
            result.Mode = TGSPMode.gmRuntime;
            result.FetchCommand();
            return result;
        }
    }
}
