/*
 * Keeps one property of a tree node (its caption, image index or selected image index) equal to an
 * expression evaluator's result. The base class routes each evaluator refresh to DoRefreshValue,
 * which writes the result into the property chosen by the kind given at construction.
 */
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    public class BRITETIXTreeViewMacroTrigger : BRITETIXMacroTrigger_ListBase
    {
        private readonly BRITETIXViewNodeMacroTriggerKind _macroTriggerKind;

        /// <summary>
        /// 关联节点
        /// </summary>
        public BRITETIXTreeNode TreeNode{get{return this.Owner as BRITETIXTreeNode;}}

        public BRITETIXTreeViewMacroTrigger(BRITETIXTreeNode owner, IGSPExprEvaluator evaluator, BRITETIXViewNodeMacroTriggerKind kind)
            :base(owner,evaluator)
        {
            _macroTriggerKind = kind;
            //只有不在模型更新状态下，才初始化触发器
            if (!TreeNode.BRITETIXRecord.Table.Model.InUpdate())
            {
                // The first value is written right away only when the owning record's model is not
                // updating.
                DoRefreshValue(evaluator);            
            }            
        }

        /// <summary>
        /// 响应表达式计算器更新事件
        /// </summary>
        protected override void DoRefreshValue(IGSPExprEvaluator evaluator)
        {
            // The result is read as a string for the caption and as an integer for both image
            // indexes; any other kind changes nothing.
            switch (_macroTriggerKind)
            {
                case BRITETIXViewNodeMacroTriggerKind.gvnmtkCaption           : TreeNode.Text               = this.ExprEvaluator.Result.AsString;break;
                case BRITETIXViewNodeMacroTriggerKind.gvnmtkImageIndex        : TreeNode.ImageIndex         = this.ExprEvaluator.Result.AsInteger;break;
                case BRITETIXViewNodeMacroTriggerKind.gvnmtkSelectedImageIndex: TreeNode.SelectedImageIndex = this.ExprEvaluator.Result.AsInteger;break;
            }
        }
    }
}
