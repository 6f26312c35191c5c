/*
 * Splits a variable reference string into a reference path and a variable code, and records
 * whether it was written as a parameter with a leading '?'. FullCode puts the '?' back in front of
 * the base code for parameters.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    public class TGSPRefVarInfoEx : TGSPRefVarInfo
    {
        /* Public properties */
        public bool IsParam {
            get {
                return FIsParam;
            }
        }
        public override string FullCode {
            get {
                string result = base.FullCode;
                if (FIsParam) {
                    result = '?' + result;
                }
                return result;
            }
        }

        public TGSPRefVarInfoEx(string AVarCode) {
            BRITETIXDebug.Assert(!string.IsNullOrEmpty(AVarCode));
            // A lone '?', or any code starting with '@', is stored whole, with no path and not
            // marked as a parameter.
            if (AVarCode.Length == 1 && AVarCode[0] == '?') {
                this.VarCode = AVarCode;
                return;
            }
            if (AVarCode[0] == '@') {
                this.VarCode = AVarCode;
                return;
            }
            FIsParam = (AVarCode[0] == '?');
            if (FIsParam) {
                AVarCode = AVarCode.Substring(1);
            }
            // The last dot before the first '[' splits path from code, so dots inside brackets are
            // ignored. 'a.b.c' gives path 'a.b' and code 'c'. 'a.b[x.y]' gives path 'a' and code
            // 'b[x.y]'.
            int bracketIndex = AVarCode.IndexOf('[');
            int lastPointIndex;
            if (bracketIndex < 0) {
                lastPointIndex = AVarCode.LastIndexOf('.');
            } else {
                lastPointIndex = AVarCode.LastIndexOf('.', bracketIndex);
            }
            // With no dot, the whole text becomes the code and RefPath is not assigned.
            if (lastPointIndex < 0) {
                this.VarCode = AVarCode;
                return;
            }
            this.VarCode = AVarCode.Substring(lastPointIndex + 1).Trim();
            // A leading dot, as in '.c', gives an empty path.
            if (lastPointIndex > 0) {
                this.RefPath = AVarCode.Substring(0, lastPointIndex).Trim();
            } else {
                this.RefPath = "";
            }
        }
        private bool FIsParam;
    }
}
