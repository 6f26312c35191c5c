/*
 * Base class for objects that keep some owner's value in step with an expression evaluator. The
 * constructor subscribes OnEvaluatorRefreshValue to the evaluator's refresh event, and each
 * refresh is forwarded to the subclass's DoRefreshValue. Dispose unsubscribes and clears
 * ExprEvaluator, so a disposed trigger gets no further callbacks and a second Dispose does
 * nothing.
 */
using System;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    public abstract class BRITETIXMacroTrigger_ListBase : IGSPEvaluatorRefreshValueEvent, IDisposable
    {
        public object            Owner         { get; protected set; }
        public IGSPExprEvaluator ExprEvaluator { get; protected set; }

        public BRITETIXMacroTrigger_ListBase(object owner,IGSPExprEvaluator evaluator)
        {
            Owner         = owner;
            ExprEvaluator = evaluator;
            // The subscription is made as soon as both properties are set, so DoRefreshValue may
            // run for every refresh from here until Dispose.
            this.ExprEvaluator.AttathRefreshValueEvent(this.OnEvaluatorRefreshValue, false);
        }

        #region IGSPEvaluatorRefreshValueEvent 成员

        public void OnEvaluatorRefreshValue(IGSPExprEvaluator evaluator)
        {
            this.DoRefreshValue(evaluator);
        }

        #endregion

        protected abstract void DoRefreshValue(IGSPExprEvaluator evaluator);
        public void Dispose()
        {
            if (this.ExprEvaluator != null)
            {
                this.ExprEvaluator.DetathRefreshValueEvent(this.OnEvaluatorRefreshValue);
                this.ExprEvaluator = null;
            }
        }
    }
}
