/*
 * Holds static Revit handles for the current command; every command calls Init first, and other
 * classes then read Doc and ActiveView from here, so the values are those captured at the last
 * Init.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ColorStruct.Standard
{
    public static class DocInfo
    {
        public static UIApplication UIApp { get; private set; }
        public static UIDocument UIDoc { get; private set; }
        public static Document Doc { get; private set; }
        public static View ActiveView { get; private set; }

        public static void Init(ExternalCommandData commandData)
        {
            UIApp = commandData.Application;
            UIDoc = UIApp.ActiveUIDocument;
            Doc = UIDoc.Document;
            ActiveView = Doc.ActiveView;
        }
    }
}
