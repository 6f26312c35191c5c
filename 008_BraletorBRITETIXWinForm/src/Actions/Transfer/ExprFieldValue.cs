/*
 * Holds a source field, a target field and the expression linking them, as a serializable value.
 */
namespace Braletor.BRITETIX.WinForm.Actions.Transfer {

    using System;
    using Braletor.BRITETIX.Core;

    [Serializable]
    public struct ExprFieldValue {
		public IGSPField SourceField { get; set; }
		public IGSPField TargetField { get; set; }
		public string Expr { get; set; }
	}

}
