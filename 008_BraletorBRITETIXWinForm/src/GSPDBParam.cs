using Braletor.BRITETIX.Core;
using System.ComponentModel;

using System.Windows.Forms;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.WinForm
{
  /// <summary>
  /// 数据库参数组件
  /// 给特定窗体或者窗体循环提供数据库参数
  /// </summary>
  [ToolboxItem(false)]
  [DesignTimeVisible(true)]
public class GSPDBParam : BRITETIXComponent
  {
    /// <summary>
    /// 参数名字
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// 参数的值
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// 用序列化器传输参数类型
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public int DataType { get; set; }

    /// <summary>
    /// 数据类型
    /// </summary>
    private GEPDataType gEPDataType;

    /// <summary>
    /// 数据类型
    /// </summary>
    public GEPDataType GEPDataType
    {
      get {return gEPDataType; }
      set
        {
          gEPDataType = value;
          // DataType is only set here, so it stays in step with GEPDataType only when the type is
          // assigned through this setter; assigning DataType alone leaves gEPDataType unchanged.
          DataType = (int) gEPDataType;
        }
    }

    /// <summary>
    /// 表达式脚本转换之后的参数取值数据
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IGEPData EvalTransValue { get; set; }

    public override string ToString()
    {
      // With a null Code or Value the concatenation yields an empty part, for example "=1" rather
      // than throwing.
      return Code + "=" + Value;
    }

    #region 窗体设计器生成的代码
    /// <summary>
    /// 数据库参数组件
    /// 给特定窗体提供数据库参数
    /// </summary>
    public GSPDBParam()
    {
      InitializeComponent();
    }

    /// <summary>
    /// 数据库参数组件
    /// 给特定窗体提供数据库参数
    /// </summary>
    public GSPDBParam(System.ComponentModel.IContainer container)
    {
      // The component joins the container before InitializeComponent runs, so the container can
      // dispose it along with its other components.
      container.Add(this);
      InitializeComponent();
    }

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // The components container is released only on an explicit Dispose; a finalizer call
      // (disposing false) skips it and goes straight to the base class.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
    }
    #endregion
    #endregion
  }
}
