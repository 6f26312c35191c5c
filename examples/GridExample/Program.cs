/*
 * Opens a BRITETIX model file, picks a database and a table from the optional arguments, and shows
 * that table in a GSPDBGrid in a form with a toolbar of actions. A BRITETIXTable that names the
 * model and database is the view provider of a GSPDBDataSource. The navigation and insert actions
 * and the grid share that data source. The grid is only bound and activated in the form's Load
 * handler, after an optional settings file has been applied.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm;
using Braletor.BRITETIX.WinForm.Actions;
using Braletor.BRITETIX.WinForm.Grids;

// Shows one table of a BRITETIX model file in a GSPDBGrid, with navigation, insert, delete and
// Excel export on a toolbar:
//   mono GridExample.exe <model file> [database] [table] [grid settings .GSF]
// Without a database or table the first one is shown; without a settings file the grid shows a
// column per field.
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: GridExample <model file> [database] [table] [settings.GSF]");
            return 1;
        }
        // The model is located by its full path and loaded by Active before its databases are
        // read.
        BRITETIXModel model = new BRITETIXModel { PersistentValue = Path.GetFullPath(args[0]) };
        model.Active();
        IGSPDatabase db = model.ModelIntf[0];
        // Database names are matched ignoring case, and the last match wins. If no database
        // matches, or no name is given, the first database is used.
        for (int i = 0; i < model.ModelIntf.DatabaseCount && args.Length > 1; i++)
            if (string.Equals(model.ModelIntf[i].Name, args[1], StringComparison.OrdinalIgnoreCase))
                db = model.ModelIntf[i];
        // Without a table argument, the first table of the chosen database is used. A name that
        // does not exist is passed on as it is.
        string tableName = args.Length > 2 ? args[2] : db.Tables[0].TableSchema.Name;
        BRITETIXTable table = new BRITETIXTable { Database = new BRITETIXDatabase { Model = model, DatabaseName = db.Name }, TableName = tableName };
        GSPDBDataSource dataSource = new GSPDBDataSource { ModelProvider = model };
        dataSource.ViewProviders.Add(new BRITETIXViewProviderItem { ViewProvider = table });

        Form form = new Form { Text = db.Name + "." + tableName, Width = 900, Height = 560 };
        GSPDBGrid grid = new GSPDBGrid { Dock = DockStyle.Fill };
        ToolStrip toolBar = new ToolStrip();
        form.Controls.Add(grid);
        form.Controls.Add(toolBar);
        ActionList actions = new ActionList();
        AddButton(actions, toolBar, new BRITETIXFirstAction { DataSource = dataSource });
        AddButton(actions, toolBar, new BRITETIXPriorAction { DataSource = dataSource });
        AddButton(actions, toolBar, new BRITETIXNextAction { DataSource = dataSource });
        AddButton(actions, toolBar, new BRITETIXLastAction { DataSource = dataSource });
        // Inserts append new rows through the same table that the data source wraps.
        AddButton(actions, toolBar, new BRITETIXInsertAction { DataSource = dataSource, ViewProvider = table, Kind = BRITETIXInsertKind.gikAppend, Text = "插入" });
        AddButton(actions, toolBar, new BRITETIXGridDeleteAction { Grid = grid, Text = "删除" });
        AddButton(actions, toolBar, new BRITETIXGridExportExcelAction { Grid = grid });
        form.Load += (sender, e) =>
        {
            // Any grid settings file is assigned before the data source and before activation.
            if (args.Length > 3)
                grid.PersistentValue = Path.GetFullPath(args[3]);
            grid.DataSource = dataSource;
            grid.Active = true;
        };
        Application.Run(form);
        return 0;
    }

    /// <summary>
    /// The action joins the list first, then SetAction ties it to the new toolbar button. The
    /// button itself is given no text or handler here.
    /// </summary>
    static void AddButton(ActionList actions, ToolStrip toolBar, Braletor.BRITETIX.WinForm.Actions.Action action)
    {
        ToolStripButton button = new ToolStripButton();
        toolBar.Items.Add(button);
        actions.Actions.Add(action);
        actions.SetAction(button, action);
    }
}
