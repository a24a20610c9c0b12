// A stand-in of the host program's API (Autodesk.Revit.UI, .Attributes, .ApplicationServices): the
// command and application entry points, the user's document and views, the dialog and the ribbon,
// with only the members that the add-in calls and the few that a host needs to run its commands.
// It is not the host's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }
    public enum RegenerationOption { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }

        public TransactionMode Mode { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }

        public RegenerationOption Option { get; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Failed, Cancelled }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        /// <summary>
        /// Revit gives ExternalCommandData no public constructor and fills it in itself. This stub
        /// lets a host build one around a UIApplication.
        /// </summary>
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument) { ActiveUIDocument = activeUIDocument; }

        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        private readonly List<ElementId> openViewIds = new List<ElementId>();

        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }

        /// <summary>
        /// A view made active is opened, and stays open until it is deleted.
        /// </summary>
        public View ActiveView
        {
            get { return Document.ActiveView; }
            set
            {
                Document.ActiveView = value;
                if (!openViewIds.Contains(value.Id)) openViewIds.Add(value.Id);
            }
        }

        public IList<UIView> GetOpenUIViews()
        {
            return openViewIds.Where(id => Document.GetElement(id) != null).Select(id => new UIView(id)).ToList();
        }
    }

    public class UIView
    {
        internal UIView(ElementId viewId) { ViewId = viewId; }

        public ElementId ViewId { get; }
    }

    public static class TaskDialog
    {
        /// <summary>
        /// Revit shows a modal dialog here. This stub writes the title and instruction to the
        /// console as a single line.
        /// </summary>
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine(title + ": " + mainInstruction);
        }
    }

    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();

        public void CreateRibbonTab(string tabName)
        {
            tabs.Add(tabName, new List<RibbonPanel>());
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (tabs[tabName].Any(panel => panel.Name == panelName)) throw new ArgumentException("The panel already exists.");
            RibbonPanel ribbonPanel = new RibbonPanel(panelName);
            tabs[tabName].Add(ribbonPanel);
            return ribbonPanel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => tabs[tabName].ToList();
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string name) { Name = name; }

        public string Name { get; }

        /// <summary>
        /// Revit throws when the panel already holds an item with the same name, and it makes a
        /// split button from SplitButtonData. This stub adds duplicates, and turns any data other
        /// than PushButtonData into a pulldown button.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = itemData is PushButtonData pushButtonData ? new PushButton(pushButtonData) : new PulldownButton(itemData);
            items.Add(item);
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
        public ImageSource LargeImage { get; set; }
        public string ToolTip { get; set; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PulldownButtonData : RibbonItemData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData itemData)
        {
            Name = itemData.Name;
            LargeImage = itemData.LargeImage;
            ToolTip = itemData.ToolTip;
        }

        public string Name { get; }
        public ImageSource LargeImage { get; set; }
        public string ToolTip { get; set; }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData itemData) : base(itemData) { ClassName = itemData.ClassName; }

        public string ClassName { get; }
    }

    public class PulldownButton : RibbonItem
    {
        private readonly List<PushButton> buttons = new List<PushButton>();

        internal PulldownButton(RibbonItemData itemData) : base(itemData) { }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            PushButton button = new PushButton(buttonData);
            buttons.Add(button);
            return button;
        }
    }
}
