using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorStruct.Commands;

namespace ColorStruct.Example
{
    /// <summary>
    /// Plays the host's part on the stand-in of its API: makes a project with two floor plans,
    /// runs the add-in's commands as its ribbon buttons do, and prints what each leaves behind.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Document doc = new Document();
            View level1 = new View(doc, "Level 1", ViewType.FloorPlan);
            View level2 = new View(doc, "Level 2", ViewType.FloorPlan);
            FamilySymbol beamW10 = new FamilySymbol(doc, "W10x12", BuiltInCategory.OST_StructuralFraming);
            FamilySymbol beamW12 = new FamilySymbol(doc, "W12x26", BuiltInCategory.OST_StructuralFraming);
            FamilySymbol column30 = new FamilySymbol(doc, "C 30x30", BuiltInCategory.OST_StructuralColumns);
            FamilySymbol column40 = new FamilySymbol(doc, "C 40x40", BuiltInCategory.OST_StructuralColumns);
            new FamilyInstance(beamW10, level1);
            new FamilyInstance(beamW10, level1);
            // The 30x30 column is shown in both plans, so the Level 1 run and the Level 2 run both
            // see its type.
            new FamilyInstance(column30, level1, level2);
            new FamilyInstance(beamW12, level2);
            new FamilyInstance(column40, level2);

            UIDocument uiDoc = new UIDocument(doc);
            // The commands reach the document only through this chain of command data, application
            // and active UIDocument.
            ExternalCommandData commandData = new ExternalCommandData(new UIApplication(uiDoc));

            // Setting the UIDocument's active view also sets the document's active view and marks
            // the view open. Each command works on whichever view is active when it runs.
            uiDoc.ActiveView = level1;
            Run(new ColorStructuralElements(), commandData);
            uiDoc.ActiveView = level2;
            Run(new ColorStructuralElements(), commandData);
            uiDoc.ActiveView = level1;
            Run(new DeleteFiltersInActiveView(), commandData);
            Run(new DeleteAllFiltersInProject(), commandData);
        }

        static void Run(IExternalCommand command, ExternalCommandData commandData)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;
            Console.WriteLine("== " + command.GetType().Name + " on " + doc.ActiveView.Name);
            string message = "";
            Result result = command.Execute(commandData, ref message, new ElementSet());
            Console.WriteLine("Result: " + result + " " + message);

            string[] filters = new FilteredElementCollector(doc).OfClass(typeof(ParameterFilterElement)).Select(x => x.Name).ToArray();
            Console.WriteLine("Filters: " + string.Join(", ", filters));
            // The views listed include any drafting views that the commands add, so those views
            // and the text notes in them are printed too.
            foreach (View view in new FilteredElementCollector(doc).OfClass(typeof(View)))
            {
                Console.WriteLine("  " + view.ViewType + " \"" + view.Name + "\": " + string.Join(", ", view.GetFilters().Select(id => Describe(doc, view, id))));
                foreach (TextNote text in new FilteredElementCollector(doc, view.Id).OfClass(typeof(TextNote)))
                {
                    Console.WriteLine("    text \"" + text.Text + "\" at (" + text.Coord.X + ", " + text.Coord.Y + ")");
                }
            }
            Console.WriteLine();
        }

        static string Describe(Document doc, View view, ElementId filterId)
        {
            Color color = view.GetFilterOverrides(filterId).SurfaceForegroundPatternColor;
            return doc.GetElement(filterId).Name + " (" + color.Red + "," + color.Green + "," + color.Blue + ")";
        }
    }
}
