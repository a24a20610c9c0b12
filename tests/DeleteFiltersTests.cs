/*
 * Tests for the two commands that remove the coloring filters. Each test first colors both floor
 * plans through Project, runs a delete command on a chosen active view, and then checks the
 * filters, legends and active view that remain.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorStruct.Auxiliar;
using ColorStruct.Commands;
using Xunit;

namespace ColorStruct.Tests
{
    public class DeleteFiltersTests
    {
        /// <summary>
        /// Running the color command on each level gives both views their own filters and legend,
        /// so a delete can be checked against an untouched view.
        /// </summary>
        static Project ColouredProject()
        {
            Project project = new Project();
            project.Run(new ColorStructuralElements(), project.Level1);
            project.Run(new ColorStructuralElements(), project.Level2);
            return project;
        }

        static void AssertLevel1ClearedAndLevel2Kept(Project project)
        {
            Assert.Equal(project.Level1.Id, project.Doc.ActiveView.Id);
            Assert.Empty(project.Level1.GetFilters());
            // Level 2 shows three types. FilterNames sorts by filter name, so the types come back
            // sorted: "C 30x30", "C 40x40", "W12x26".
            Assert.Equal(new[] { "C 30x30", "C 40x40", "W12x26" }, project.FilterNames(project.Level2).Select(Filter.GetTypeName));
            View legend = Assert.Single(project.Legends);
            Assert.Same(project.LegendOf(project.Level2), legend);
            // The remaining legend holds one text note and one filled region for each of the three
            // Level 2 types.
            Assert.Equal(3, project.In<TextNote>(legend).Count);
            Assert.Equal(3, project.In<FilledRegion>(legend).Count);
        }

        [Fact]
        public void DeleteInActiveViewClearsItAndItsLegendAndKeepsTheOtherView()
        {
            Project project = ColouredProject();

            Assert.Equal(Result.Succeeded, project.Run(new DeleteFiltersInActiveView(), project.Level1));

            AssertLevel1ClearedAndLevel2Kept(project);
        }

        [Fact]
        public void DeleteInActiveViewAsFirstCommandAfterTheHostStarts()
        {
            Project project = ColouredProject();
            // Nulling these static caches makes the command run as if no earlier command had
            // filled them.
            Filter.TypesDictionary = null;
            FamilyTypes.StructuralTypesInProject = null;

            Assert.Equal(Result.Succeeded, project.Run(new DeleteFiltersInActiveView(), project.Level1));

            AssertLevel1ClearedAndLevel2Kept(project);
        }

        [Fact]
        public void DeleteInActiveViewFromALegendWorksOnTheViewItDescribes()
        {
            Project project = ColouredProject();

            // Run from the Level 1 legend, the command acts on Level 1 and leaves Level 1 as the
            // active view.
            Assert.Equal(Result.Succeeded, project.Run(new DeleteFiltersInActiveView(), project.LegendOf(project.Level1)));

            AssertLevel1ClearedAndLevel2Kept(project);
        }

        [Fact]
        public void DeleteInActiveViewRefusesOtherViewTypesAndViewsWithoutFilters()
        {
            Project project = ColouredProject();

            // A schedule is rejected by its view type. The new Level 3 plan has no filters. Both
            // failures leave the two legends in place.
            Assert.Equal(Result.Failed, project.Run(new DeleteFiltersInActiveView(), new View(project.Doc, "Schedule", ViewType.Schedule)));
            Assert.Equal("Erro: Vista inválida.", project.Output.Trim());

            Assert.Equal(Result.Failed, project.Run(new DeleteFiltersInActiveView(), new View(project.Doc, "Level 3", ViewType.FloorPlan)));
            Assert.Equal("Erro: A vista atual não possui filtros ColorStruct.", project.Output.Trim());
            Assert.Equal(2, project.Legends.Count);
        }

        [Fact]
        public void DeleteAllFromALegendRemovesEveryFilterAndLegend()
        {
            Project project = ColouredProject();

            Assert.Equal(Result.Succeeded, project.Run(new DeleteAllFiltersInProject(), project.LegendOf(project.Level2)));

            // Deleting the active legend leaves the view it described active.
            Assert.Equal(project.Level2.Id, project.Doc.ActiveView.Id);
            Assert.Empty(project.Filters);
            Assert.Empty(project.Legends);
            Assert.All(new FilteredElementCollector(project.Doc).OfClass(typeof(View)).Cast<View>(), view => Assert.Empty(view.GetFilters()));
            Assert.Empty(new FilteredElementCollector(project.Doc).OfClass(typeof(TextNote)));
        }
    }
}
