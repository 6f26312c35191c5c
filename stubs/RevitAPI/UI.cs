// Stand-in for the Revit host API (Autodesk.Revit.UI, .UI.Events, .UI.Selection): the interfaces an
// add-in implements, the command data and documents the host hands it, the ribbon it adds to, and a
// task dialog written to the console. A host program builds them with the constructors marked
// "stand-in's own".
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Result has only Succeeded in this stub, unlike Revit, which also defines Failed and
    /// Cancelled for a command or application to return.
    /// </summary>
    public enum Result { Succeeded }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        /// <summary>Stand-in's own.</summary>
        public ExternalCommandData(UIApplication application) => Application = application;

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        /// <summary>Stand-in's own.</summary>
        public UIApplication(UIDocument activeUIDocument) => ActiveUIDocument = activeUIDocument;

        public UIDocument ActiveUIDocument { get; }

        public event EventHandler<IdlingEventArgs> Idling;

        /// <summary>Stand-in's own: the host is idle; raises Idling.</summary>
        public void RaiseIdling() => Idling?.Invoke(this, new IdlingEventArgs());
    }

    public class UIDocument
    {
        /// <summary>Stand-in's own.</summary>
        public UIDocument(Document document) => Document = document;

        public Document Document { get; }

        public Selection.Selection Selection { get; } = new Selection.Selection();

        /// <summary>Zooms the view to the elements; the stand-in host has no view to zoom.</summary>
        public void ShowElements(ICollection<ElementId> elementIds) { }
    }

    public class UIControlledApplication
    {
        private readonly List<RibbonPanel> m_panels = new List<RibbonPanel>();

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            RibbonPanel panel = new RibbonPanel(panelName);
            m_panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels() => new List<RibbonPanel>(m_panels);
    }

    public class RibbonPanel
    {
        internal readonly List<RibbonItem> m_items = new List<RibbonItem>();

        internal RibbonPanel(string name) => Name = name;

        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = itemData is PulldownButtonData ? (RibbonItem)new PulldownButton(itemData.Name) : new PushButton(itemData.Name);
            m_items.Add(item);
            return item;
        }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }

        public string Text { get; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name, text) { }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public class PushButtonData : ButtonData
    {
        /// <summary>
        /// This stub drops assemblyName and className. Revit's PushButtonData keeps them as
        /// AssemblyName and ClassName, and the host uses them to load and run the command class
        /// when the button is pressed.
        /// </summary>
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(string name) => Name = name;

        public string Name { get; }
    }

    public abstract class RibbonButton : RibbonItem
    {
        protected RibbonButton(string name) : base(name) { }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(string name) : base(name) { }
    }

    public class PulldownButton : RibbonButton
    {
        internal readonly List<PushButton> m_items = new List<PushButton>();

        internal PulldownButton(string name) : base(name) { }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            PushButton button = new PushButton(buttonData.Name);
            m_items.Add(button);
            return button;
        }
    }

    /// <summary>
    /// A message box; the stand-in host writes it to the console.
    /// </summary>
    public class TaskDialog
    {
        private readonly string m_title;

        public TaskDialog(string title) => m_title = title;

        public string MainContent { get; set; }

        public void Show() => Console.WriteLine("{0}: {1}", m_title, MainContent);
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs { }
}

namespace Autodesk.Revit.UI.Selection
{
    public class SelElementSet : ElementSet { }

    public class Selection
    {
        public SelElementSet Elements { get; set; } = new SelElementSet();
    }
}
