// A stand-in of the host program's API (Autodesk.Revit.DB): the document, its elements, ids,
// parameters, collectors and transactions, with only the members that the add-in calls and the
// few that a host needs to build a project. It is not the host's own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        OST_DetailComponents = -10, OST_StructuralFraming, OST_StructuralColumns, OST_Views
    }

    public enum BuiltInParameter
    {
        ALL_MODEL_TYPE_NAME = -100, ALL_MODEL_INSTANCE_COMMENTS, VIEWER_TITLE,
        TEXT_STYLE_BOLD, LEADER_OFFSET_SHEET, TXT_BORDER_WIDTH, LEGEND_COMPONENT, TEXT_SIZE, TEXT_FONT,
        TEXT_STYLE_ITALIC, TEXT_STYLE_UNDERLINE, TEXT_STYLE_STRIKEOUT, TEXT_BOX_VISIBILITY, TEXT_TAB_SIZE,
        TEXT_WIDTH_SCALE, FILLED_REGION_CLOSE_GAPS_IN_HIDDEN_LINE_VIEWS, FILLED_REGION_MASKING,
        FILL_PATTERN_BACKGROUND, FILL_PATTERN_COLOR, LINE_WEIGHT, FILL_PATTERN, HIDE_AT_DISTANCE_PARAM
    }

    /// <summary>
    /// A value: two ids are equal when their integers are.
    /// </summary>
    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) : this((int)category) { }
        public ElementId(BuiltInParameter parameter) : this((int)parameter) { }

        public int IntegerValue { get; }

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class ElementSet
    {
    }

    public class Document
    {
        private readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        private int lastId;

        /// <summary>
        /// A new project holds what the add-in looks up in it: a solid fill pattern, a text note
        /// type, a filled region type and the drafting view family type.
        /// </summary>
        public Document()
        {
            new FillPatternElement(this, "Solid fill", new FillPattern(true));
            new TextNoteType(this, "Arial 2.5mm");
            new FilledRegionType(this, "Solid Black");
            new ViewFamilyType(this, "Drafting View", ViewFamily.Drafting);
        }

        /// <summary>
        /// One state with UIDocument.ActiveView, which sets it.
        /// </summary>
        public View ActiveView { get; internal set; }

        internal List<Element> Elements => elements.Values.ToList();

        internal ElementId Add(Element element)
        {
            elements.Add(++lastId, element);
            return new ElementId(lastId);
        }

        public Element GetElement(ElementId id)
        {
            return id != null && elements.TryGetValue(id.IntegerValue, out Element element) ? element : null;
        }

        /// <summary>
        /// A deleted filter leaves every view that has it, and a deleted view takes the elements
        /// it owns with it.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            if (GetElement(elementId) == null) throw new ArgumentException("The element " + elementId + " is not in the document.");
            elements.Remove(elementId.IntegerValue);
            List<ElementId> deleted = new List<ElementId> { elementId };
            foreach (Element element in Elements)
            {
                if (element is View view) view.RemoveFilter(elementId);
                if (element.OwnerViewId == elementId) deleted.AddRange(Delete(element.Id));
            }
            return deleted;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            return elementIds.SelectMany(id => Delete(id)).ToList();
        }
    }

    public class Element
    {
        private Dictionary<BuiltInParameter, Parameter> parameters;

        protected Element(Document document)
        {
            Document = document;
            Register();
        }

        internal Element(Document document, ElementId ownerViewId) : this(document)
        {
            OwnerViewId = ownerViewId;
        }

        public Document Document { get; }
        public ElementId Id { get; private set; }
        public string Name { get; set; }
        public ElementId OwnerViewId { get; } = ElementId.InvalidElementId;
        internal BuiltInCategory? Category { get; set; }

        public virtual ElementId GetTypeId() => ElementId.InvalidElementId;

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            if (!parameters.TryGetValue(parameterId, out Parameter parameter))
            {
                parameter = parameters[parameterId] = new Parameter();
            }
            return parameter;
        }

        /// <summary>
        /// The placed elements that a view shows, and the elements it owns.
        /// </summary>
        internal virtual bool IsShownIn(ElementId viewId) => OwnerViewId == viewId;

        private protected void Register()
        {
            parameters = new Dictionary<BuiltInParameter, Parameter>();
            Id = Document.Add(this);
        }
    }

    public class ElementType : Element
    {
        protected ElementType(Document document, string name) : base(document)
        {
            Name = name;
        }

        public ElementType Duplicate(string name)
        {
            ElementType copy = (ElementType)MemberwiseClone();
            copy.Name = name;
            copy.Register();
            return copy;
        }
    }

    public class Parameter
    {
        private object value;

        public bool Set(int value) { this.value = value; return true; }
        public bool Set(double value) { this.value = value; return true; }
        public bool Set(string value) { this.value = value; return true; }

        public string AsString() => value as string;
    }

    /// <summary>
    /// Over a document, or over a view (the placed elements that it shows and the elements it
    /// owns), in the order the elements were made.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            elements = document.Elements;
        }

        public FilteredElementCollector(Document document, ElementId viewId)
        {
            elements = document.Elements.Where(element => element.IsShownIn(viewId));
        }

        public FilteredElementCollector OfClass(Type type)
        {
            elements = elements.Where(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            elements = elements.Where(element => element.Category == category);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            elements = elements.Where(element => !(element is ElementType));
            return this;
        }

        public IList<Element> ToElements() => elements.ToList();
        public ICollection<ElementId> ToElementIds() => elements.Select(element => element.Id).ToList();
        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Transaction : IDisposable
    {
        public Transaction(Document document, string name) { }

        public void Start() { }
        public void Commit() { }
        public void Dispose() { }
    }
}
