using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

// The add-in keeps its state in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ColorStruct.Tests
{
    /// <summary>
    /// The host's part: a project on the stand-in with two floor plans. Level 1 shows W10x12 twice
    /// and C 30x30, Level 2 shows W12x26, C 30x30 and C 40x40.
    /// </summary>
    class Project
    {
        public readonly Document Doc = new Document();
        public readonly View Level1, Level2;
        public readonly FamilyInstance[] BeamsW10;
        public readonly UIDocument UIDoc;
        public string Output = "";

        public Project()
        {
            Level1 = new View(Doc, "Level 1", ViewType.FloorPlan);
            Level2 = new View(Doc, "Level 2", ViewType.FloorPlan);
            FamilySymbol beamW10 = new FamilySymbol(Doc, "W10x12", BuiltInCategory.OST_StructuralFraming);
            FamilySymbol column30 = new FamilySymbol(Doc, "C 30x30", BuiltInCategory.OST_StructuralColumns);
            BeamsW10 = new[] { new FamilyInstance(beamW10, Level1), new FamilyInstance(beamW10, Level1) };
            new FamilyInstance(column30, Level1, Level2);
            new FamilyInstance(new FamilySymbol(Doc, "W12x26", BuiltInCategory.OST_StructuralFraming), Level2);
            new FamilyInstance(new FamilySymbol(Doc, "C 40x40", BuiltInCategory.OST_StructuralColumns), Level2);
            UIDoc = new UIDocument(Doc) { ActiveView = Level1 };
        }

        public ExternalCommandData Data => new ExternalCommandData(new UIApplication(UIDoc));

        /// <summary>
        /// Runs a command as its ribbon button does, on the view given, keeping what its dialogs print.
        /// </summary>
        public Result Run(IExternalCommand command, View activeView = null)
        {
            if (activeView != null) UIDoc.ActiveView = activeView;
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                string message = "";
                return command.Execute(Data, ref message, new ElementSet());
            }
            finally
            {
                Console.SetOut(console);
                Output = output.ToString();
            }
        }

        public List<ParameterFilterElement> Filters =>
            new FilteredElementCollector(Doc).OfClass(typeof(ParameterFilterElement)).Cast<ParameterFilterElement>().ToList();

        public List<View> Legends =>
            new FilteredElementCollector(Doc).OfClass(typeof(ViewDrafting)).Cast<View>().ToList();

        public View LegendOf(View view) => Legends.Single(legend => legend.Name == "iC_" + view.Name + "_Id_" + view.Id);

        public List<string> FilterNames(View view) => view.GetFilters().Select(id => Doc.GetElement(id).Name).OrderBy(x => x).ToList();

        public List<T> In<T>(View view) => new FilteredElementCollector(Doc, view.Id).OfClass(typeof(T)).Cast<T>().ToList();

        public string FilterOf(string typeName) => Filters.Single(filter => filter.Name.StartsWith("telbeLix_" + typeName + "_#HEX")).Name;
    }
}
