/*
 * Keeps one Revit parameter filter per structural family type name, each tagged with its own
 * colour, and keeps those filters in step with the project.
 * CreateDictionaryStructureForTypesFilter drives the process. It refreshes
 * FamilyTypes.StructuralTypesInProject and rebuilds the static TypesDictionary by parsing the
 * names of filters already in the document. It then deletes filters whose type name no longer
 * matches any project type, and adds a Filter and a ParameterFilterElement for each new type. Each
 * filter name is brandPrefix, then the type name, then the colour's CompleteName, and GetTypeName
 * and GetHexColor read those parts back. Steps that create or delete elements change DocInfo.Doc,
 * so Revit needs an open transaction around them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorStruct.Standard;

namespace ColorStruct.Auxiliar
{
    /// <summary>
    /// One colour-coded filter: the type name it matches, its colour, the Revit element once
    /// created, and the categories it applies to.
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// Marks the filters this code owns; GetTypeName skips brandPrefix.Length characters to
        /// reach the type name.
        /// </summary>
        public const string brandPrefix = "telbeLix_";
        public string TypeName { get; }
        public string CompleteName { get; }
        public ParameterFilterElement RevitFilter { get; set; }
        public AssociatedColor AssociatedColor { get; set; }
        /// <summary>
        /// The filter applies to three categories: detail components (where the legend's filled
        /// regions belong), structural framing and structural columns.
        /// </summary>
        public List<ElementId> CategoryIds { get; private set; }

        /// <summary>
        /// Keyed by TypeName. GetUnusedTypes and GetNewTypes read this static field directly, not a
        /// parameter, so it must be assigned before either runs.
        /// </summary>
        public static Dictionary<string, Filter> TypesDictionary { get; set; }

        public Filter(string name, AssociatedColor associatedColor)
        {
            TypeName = name;
            AssociatedColor = associatedColor;
            // For type "W10x12" the name is brandPrefix, then "W10x12", then the colour's
            // CompleteName; GetTypeName can split it back only if that suffix is hexPrefix plus
            // six hex digits.
            CompleteName = brandPrefix + TypeName + AssociatedColor.CompleteName;
            CategoryIds = new List<ElementId>()
            {
                new ElementId(BuiltInCategory.OST_DetailComponents),
                new ElementId(BuiltInCategory.OST_StructuralFraming),
                new ElementId(BuiltInCategory.OST_StructuralColumns)
            };
        }

        public static void CreateDictionaryStructureForTypesFilter()
        {
            // Refreshed first because GetUnusedTypes and GetNewTypes both compare against this
            // list.
            FamilyTypes.StructuralTypesInProject = FamilyTypes.GetStructuralTypesInsertedInProject();
            
            // Clearing empties the old instance before the field is replaced, so any other holder
            // of that reference also sees it empty.
            if (TypesDictionary != null) TypesDictionary.Clear();
            TypesDictionary = FilterDictionaryFromFiltersAlreadyInProject();
            // With an empty dictionary there are no existing filters to prune, so the step is
            // skipped.
            if (TypesDictionary.Count != 0) DeleteUnusedFilters(TypesDictionary);
            CreateNewTypes(TypesDictionary);
        }

        private static Dictionary<string, Filter>
            FilterDictionaryFromFiltersAlreadyInProject()
        {
            // Only filters returned by Selection.GetTelbeLixFilterElements are parsed; an empty
            // result leaves an empty dictionary.
            List<ParameterFilterElement> telbeLixFilters = Selection.GetTelbeLixFilterElements();
            Dictionary<string, Filter> typesDictionary = new Dictionary<string, Filter>();
            
            if (telbeLixFilters.Count != 0) typesDictionary = RevitFiltersToTypesDictionary(telbeLixFilters);
            
            return typesDictionary;
        }

        private static Dictionary<string, Filter>
            RevitFiltersToTypesDictionary(List<ParameterFilterElement> revitFilters)
        {
            Dictionary<string, Filter> typesDictionary = new Dictionary<string, Filter>();

            foreach (ParameterFilterElement revitFilter in revitFilters)
            {
                AddRevitFilterToTypesDictionary(revitFilter, typesDictionary);
            }

            return typesDictionary;
        }

        private static void AddRevitFilterToTypesDictionary(ParameterFilterElement revitFilter,
            Dictionary<string, Filter> typesDictionary)
        {
            string completeName = revitFilter.Name;
            
            string typeName = GetTypeName(completeName);
            string hexColor = GetHexColor(completeName);
            AssociatedColor associatedColor = new AssociatedColor(hexColor);
            Filter filter = new Filter(typeName, associatedColor);
            filter.RevitFilter = revitFilter;

            // Add throws ArgumentException if two existing filters parse to the same type name.
            typesDictionary.Add(typeName, filter);
        }

        /// <summary>
        /// Takes the last six characters as hex digits, e.g. "telbeLix_W10x12" + a suffix ending
        /// "FF8800" gives "#FF8800".
        /// </summary>
        private static string GetHexColor(string completeName)
        {
            // The name must have at least six characters or Substring throws.
            int hexIndex = completeName.Length - 6;
            string hexColor = "#" + completeName.Substring(hexIndex, 6);
            return hexColor;
        }

        public static string GetTypeName(string completeName)
        {
            // Worked case: for type "W10x12" the complete name is brandPrefix.Length + 6 +
            // hexPrefix.Length + 6 characters long, so typeLength comes out as 6 and
            // Substring(brandPrefix.Length, 6) returns "W10x12".
            int typeIndex = brandPrefix.Length;
            int typeIndexF = AssociatedColor.hexPrefix.Length + 6;
            int typeLength = completeName.Length - brandPrefix.Length - typeIndexF;
            string typeName = completeName.Substring(typeIndex, typeLength);
            return typeName;
        }
        
        /// <summary>
        /// The unused keys are computed from the static TypesDictionary rather than from this
        /// argument, so callers pass that same dictionary.
        /// </summary>
        public static void DeleteUnusedFilters(Dictionary<string,Filter> typesDictionary)
        {
            // ToList has already materialised the key list, so removing entries inside the loop
            // does not break enumeration.
            List<string> unusedTypes = GetUnusedTypes();
            
            foreach (string type in unusedTypes)
            {
                DeleteFilterFromProject(typesDictionary[type]);
                typesDictionary.Remove(type);
            }
        }
        
        private static List<string> GetUnusedTypes()
        {
            List<Element> structuralTypesInProject = FamilyTypes.StructuralTypesInProject;
            Dictionary<string, Filter>.KeyCollection dictKeys = TypesDictionary.Keys;
            // A key is unused when no project type has exactly that Name; for example, keys
            // {"A","B"} with project types "B" and "C" give ["A"].
            List<string> unusedTypes = dictKeys.Where(i => structuralTypesInProject.All(j => j.Name != i)).ToList();
            return unusedTypes;
        }
        
        private static void DeleteFilterFromProject(Filter filter)
        {
            ElementId unusedFilterId = filter.RevitFilter.Id;
            DocInfo.Doc.Delete(unusedFilterId);
        }

        /// <summary>
        /// Adds every new Filter to the dictionary first and creates their Revit filters
        /// afterwards; CreateNewColors gets the dictionary and the count, and newColors[i] goes to
        /// distinctNewTypes[i].
        /// </summary>
        private static void CreateNewTypes(Dictionary<string, Filter> structuralTypesDictionary)
        {
            List<Element> newTypes = GetNewTypes();

            if (newTypes.Count != 0)
            {
                // A repeated name would make the Add below throw on the duplicate key;
                // ElementNameComparer decides which elements are dropped as duplicates.
                List<Element> distinctNewTypes = newTypes.Distinct(new ElementNameComparer()).ToList();
                List<AssociatedColor> newColors = AssociatedColor.CreateNewColors(structuralTypesDictionary, distinctNewTypes.Count);

                for (int i = 0; i < distinctNewTypes.Count; i++)
                {
                    string newFilterName = distinctNewTypes[i].Name;
                    AssociatedColor newFilterColor = newColors[i];
                    Filter newFilter = new Filter(newFilterName, newFilterColor);
                    structuralTypesDictionary.Add(newFilterName, newFilter);
                }

                foreach (Element newType in distinctNewTypes)
                {
                    Filter filter = structuralTypesDictionary[newType.Name];
                    ParameterFilterElement revitFilterFromFilter = CreateRevitFilterFromFilter(filter);
                    filter.RevitFilter = revitFilterFromFilter;
                }
            }
        }

        private static List<Element> GetNewTypes()
        {
            // With an empty dictionary every project type counts as new, and the project list
            // itself is returned, not a copy.
            List<Element> newTypes = FamilyTypes.StructuralTypesInProject;
            
            if (TypesDictionary.Count != 0)
            {
                newTypes = FamilyTypes.StructuralTypesInProject.Where(type => !TypesDictionary.ContainsKey(type.Name)).ToList();
            }
            
            return newTypes;
        }
        
        private static ParameterFilterElement CreateRevitFilterFromFilter(Filter filter)
        {
            // An element matches when its type name or its instance Comments equals TypeName; the
            // Comments branch matches the legend's filled regions, whose Comments LegendItem sets
            // to the same TypeName.
            ElementParameterFilter elementParameterFilter1 = CreateElementParameterFilter(filter.TypeName, BuiltInParameter.ALL_MODEL_TYPE_NAME);
            ElementParameterFilter elementParameterFilter2 =
                CreateElementParameterFilter(filter.TypeName, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
            LogicalOrFilter logicalOrFilter = new LogicalOrFilter(elementParameterFilter1, elementParameterFilter2);

            // Named with CompleteName so the next sync can parse the type and colour back out of
            // it.
            ParameterFilterElement revitFilter = ParameterFilterElement.Create(DocInfo.Doc, filter.CompleteName, filter.CategoryIds, logicalOrFilter);
            
            return revitFilter;
        }

        private static ElementParameterFilter CreateElementParameterFilter(string comparedString, BuiltInParameter parameter)
        {
            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(parameter));
            FilterStringRuleEvaluator evaluator = new FilterStringEquals();
            // The final true makes the comparison case-sensitive, so "w10x12" does not match
            // "W10x12".
            FilterRule rule = new FilterStringRule(provider, evaluator, comparedString, true);
            return new ElementParameterFilter(rule);
        }

        public static void DeleteAllTelbeLixFiltersInProject()
        {
            // Removes every filter Selection reports but leaves TypesDictionary as it is.
            List<ElementId> telbeLixFilterIds = Selection.GetTelbeLixFilterIds();
            DocInfo.Doc.Delete(telbeLixFilterIds);
        }
    }
}
