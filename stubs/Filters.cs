// A stand-in of the host program's API (Autodesk.Revit.DB): view filters, their rules, graphic
// overrides and geometry, keeping what they are given. It is not the host's own code.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilterElement : Element
    {
        protected FilterElement(Document document) : base(document) { }
    }

    public class ParameterFilterElement : FilterElement
    {
        private readonly List<ElementId> categories;
        private readonly ElementFilter elementFilter;

        private ParameterFilterElement(Document document, string name, ICollection<ElementId> categories, ElementFilter elementFilter) : base(document)
        {
            Name = name;
            this.categories = categories.ToList();
            this.elementFilter = elementFilter;
        }

        /// <summary>
        /// Revit's ParameterFilterElement.Create throws when the name is already used by another
        /// filter. This stub accepts duplicate names and checks neither the name nor the
        /// categories.
        /// </summary>
        public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories, ElementFilter elementFilter)
        {
            return new ParameterFilterElement(document, name, categories, elementFilter);
        }

        public ICollection<ElementId> GetCategories() => categories.ToList();
        public ElementFilter GetElementFilter() => elementFilter;
    }

    public abstract class ElementFilter
    {
    }

    public class ElementParameterFilter : ElementFilter
    {
        public ElementParameterFilter(FilterRule rule) { Rule = rule; }

        public FilterRule Rule { get; }
    }

    public class LogicalOrFilter : ElementFilter
    {
        public LogicalOrFilter(ElementFilter first, ElementFilter second) { Filters = new List<ElementFilter> { first, second }; }

        public IList<ElementFilter> Filters { get; }
    }

    public class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { Parameter = parameter; }

        public ElementId Parameter { get; }
    }

    public abstract class FilterStringRuleEvaluator
    {
    }

    public class FilterStringEquals : FilterStringRuleEvaluator
    {
    }

    public abstract class FilterRule
    {
    }

    public class FilterStringRule : FilterRule
    {
        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString, bool caseSensitive)
        {
            ValueProvider = valueProvider;
            Evaluator = evaluator;
            RuleString = ruleString;
            CaseSensitive = caseSensitive;
        }

        public ParameterValueProvider ValueProvider { get; }
        public FilterStringRuleEvaluator Evaluator { get; }
        public string RuleString { get; }
        public bool CaseSensitive { get; }
    }

    public class OverrideGraphicSettings
    {
        public Color CutBackgroundPatternColor { get; private set; }
        public Color CutForegroundPatternColor { get; private set; }
        public int CutLineWeight { get; private set; }
        public ElementId CutBackgroundPatternId { get; private set; }
        public ElementId CutForegroundPatternId { get; private set; }
        public int ProjectionLineWeight { get; private set; }
        public Color ProjectionLineColor { get; private set; }
        public Color SurfaceBackgroundPatternColor { get; private set; }
        public Color SurfaceForegroundPatternColor { get; private set; }
        public ElementId SurfaceForegroundPatternId { get; private set; }

        public OverrideGraphicSettings SetCutBackgroundPatternColor(Color color) { CutBackgroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetCutForegroundPatternColor(Color color) { CutForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetCutLineWeight(int weight) { CutLineWeight = weight; return this; }
        public OverrideGraphicSettings SetCutBackgroundPatternId(ElementId id) { CutBackgroundPatternId = id; return this; }
        public OverrideGraphicSettings SetCutForegroundPatternId(ElementId id) { CutForegroundPatternId = id; return this; }
        public OverrideGraphicSettings SetProjectionLineWeight(int weight) { ProjectionLineWeight = weight; return this; }
        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color) { SurfaceBackgroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { SurfaceForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId id) { SurfaceForegroundPatternId = id; return this; }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ Add(XYZ source) => new XYZ(X + source.X, Y + source.Y, Z + source.Z);
    }

    public abstract class Curve
    {
        private readonly XYZ[] endPoints;

        protected Curve(XYZ start, XYZ end) { endPoints = new[] { start, end }; }

        public XYZ GetEndPoint(int index) => endPoints[index];
    }

    public class Line : Curve
    {
        private Line(XYZ start, XYZ end) : base(start, end) { }

        /// <summary>
        /// Revit's Line.CreateBound throws when the two points are too close together. This stub
        /// makes a line from any two points, even equal ones.
        /// </summary>
        public static Line CreateBound(XYZ start, XYZ end) => new Line(start, end);
    }

    /// <summary>
    /// Revit's CurveLoop is not a list, and its Append throws for a curve that does not join the
    /// previous one. This stub is a List&lt;Curve&gt;, so it can be indexed and accepts curves in
    /// any order.
    /// </summary>
    public class CurveLoop : List<Curve>
    {
        public void Append(Curve curve) => Add(curve);
    }
}
