/*
 * Base component that attaches an undo/redo command log to a model provider. Setting TargetModel
 * registers this component on the model and subscribes to the model's events. The model's
 * activation, deactivation, rebuild and disposal then drive this component's own lifecycle, and
 * each log-command notification from the model records the command the model fetches. The concrete
 * log comes from OnCreateCommandLog, which runs on activation and again on every rebuild; until
 * the first one, CanUndo and CanRedo report false and Undo and Redo do nothing.
 */
using System;
using Braletor.BRITETIX.Core;
using System.ComponentModel;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 命令日志组件基类
    /// </summary>
    [DesignTimeVisible(false), DefaultProperty("TargetModel")]
    public abstract class GSPDBCommandLog : BRITETIXComponent
    {
        /// <summary>
        /// Model whose changes are recorded; while it is assigned, its CommandLog points back at
        /// this component.
        /// </summary>
        private BRITETIXModelProvider _targetModel;
        /// <summary>
        /// Created by OnCreateCommandLog on activation and replaced on each rebuild; null before
        /// the first activation.
        /// </summary>
        private IGSPCommandLog _commandLog;

        /// <summary>
        /// 创建命令日志
        /// </summary>
        /// <returns>返回创建的命令日志</returns>
        protected abstract IGSPCommandLog OnCreateCommandLog();

        /// <summary>
        /// Overridden only to hide the property from the designer and from serialization; the
        /// behaviour is the base's.
        /// </summary>
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), Browsable(false)]
        public override bool ActiveState
        {
            get
            {
                return base.ActiveState;
            }
            set
            {
                base.ActiveState = value;
            }
        }

        /// <summary>
        /// 获取或设置要记录日志的GSP模型
        /// </summary>
        [Category("BRITETIX"), Browsable(true), Description("获取或设置要记录日志的GSP模型")]
        public BRITETIXModelProvider TargetModel
        {
            get { return _targetModel; }
            set
            {
                if (value == _targetModel)
                    return;

                // The old model is unlinked and its events detached before _targetModel changes,
                // because DetachTargetModelEvents works on the current field value.
                if (_targetModel != null)
                    _targetModel.CommandLog = null;

                DetachTargetModelEvents();
                _targetModel = value;
                if (_targetModel != null)
                    _targetModel.CommandLog = this;
                AttachTargetModelEvents();
            }
        }
        /// <summary>
        /// 获取是否存在着可以撤销的命令
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool CanUndo
        {
            get
            {
                // No log exists before activation, so nothing can be undone yet.
                if (_commandLog == null)
                    return false;
                return _commandLog.CanUndo;
            }
        }

        /// <summary>
        /// 获取是否存在着可以重做的命令
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool CanRedo
        {
            get
            {
                if (_commandLog == null)
                    return false;
                return _commandLog.CanRedo;
            }
        }

        /// <summary>
        /// 创建GSPDBCommandLog类实例
        /// </summary>
        public GSPDBCommandLog()
            : base()
        {
        }

        /// <summary>
        /// 用指定的属主组件创建GSPDBCommandLog的实例
        /// </summary>
        /// <param name="owner">属主组件</param>
        public GSPDBCommandLog(IGSPComponent owner)
            : base(owner)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // Releases the log this component created before the base disposal runs.
            if (_commandLog != null)
                _commandLog.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// 获取或设置命令日志接口
        /// </summary>
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), Browsable(false)]
        public IGSPCommandLog CommandLog
        {
            get { return _commandLog; }
        }

        /// <summary>
        /// 获取可以撤销(Undo)的提示语句
        /// </summary>
        /// <param name="steps">撤销的步骤量</param>
        /// <returns>返回提示语句</returns>
        public string[] GetUndoPrompts(int steps)
        {
            return _commandLog.GetUndoPrompts(steps);
        }

        /// <summary>
        /// 获取可以重做(Redo)的提示语句
        /// </summary>
        /// <param name="steps">重做的步骤量</param>
        /// <returns>返回提示语句</returns>
        public string[] GetRedoPrompts(int steps)
        {
            return _commandLog.GetRedoPrompts(steps);
        }

        /// <summary>
        /// 执行撤销(Undo)操作
        /// </summary>
        public void Undo()
        {
            if (_commandLog != null)
                _commandLog.Undo();
        }

        /// <summary>
        /// 重做(Redo)最近的一次命令
        /// </summary>
        public void Redo()
        {
            if (_commandLog != null)
                _commandLog.Redo();
        }

        private void OnTargetModelLogCommand(object sender, EventArgs e)
        {
            // Every change notification from the model appends the command that the model returns
            // from FetchCommand.
            _commandLog.LogCommand(TargetModel.FetchCommand());
        }

        private void OnTargetModelAfterRebuild(object sender, EventArgs e)
        {
            Rebuild();
        }

        private void OnTargetModelAfterActive(object sender, EventArgs e)
        {
            Active();
        }

        private void OnTargetModelBeforeDeactive(object sender, CancelEventArgs e)
        {
            Deactive();
        }

        private void OnTargetModelBeforeDispose(object sender, EventArgs e)
        {
            // Assigning null through the property unlinks the model and removes all five handlers,
            // so this component drops its reference to a model that is being disposed.
            TargetModel = null;
        }

        protected override void OnBeforeActive(CancelEventArgs e)
        {
            base.OnBeforeActive(e);
            // The target model is activated first, so it is already active when OnActive creates
            // the log.
            if (_targetModel != null)
                _targetModel.Active();
        }

        protected override void OnActive()
        {
            base.OnActive();
            // Subclasses build the log from TargetModel, so a target model must be set before
            // activation.
            _commandLog = OnCreateCommandLog();
        }

        protected override void OnRebuild()
        {
            // The previous log is disposed before its replacement is created, so this component
            // holds at most one log at a time.
            if (_commandLog != null)
                _commandLog.Dispose();
            _commandLog = OnCreateCommandLog();
        }

        protected override void OnDispose()
        {
            // Deactivates this component first, then stops listening to the model's events.
            Deactive();
            DetachTargetModelEvents();
        }

        private void AttachTargetModelEvents()
        {
            // Does nothing when no model is assigned. The handlers added here match one for one
            // the handlers removed by DetachTargetModelEvents.
            if (_targetModel != null)
            {
                _targetModel.OnLogCommand += OnTargetModelLogCommand;
                _targetModel.AfterRebuild += OnTargetModelAfterRebuild;
                _targetModel.BeforeDeactive += OnTargetModelBeforeDeactive;
                _targetModel.AfterActive += OnTargetModelAfterActive;
                _targetModel.BeforeDispose += OnTargetModelBeforeDispose;
            }
        }

        private void DetachTargetModelEvents()
        {
            if (_targetModel != null)
            {
                _targetModel.OnLogCommand -= OnTargetModelLogCommand;
                _targetModel.AfterRebuild -= OnTargetModelAfterRebuild;
                _targetModel.BeforeDeactive -= OnTargetModelBeforeDeactive;
                _targetModel.AfterActive -= OnTargetModelAfterActive;
                _targetModel.BeforeDispose -= OnTargetModelBeforeDispose;
            }
        }

    }
}
