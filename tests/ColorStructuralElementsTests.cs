/*
 * Exercises the ColorStructuralElements command on a fresh test project with two floor plans and
 * beam and column types placed in them. Each test checks the filters the command makes or reuses,
 * the colours it sets in a view, and the drafting legend it draws for that view. Runs go through
 * Project, sometimes with a view given explicitly, and one test reads the static
 * Filter.TypesDictionary after a run. One test calls AssociatedColor.CreateNewColors directly to
 * check hue spacing, and the last test checks both failure messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorStruct.Auxiliar;
using ColorStruct.Commands;
using ColorStruct.Standard;
using Xunit;

namespace ColorStruct.Tests
{
    public class ColorStructuralElementsTests
    {
        [Fact]
        public void FirstRunGivesEachTypeAFilterAndColoursAndLegendsTheActiveView()
        {
            Project project = new Project();
            // A view that takes no filters is passed over, not read.
            new View(project.Doc, "Schedule", ViewType.Schedule);

            Assert.Equal(Result.Succeeded, project.Run(new ColorStructuralElements()));

            List<string> names = project.Filters.Select(filter => filter.Name).ToList();
            Assert.Equal(4, names.Count);
            foreach (string type in new[] { "W10x12", "C 30x30", "W12x26", "C 40x40" })
            {
                Assert.Matches("^telbeLix_" + type + "_#HEX[0-9A-F]{6}$", project.FilterOf(type));
            }
            // The last six characters of each name are its hex colour, and all four differ.
            Assert.Equal(4, names.Select(name => name.Substring(name.Length - 6)).Distinct().Count());

            // Level 1 shows only W10x12 and C 30x30, and its filters come in type-name order.
            // Level 2 gets no filters because only the active view is coloured.
            List<string> level1Filters = new[] { project.FilterOf("C 30x30"), project.FilterOf("W10x12") }.ToList();
            Assert.Equal(level1Filters, project.FilterNames(project.Level1));
            Assert.Empty(project.FilterNames(project.Level2));
            foreach (ElementId filterId in project.Level1.GetFilters())
            {
                Color color = project.Level1.GetFilterOverrides(filterId).SurfaceForegroundPatternColor;
                // The surface colour's RGB, written as two upper-case hex digits per channel,
                // equals the tail of the filter name.
                Assert.EndsWith($"{color.Red:X2}{color.Green:X2}{color.Blue:X2}", project.Doc.GetElement(filterId).Name);
            }

            View legend = Assert.Single(project.Legends);
            // The legend is named from the view's name and integer id. It carries the same
            // filters, with one box and one text per type.
            Assert.Equal("iC_Level 1_Id_" + project.Level1.Id.IntegerValue, legend.Name);
            Assert.Equal(level1Filters, project.FilterNames(legend));
            Assert.Equal(2, project.In<FilledRegion>(legend).Count);
            Assert.Equal(new[] { "C 30x30", "W10x12" }, project.In<TextNote>(legend).Select(text => text.Text).OrderBy(x => x));
        }

        [Fact]
        public void SecondRunReadsTheFiltersBackAndRedrawsTheFirstLegend()
        {
            Project project = new Project();
            project.Run(new ColorStructuralElements());
            List<string> firstNames = project.Filters.Select(filter => filter.Name).ToList();

            // The filter names match the first run's, so the existing filters are read back rather
            // than made again.
            Assert.Equal(Result.Succeeded, project.Run(new ColorStructuralElements(), project.Level2));

            Assert.Equal(firstNames, project.Filters.Select(filter => filter.Name));
            // After the run, TypesDictionary holds all four types, each with a colour rebuilt from
            // the hex in its filter name.
            Assert.Equal(4, Filter.TypesDictionary.Count);
            foreach (KeyValuePair<string, Filter> entry in Filter.TypesDictionary)
            {
                string name = project.FilterOf(entry.Key);
                Assert.Equal(entry.Key, entry.Value.TypeName);
                Assert.Equal("#" + name.Substring(name.Length - 6), entry.Value.AssociatedColor.HexName);
            }
            // GetTypeName takes the type back out of a filter name. Level 2 shows three types,
            // listed in sorted order.
            Assert.Equal(new[] { "C 30x30", "C 40x40", "W12x26" }, project.FilterNames(project.Level2).Select(Filter.GetTypeName));
            Assert.Equal(2, project.Legends.Count);
            // Level 1's legend still holds two texts and two boxes after the second run, not four.
            Assert.Equal(2, project.In<TextNote>(project.LegendOf(project.Level1)).Count);
            Assert.Equal(2, project.In<FilledRegion>(project.LegendOf(project.Level1)).Count);
            Assert.Equal(3, project.In<TextNote>(project.LegendOf(project.Level2)).Count);
        }

        [Fact]
        public void TypeNoLongerPlacedLosesItsFilterOnTheNextRun()
        {
            Project project = new Project();
            project.Run(new ColorStructuralElements());
            // Deleting both W10x12 beams leaves that type placed nowhere.
            project.Doc.Delete(project.BeamsW10.Select(beam => beam.Id).ToList());

            Assert.Equal(Result.Succeeded, project.Run(new ColorStructuralElements()));

            Assert.DoesNotContain(project.Filters, filter => filter.Name.StartsWith("telbeLix_W10x12_"));
            Assert.Equal(3, project.Filters.Count);
            Assert.Equal(new[] { project.FilterOf("C 30x30") }, project.FilterNames(project.Level1));
            Assert.Equal(new[] { "C 30x30" }, project.In<TextNote>(project.LegendOf(project.Level1)).Select(text => text.Text));
        }

        [Fact]
        public void LegendStacksOneBoxAndOneTextATypeTaggedWithTheTypeName()
        {
            Project project = new Project();
            project.Run(new ColorStructuralElements(), project.Level2);
            View legend = project.LegendOf(project.Level2);

            List<FilledRegion> boxes = project.In<FilledRegion>(legend);
            List<TextNote> texts = project.In<TextNote>(legend);
            Assert.Equal(3, boxes.Count);
            for (int i = 0; i < 3; i++)
            {
                // Box i starts at y = i times the spacing and is a 1.564 square from x = 0. Its
                // text sits at x = 2.027 and 1.357 above the box's base, so for i = 2 the text is
                // at 2 times the spacing plus 1.357.
                double y = i * LegendItem.VerticalDistanceBetweenBoxes;
                CurveLoop loop = Assert.Single(boxes[i].GetBoundaries());
                Assert.Equal(new[] { (0, y), (1.564, y), (1.564, y + 1.564), (0, y + 1.564) },
                    loop.Select(line => (line.GetEndPoint(0).X, line.GetEndPoint(0).Y)));
                // The fourth side ends where the first side starts, which closes the loop.
                Assert.Equal(loop[3].GetEndPoint(1).Y, loop[0].GetEndPoint(0).Y);
                // Each box's comments parameter holds its type's name, pairing box i with text i.
                Assert.Equal(texts[i].Text, boxes[i].get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString());
                Assert.Equal(2.027, texts[i].Coord.X, 9);
                Assert.Equal(y + 1.357, texts[i].Coord.Y, 9);
                Assert.Equal(LegendItem.telbeLixFilledRegionFamilyName, project.Doc.GetElement(boxes[i].GetTypeId()).Name);
                Assert.Equal(LegendItem.telbeLixTextFamilyName, project.Doc.GetElement(texts[i].GetTypeId()).Name);
            }
        }

        [Fact]
        public void NewHuesSplitTheWidestGapBetweenZero360AndTheHuesInUse()
        {
            Project project = new Project();
            DocInfo.Init(project.Data);

            // Saturation and value are drawn at random, and rounding them to bytes moves the hue by
            // less than a degree.
            List<AssociatedColor> colors = AssociatedColor.CreateNewColors(new Dictionary<string, Filter>(), 4);
            // With no hues in use, each new hue halves the widest gap. The range 0 to 360 gives
            // 180, then 0 to 180 gives 90 ahead of 270, then the first 90-wide gap gives 45.
            double[] expected = { 180, 90, 270, 45 };
            for (int i = 0; i < 4; i++) Assert.InRange(colors[i].HSVColor[0], expected[i] - 1, expected[i] + 1);

            // Pure green has hue 120, which splits the range into 0 to 120 and 120 to 360. The
            // wider gap's midpoint is 240.
            Dictionary<string, Filter> inUse = new Dictionary<string, Filter> { ["A"] = new Filter("A", new AssociatedColor("#00FF00")) };
            Assert.InRange(AssociatedColor.CreateNewColors(inUse, 1)[0].HSVColor[0], 239, 241);
        }

        [Fact]
        public void ViewOrProjectWithoutBeamsOrColumnsFails()
        {
            Project project = new Project();
            // This plan has nothing placed in it.
            View empty = new View(project.Doc, "Level 3", ViewType.FloorPlan);

            Assert.Equal(Result.Failed, project.Run(new ColorStructuralElements(), empty));
            Assert.Equal("Erro: Não há tipos de viga ou coluna na vista atual.", project.Output.Trim());

            Project bare = new Project();
            // Removing every placed instance leaves no beam or column in the project. That gives
            // the project-wide message and no filters.
            foreach (ElementId id in new FilteredElementCollector(bare.Doc).OfClass(typeof(FamilyInstance)).ToElementIds()) bare.Doc.Delete(id);
            Assert.Equal(Result.Failed, bare.Run(new ColorStructuralElements()));
            Assert.Equal("Erro: Não há tipos de viga ou coluna carregados no projeto.", bare.Output.Trim());
            Assert.Empty(bare.Filters);
        }
    }
}
