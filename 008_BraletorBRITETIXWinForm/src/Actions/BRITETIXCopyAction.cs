/*
 * Copies the current record of the bound data source to the clipboard through a CopyOperator,
 * guided by a clipboard rule that describes what is copied. The constructor obtains the operator
 * from the virtual CreateOperator, so the cut action can install its own operator, then creates an
 * empty rule and defaults to file persistence. The rule is loaded when PersistentValue is
 * assigned. With psFromDFM the value is parsed as XML text; otherwise it is used as a file path.
 * The action is enabled when the base checks pass, a current record exists and the operator
 * reports CanCopy. Executing calls Copy with the cursor and rule, and the three events forward
 * their subscriptions to the operator.
 */
using System;
using System.ComponentModel;
using Braletor.BRITETIX.WinForm.Actions.Clipboard;
using Braletor.BRITETIX.WinForm.Actions.Operators;
using Braletor.BRITETIX.WinForm.Actions;
using Braletor.Common.Xml;
using System.IO;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// 复制Action
    /// </summary>
    [BRITETIXActionAttribute]
    public class BRITETIXCopyAction : BRITETIXDataSourceOperatorAction, IPersistentable
    {
        /// <summary>
        /// 可持久化的值
        /// </summary>
        private string _persistentValue;

        /// <summary>
        ///W: 复制操作对象
        /// </summary>
        private CopyOperator Operator
        {
            get
            {
                // The as-cast yields null if the operator in place is not a CopyOperator.
                return DataSourceOperator as CopyOperator;
            }
        }

        /// <summary>
        /// 剪贴板规则
        /// </summary>
        protected BRITETIXClipbrdRule ClipbrdRule { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXCopyAction()
        {
            // Calling the virtual CreateOperator from the constructor runs any override before the
            // subclass constructor body, so an override must not rely on subclass fields.
            // Assigning through DataSourceOperator also subscribes to the operator's LogCommand
            // event.
            DataSourceOperator = CreateOperator() as CopyOperator;
            ClipbrdRule = new BRITETIXClipbrdRule();
            // Matches the DefaultValue attribute, which only affects designer serialization.
            PersistentStyle = PersistentStyle.psFromFile;
        }

        /// <summary>
        ///W: 获取该Action是否可用
        /// </summary>
        public override bool EnableState
        {
            get
            {
                if (DesignMode)
                {
                    return true;
                }
                // The base check runs first and short-circuits, and it already requires a
                // non-null, active DataSource, so CurrentRecord and Cursor are only read when
                // DataSource exists.
                return base.EnableState && DataSource.CurrentRecord != null && Operator.CanCopy(DataSource.Cursor, ClipbrdRule);
            }
        }

        /// <summary>
        ///W数据源操作对象能否进行复制操作之前询问事件
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event DSCanCopyEventHandler QueryCanCopy
        {
            add
            {
                // Handlers are attached to the operator object itself, the one created in the
                // constructor.
                Operator.QueryCanCopy += value;
            }
            remove
            {
                Operator.QueryCanCopy -= value;
            }
        }

        /// <summary>
        ///W拷贝到剪切板之前触发
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TGSPBeforeCopyToClipbrdEventHandler BeforeCopyToClipbrd
        {
            add
            {
                Operator.BeforeCopyToClipbrd += value;
            }
            remove
            {
                Operator.BeforeCopyToClipbrd -= value;
            }
        }


        /// <summary>
        ///W查询剪切板格式事件，用于做格式控制
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public event TGSPQueryClipbrdFmtStrEventHandler QueryClipbrdFmtStr
        {
            add
            {
                Operator.QueryClipbrdFmtStr += value;
            }
            remove
            {
                Operator.QueryClipbrdFmtStr -= value;
            }
        }

        /// <summary>
        ///W剪贴板结构持久化方式。剪贴板结构可以以文件方式进行存取，该属性为持久化方式类型列，
        /// 与文件名配合使用，通过设定该属性的值，指定剪贴板结构的持久化方式
        /// </summary>
        [DefaultValue(PersistentStyle.psFromFile), Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public PersistentStyle PersistentStyle
        {
            get;
            set;
        }

        /// <summary>
        ///W剪贴板持久化方式为XML，可持久化的XML的字符串
        /// </summary>
        [Browsable(true), Category("BRITETIX"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string PersistentValue
        {
            get
            {
                return _persistentValue;
            }
            set
            {
                _persistentValue = value;
                // The style is read at the moment the value is assigned, so PersistentStyle must
                // be set before PersistentValue; changing the style afterwards does not reload the
                // rule.
                if (PersistentStyle == PersistentStyle.psFromDFM)
                {
                    // With psFromDFM, an empty value leaves the rule as it was.
                    if (!String.IsNullOrEmpty(_persistentValue))
                    {
                        IXMLDocument xmlDoc = XMLUtils.Create(false);
                        xmlDoc.XML = _persistentValue;
                        ClipbrdRule.LoadFromXML(xmlDoc.DocumentElement);
                        return;
                    }
                }
                else
                {
                    // In this branch FileName returns the value itself when the style is
                    // psFromFile, and null for any other style.
                    if (!String.IsNullOrEmpty(FileName) && File.Exists(FileName))
                    {
                        ClipbrdRule.LoadFromFile(FileName);
                        return;
                    }

                    // In the designer an empty or missing path is tolerated. At run time it
                    // throws, though the value has already been stored by then.
                    if (!DesignMode)
                    {
                        if (String.IsNullOrEmpty(FileName))
                        {
                            throw new BRITETIXComponentException(String.Format(Resources.SFileNameIsEmpty, this.ToString()), this, -1);
                        }
                        if (!File.Exists(FileName))
                        {
                            throw new BRITETIXComponentException(String.Format(Resources.SInvalidFileName, this.ToString(), FileName), this, -1);
                        }
                    }

                }
            }
        }

        /// <summary>
        ///W剪贴板持久化方式为psFromFile时，剪贴板规则的文件名称, 只读属性,要设置剪贴板的文件名称，
        /// 可设置PersistentValue 的属性
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string FileName
        {
            get
            {
                // Only psFromFile exposes the stored value as a path.
                if (PersistentStyle == PersistentStyle.psFromFile)
                {
                    return PersistentValue;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        ///W执行动作
        /// </summary>
        /// <param name="sender">触发该事件的对象</param>
        /// <param name="e">该事件的参数</param>
        protected override void OnExecuteTarget(object sender, EventArgs e)
        {
            // The base call refreshes the operator's data source before Copy runs.
            base.OnExecuteTarget(sender, e);
            Operator.Copy(DataSource.Cursor, ClipbrdRule);
        }

        /// <summary>
        /// 构建数据源操作对象
        /// </summary>
        /// <returns>复制操作对象</returns>
        protected virtual AbstractOperator CreateOperator()
        {
            // The cut action overrides this to return a CutOperator.
            return new CopyOperator();
        }
    }
}
