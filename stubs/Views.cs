// A stand-in of the host program's API (Autodesk.Revit.DB): views, the types and instances that a
// project places in them, and the legend's annotations. It is not the host's own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        FloorPlan, CeilingPlan, Elevation, ThreeD, Schedule, DrawingSheet, DraftingView, Section, AreaPlan, EngineeringPlan
    }

    public enum ViewFamily { FloorPlan, Drafting }
    public enum ViewDetailLevel { Coarse, Medium, Fine }
    public enum DisplayStyle { Wireframe, HLR, Shading }
    public enum ViewDiscipline { Architectural, Structural }

    public class View : Element
    {
        private readonly List<ElementId> filters = new List<ElementId>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> filterOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        /// <summary>
        /// Revit's View has no public constructor; views come from each kind's static Create
        /// method. This stub lets a host make a view of any type directly.
        /// </summary>
        public View(Document document, string name, ViewType viewType) : base(document)
        {
            Name = name;
            ViewType = viewType;
            Category = BuiltInCategory.OST_Views;
        }

        public ViewType ViewType { get; }
        public int Scale { get; set; }
        public ViewDetailLevel DetailLevel { get; set; }
        public DisplayStyle DisplayStyle { get; set; }
        public ViewDiscipline Discipline { get; set; }

        /// <summary>
        /// Throws for a view that takes no graphic overrides, a schedule or a sheet, as the host does.
        /// </summary>
        public ICollection<ElementId> GetFilters() =>
            AreGraphicsOverridesAllowed() ? filters.ToList() : throw new InvalidOperationException("The view does not support filters.");

        public void AddFilter(ElementId filterId)
        {
            if (filters.Contains(filterId)) throw new ArgumentException("The filter is already applied to the view.");
            filters.Add(filterId);
        }

        public void RemoveFilter(ElementId filterId)
        {
            filters.Remove(filterId);
            filterOverrides.Remove(filterId);
        }

        public bool AreGraphicsOverridesAllowed() => ViewType != ViewType.Schedule && ViewType != ViewType.DrawingSheet;

        /// <summary>
        /// Revit throws when the filter is not applied to the view. This stub stores overrides for
        /// any id.
        /// </summary>
        public void SetFilterOverrides(ElementId filterId, OverrideGraphicSettings settings) => filterOverrides[filterId] = settings;
        /// <summary>
        /// Revit returns default overrides for an applied filter that has none set. This stub
        /// throws KeyNotFoundException for any id that SetFilterOverrides never stored.
        /// </summary>
        public OverrideGraphicSettings GetFilterOverrides(ElementId filterId) => filterOverrides[filterId];
    }

    public class ViewDrafting : View
    {
        private ViewDrafting(Document document) : base(document, null, ViewType.DraftingView) { }

        /// <summary>
        /// The new view owns one element of its own from the start, the first that a collector
        /// over the view yields.
        /// </summary>
        public static ViewDrafting Create(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.Drafting)
            {
                throw new ArgumentException("The id is not of a drafting view family type.");
            }
            ViewDrafting view = new ViewDrafting(document);
            view.Name = "Drafting " + view.Id;
            new Element(document, view.Id);
            return view;
        }
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamilyType(Document document, string name, ViewFamily viewFamily) : base(document, name)
        {
            ViewFamily = viewFamily;
        }

        public ViewFamily ViewFamily { get; }
    }

    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Document document, string name, BuiltInCategory category) : base(document, name)
        {
            Category = category;
        }
    }

    /// <summary>
    /// A placed instance of a type, shown in the views given.
    /// </summary>
    public class FamilyInstance : Element
    {
        private readonly List<ElementId> viewIds;

        public FamilyInstance(FamilySymbol symbol, params View[] shownIn) : base(symbol.Document)
        {
            Symbol = symbol;
            Name = symbol.Name;
            Category = symbol.Category;
            viewIds = shownIn.Select(view => view.Id).ToList();
        }

        public FamilySymbol Symbol { get; }

        public override ElementId GetTypeId() => Symbol.Id;
        internal override bool IsShownIn(ElementId viewId) => base.IsShownIn(viewId) || viewIds.Contains(viewId);
    }

    public class FillPattern
    {
        public FillPattern(bool isSolidFill) { IsSolidFill = isSolidFill; }

        public bool IsSolidFill { get; }
    }

    public class FillPatternElement : Element
    {
        private readonly FillPattern fillPattern;

        public FillPatternElement(Document document, string name, FillPattern fillPattern) : base(document)
        {
            Name = name;
            this.fillPattern = fillPattern;
        }

        public FillPattern GetFillPattern() => fillPattern;
    }

    public class TextNoteType : ElementType
    {
        public TextNoteType(Document document, string name) : base(document, name) { }
    }

    public class FilledRegionType : ElementType
    {
        public FilledRegionType(Document document, string name) : base(document, name) { }
    }

    public class TextNoteOptions
    {
        public ElementId TypeId { get; set; }
    }

    public class TextNote : Element
    {
        private readonly ElementId typeId;

        private TextNote(Document document, ElementId viewId, ElementId typeId) : base(document, viewId)
        {
            this.typeId = typeId;
        }

        public XYZ Coord { get; private set; }
        public string Text { get; private set; }

        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, TextNoteOptions options)
        {
            return new TextNote(document, viewId, options.TypeId) { Coord = position, Text = text };
        }

        public override ElementId GetTypeId() => typeId;
    }

    public class FilledRegion : Element
    {
        private readonly ElementId typeId;
        private readonly List<CurveLoop> boundaries;

        private FilledRegion(Document document, ElementId viewId, ElementId typeId, IList<CurveLoop> boundaries) : base(document, viewId)
        {
            this.typeId = typeId;
            this.boundaries = boundaries.ToList();
            Category = BuiltInCategory.OST_DetailComponents;
        }

        /// <summary>
        /// Revit throws when the boundaries are not valid closed loops. This stub keeps whatever
        /// loops it is given.
        /// </summary>
        public static FilledRegion Create(Document document, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries)
        {
            return new FilledRegion(document, viewId, typeId, boundaries);
        }

        public IList<CurveLoop> GetBoundaries() => boundaries.ToList();
        public override ElementId GetTypeId() => typeId;
    }
}
