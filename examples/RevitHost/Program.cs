// RevitHost: does Revit's part for the CALMELIO exporter add-in, on the Revit stand-in (stubs/RevitAPI).
// It reads a model file into a document (ModelReader), loads the add-in assembly by path as Revit does,
// starts the add-in's application and runs one of its commands as a press on its ribbon button would.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    internal static class Program
    {
        // What the add-in's manifest would name: its application class, and the assembly next to the
        // build output of this program (examples/RevitHost/bin/Debug/net48).
        private const string AddInApplication = "CALMELIOExporterForRevit.App";
        private const string DefaultAddIn = "../../../../../009_CALMELIOExporterForRevit/bin/Debug/net48/CALMELIOExporterForRevit.dll";

        [STAThread]
        private static int Main(string[] args)
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: RevitHost.exe <model file> <command class> [<add-in assembly>]");
                return 2;
            }
            Document document = ModelReader.Read(args[0]);
            string addInPath = Path.GetFullPath(args.Length > 2 ? args[2] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultAddIn));
            if (!File.Exists(addInPath))
            {
                Console.Error.WriteLine("Revit: no add-in at {0}: build CALMELIOExporterForRevit first, or give its path", addInPath);
                return 2;
            }
            // Like Revit, binds what the add-in asks for from the add-in's folder, whatever version it names.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(Path.GetDirectoryName(addInPath), new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Assembly addIn = Assembly.LoadFrom(addInPath);
            Console.WriteLine("Revit: model {0} ({1} elements), add-in {2}", document.Title, new FilteredElementCollector(document).ToElements().Count, addInPath);

            // Start: Revit reports an application whose OnStartup throws, and goes on without its ribbon.
            UIControlledApplication controlledApplication = new UIControlledApplication();
            IExternalApplication application = (IExternalApplication)Activator.CreateInstance(addIn.GetType(AddInApplication, true));
            try
            {
                Console.WriteLine("Revit: {0}.OnStartup: {1}", AddInApplication, application.OnStartup(controlledApplication));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Revit: failed to initialize the add-in \"{0}\": {1}: {2}", AddInApplication, ex.GetType().Name, ex.Message);
            }

            // The button press: a new instance of the button's command class, on the active document.
            // Revit reports what a handler of an add-in window throws, and goes on.
            Application.ThreadException += (sender, e) => Console.WriteLine("Revit: an add-in window failed: {0}", e.Exception);
            UIApplication uiApplication = new UIApplication(new UIDocument(document));
            int exitCode = 0;
            try
            {
                IExternalCommand command = (IExternalCommand)Activator.CreateInstance(addIn.GetType(args[1], true));
                string message = "";
                Result result = command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
                Console.WriteLine("Revit: {0}: {1} {2}", args[1], result, message);

                // Revit's message loop goes on, idling, while a window the command left open is shown.
                while (Application.OpenForms.Cast<Form>().Any(f => f.Visible))
                {
                    Application.DoEvents();
                    uiApplication.RaiseIdling();
                    Thread.Sleep(20);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Revit: the external command \"{0}\" failed: {1}", args[1], ex);
                exitCode = 1;
            }

            document.Close();
            application.OnShutdown(controlledApplication);
            return exitCode;
        }
    }
}
