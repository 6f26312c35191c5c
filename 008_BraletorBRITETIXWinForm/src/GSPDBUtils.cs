using System;
using System.Collections;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// Helpers shared by the data-bound controls and grids.
    /// </summary>
    public static class GSPDBUtils
    {
        /// <summary>
        /// Logs the model's pending command when automatic fetching is on.
        /// </summary>
        public static void DBLogCommand(object sender, BRITETIXModelProvider modelProvider, bool autoFetchCommand)
        {
            if (autoFetchCommand && modelProvider != null)
                modelProvider.LogCommand();
        }

        /// <summary>
        /// Splits a data-source variable "@DataSource.VarCode" or "@DataSource.ViewProvider.VarCode".
        /// The data source is found by name from the sender through BRITETIXComponentManager; the
        /// middle part counts as a view provider only when an item of the data source has a
        /// provider of that name. False when the token names no data source.
        /// </summary>
        public static bool ParserDataSourceVarCode(IGSPComponent sender, string token, ref GSPDBVarCodeInfo info)
        {
            if (string.IsNullOrEmpty(token) || !token.StartsWith("@"))
                return false;
            string code = token.Substring(1);
            int dot = code.IndexOf('.');
            string dataSourceName = dot < 0 ? code : code.Substring(0, dot);
            string varCode = dot < 0 ? string.Empty : code.Substring(dot + 1);
            GSPDBDataSource dataSource = BRITETIXComponentManager.Instance.Find(sender, dataSourceName) as GSPDBDataSource;
            if (dataSource == null)
                return false;
            if (info == null)
                info = new GSPDBVarCodeInfo();
            info.DataSource = dataSource;
            info.View = null;
            dot = varCode.IndexOf('.');
            if (dot > 0)
            {
                string viewName = varCode.Substring(0, dot);
                for (int i = 0; i < dataSource.ViewProviders.Count; i++)
                {
                    BRITETIXViewProvider provider = dataSource.ViewProviders[i].ViewProvider;
                    if (provider != null && string.Equals(provider.Name, viewName, StringComparison.OrdinalIgnoreCase))
                    {
                        info.View = provider;
                        varCode = varCode.Substring(dot + 1);
                        break;
                    }
                }
            }
            info.VarCode = varCode;
            return true;
        }

        /// <summary>
        /// The "?" parameter variables of an expression, including those inside bracketed macro
        /// conditions; null for a blank expression.
        /// </summary>
        public static ArrayList ExtractParamVarCode(string expr)
        {
            return new BRITETIXParamVarCodeBuilder().ExtractParamVarCode(expr);
        }
    }
}
