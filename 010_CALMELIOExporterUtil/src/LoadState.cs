/*
 * Declares a two-value result enum, Succeed or Fail.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;


namespace CALMELIOExporterUtil
{
    public enum LoadState
    {
        /// <summary>
        /// First member equals zero, so default(LoadState) is Succeed.
        /// </summary>
        Succeed,
        Fail
    }

}
