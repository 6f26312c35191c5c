using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Reflection;
using CALMELIOExporterUtil;
using CALMELIOExporterUtil.Properties;
using System.IO;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Threading;
using System.Windows;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Structure;

namespace CALMELIOExporterForRevit
{
    [Regeneration(RegenerationOption.Manual)]
    public class App : IExternalApplication
    {

        //--------------------------------> The Ribbon Panel <--------------------------------

        private void AddMenu(UIControlledApplication app)
        {
            // -> the figure of the item
            String assemblyLocation = Assembly.GetExecutingAssembly().Location;
            String icon_l = App.g_moduleDirectory + ("\\icon\\" + "Export_L.png");
            String icon_s = App.g_moduleDirectory + ("\\icon\\" + "Export_S.png");

            // -> the tab and panel
            string tabName = Resources.export_glodonbim;
            RibbonPanel panel = null;

            // Reuse a panel with the same name if one exists, so the pull-down is not added to a
            // second copy of the panel.
            foreach (RibbonPanel temp in app.GetRibbonPanels())
            {
                if (temp.Name == tabName)
                {
                    panel = temp;
                    break;
                }
            }
            if (panel == null)
            {
                panel = app.CreateRibbonPanel(tabName);
            }

            PulldownButtonData btnData = new PulldownButtonData("BIM5D", "BIM5D");
            PulldownButton pulldownButton = (PulldownButton)panel.AddItem(btnData);
            pulldownButton.LargeImage = new BitmapImage(new Uri(icon_l));
            pulldownButton.Image = new BitmapImage(new Uri(icon_s));

            // s_bIsChinese is set here and read by InitBRITETIX to pick the rule file, so InitBRITETIX must
            // not run before the menu is built or it keeps the default of true and loads the
            // Chinese file.
            if (Thread.CurrentThread.CurrentUICulture.Name == "zh-CN")
            {
                s_bIsChinese = true;                
            }
            else
            {
                s_bIsChinese = false;
            }

            // Resource strings read after this line follow the UI language; the panel name above
            // is read before it, under whatever culture was already set.
            CALMELIOExporterUtil.Properties.Resources.Culture = Thread.CurrentThread.CurrentUICulture;

            // 创建几个按钮
            string buttonName1 = Resources.export_configurationrules;
            pulldownButton.AddPushButton(new PushButtonData(buttonName1, buttonName1, assemblyLocation, "CALMELIOExporterForRevit.ConfigCommand"));

            string buttonName3 = Resources.export_export5d;
            pulldownButton.AddPushButton(new PushButtonData(buttonName3, buttonName3, assemblyLocation, "CALMELIOExporterForRevit.Command"));
        }

        /// <summary>
        /// Created on first use; InitBRITETIX fills it from the model, so it stays empty until then.
        /// </summary>
        public static CALMELIOElementTypeMatchingRules Rules {
            get
            {
                if (g_rules == null)
                {
                    g_rules = new CALMELIOElementTypeMatchingRules();                    
                }

                return g_rules;
            }
        }
        public static CALMELIOElementTypeManager Manager
        {
            get
            {
                if (g_calmeLioElementTypeManager == null)
                {
                    g_calmeLioElementTypeManager = new CALMELIOElementTypeManager();
                }
                return g_calmeLioElementTypeManager;
            }
        }

        public static CALMELIOExporterUtil.BRITETIXStorage Storage {
            get { return storage; }
        }

        public static void InitBRITETIX()
        {
            if (storage == null)
            {
                // The leading backslash is needed because BRITETIXStorage.s_path already ends with one
                // only when set by OnStartup; the file name is appended to that directory.
                string fileName = "\\Revit2BIM5DCfg.BRITETIX";
                if (!s_bIsChinese)
                {
                    fileName = "\\Revit2BIM5DCfg_EN.BRITETIX";
                }
                storage = new CALMELIOExporterUtil.BRITETIXStorage(fileName);
                storage.Open();

                // The rules may already exist from the Rules getter; reuse that instance so
                // callers holding it see the reloaded model after Init.
                if (g_rules == null)
                {
                    g_rules = new CALMELIOElementTypeMatchingRules();
                }
                g_rules.Init(storage.BRITETIXModel);
            }
        }

        /// <summary>
        /// Clearing storage is what lets InitBRITETIX run its body again, since InitBRITETIX does nothing
        /// while storage is non-null.
        /// </summary>
        public static void reInitBRITETIX()
        {
            storage = null;
            InitBRITETIX();
        }

        private static CALMELIOExporterUtil.BRITETIXStorage storage = null;

        //--------------------------------> IExternalApplication <--------------------------------
        // 模块所在目录
        private static string g_moduleDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

        //构建管理器
        private static CALMELIOElementTypeManager g_calmeLioElementTypeManager = null;

        // 规则
        private static CALMELIOElementTypeMatchingRules g_rules = null;

        public Result OnStartup(UIControlledApplication application)
        {
            // The storage path must be set before any command calls InitBRITETIX, and it must end with
            // a backslash to join with the file names used there.
            CALMELIOExporterUtil.BRITETIXStorage.s_path = App.g_moduleDirectory + "\\";
            // Storage is dropped on startup so the first InitBRITETIX opens the file matching the
            // current UI language.
            storage = null;

            this.AddMenu(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Clean your stuff up
            g_moduleDirectory = null;
            return Result.Succeeded;
        }

        public static bool s_bIsChinese = true;
    }
}
