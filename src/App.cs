/*
 * Sets up the add-in's ribbon when Revit starts: it creates or reuses a tab and a panel, adds a
 * large button for the coloring command, and adds a pulldown holding the two delete commands.
 * Every button points by full class name to a command in this same assembly. Icons come from
 * embedded resources and are turned into WPF bitmaps. Shutdown does no work.
 */
using Autodesk.Revit.UI;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Image = System.Drawing.Image;

namespace ColorStruct
{
    public class App : IExternalApplication
    {
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            // CreateRibbonTab throws when the tab already exists, so the empty catch lets startup
            // go on and reuse the existing tab.
            string tabName = CreateTelbeLixTab(application);
            // The assembly's own location is given to each button so Revit loads the command
            // classes from this DLL; the class names are plain strings, so renaming a command
            // class means editing them too.
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;

            PushButtonData colorElements = new PushButtonData("ColorElements", "Colorir\nElementos", path, "ColorStruct.Commands.ColorStructuralElements");
            PushButtonData deleteInView = new PushButtonData("DeleteInView", "Deletar Filtros na Vista", path, "ColorStruct.Commands.DeleteFiltersInActiveView");
            PushButtonData deleteInProject = new PushButtonData("DeleteInProject", "Deletar Todos os Filtros", path, "ColorStruct.Commands.DeleteAllFiltersInProject");

            RibbonPanel ribbonPanel = CreateAppRibbonPanel(application, tabName, "ColorStruct");

            PushButton colorElementsButton = ribbonPanel.AddItem(colorElements) as PushButton;
            colorElementsButton.LargeImage = ImageToBitmapImage(Properties.Resources.ColorElementsIcon);
            colorElementsButton.ToolTip = "Adiciona um filtro de cor para cada elemento estrutural\nna vista e cria uma legenda em uma drafting view.";

            // The same bitmap is kept in a variable because it is also the pulldown's own icon
            // below.
            BitmapImage deleteInViewImage = ImageToBitmapImage(Properties.Resources.DeleteFilterInViewIcon);
            deleteInView.LargeImage = deleteInViewImage;
            deleteInView.ToolTip = "Deleta os filtros e a legenda ColorStruct de uma vista.";
            deleteInProject.LargeImage = ImageToBitmapImage(Properties.Resources.DeleteFilterInProjectIcon);
            deleteInProject.ToolTip = "Deleta os filtros e as legendas ColorStruct de todo projeto.";

            var deleteFiltersDropDown = new PulldownButtonData("DropDownButton", "Deletar\nFiltros");
            var deleteFilters = ribbonPanel.AddItem(deleteFiltersDropDown) as PulldownButton;
            deleteFilters.LargeImage = deleteInViewImage;
            deleteFilters.ToolTip = "Deleta os filtros ColorStruct criados.";
            // The image and tooltip must already be set on each data object before it is added
            // here.
            deleteFilters.AddPushButton(deleteInView);
            deleteFilters.AddPushButton(deleteInProject);

            return Result.Succeeded;
        }

        private string CreateTelbeLixTab(UIControlledApplication application)
        {
            string tabName = "telbeLix";
            try
            {
                application.CreateRibbonTab(tabName);
            }
            catch
            {

            }
            return tabName;
        }

        private Autodesk.Revit.UI.RibbonPanel CreateAppRibbonPanel(
    Autodesk.Revit.UI.UIControlledApplication application, string tabName, string panelName)
        {
            // Stays null if no panel named panelName is found on the tab after the creation
            // attempt.
            Autodesk.Revit.UI.RibbonPanel ribbonPanel = null;
            try
            {
                // Creation throws when the panel already exists; the result is discarded and the
                // panel is looked up by name below, so new and existing panels follow one path.
                Autodesk.Revit.UI.RibbonPanel MainPanel = application.CreateRibbonPanel(tabName, panelName);
            }
            catch { }

            var listOfPanels = application.GetRibbonPanels(tabName);
            // The loop does not break, so if several panels share the name, the last match is
            // returned.
            foreach (Autodesk.Revit.UI.RibbonPanel panel in listOfPanels)
            {
                if (panel.Name == panelName)
                {
                    ribbonPanel = panel;
                }
            }

            return ribbonPanel;
        }
        private BitmapImage ImageToBitmapImage(Image img)
        {
            using (var memory = new MemoryStream())
            {
                // The image is re-encoded as PNG so the WPF decoder can read it from the stream.
                img.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                // OnLoad makes EndInit decode the whole image at once, so the bitmap stays usable
                // after the using block disposes the stream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                return bitmapImage;
            }
        }
    }
}
