/*
 * Applies color filters to views and checks whether the active view can be colored.
 * InsertFiltersForElementsInView finds beam and column elements in a view through FamilyTypes and
 * keeps one element per name. It looks up each name's Filter in Filter.TypesDictionary, adds it to
 * the view and sets its color overrides. DeleteFiltersInView removes only the filters that
 * Selection.GetTelbeLixFilterIdsInAView reports for the view. ValidateActiveView guards work on
 * the active view and switches from a legend view to the view it describes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorStruct.Exceptions;
using ColorStruct.Standard;
using System.Collections.Generic;
using System.Linq;

namespace ColorStruct.Auxiliar
{
    public class ColorStructView
    {
        /// <param name="view"></param>
        public static List<Filter> InsertFiltersForElementsInView(View view)
        {
            List<Element> elementsInView = FamilyTypes.GetStructuralTypesInView(view);
            // Elements sharing a name yield one filter: ten beams named "V 20x50" become one
            // entry.
            List<Element> distinctElements = elementsInView.Distinct(new ElementNameComparer()).ToList();
            Dictionary<string, Filter> typesDictionary = Filter.TypesDictionary;
            List<Filter> filters = new List<Filter>();

            foreach (Element element in distinctElements)
            {
                string elementName = element.Name;
                // The indexer throws KeyNotFoundException when an element name has no entry in
                // TypesDictionary.
                Filter correspondingFilter = typesDictionary[elementName];
                InsertFilterInView(correspondingFilter, view);
                SetAllOverridesInFilter(correspondingFilter, view);
                filters.Add(correspondingFilter);
            }
            return filters;
        }

        /// <param name="filter"></param>
        /// <param name="view"></param>
        public static void InsertFilterInView(Filter filter, View view)
        {
            try
            {
                ParameterFilterElement filterRevit = filter.RevitFilter;
                ElementId filterId = filterRevit.Id;
                // Any exception from AddFilter is discarded, so the caller still goes on to
                // SetAllOverridesInFilter for the same filter.
                view.AddFilter(filterId);
            }
            catch (System.Exception) {}
        }

        /// <param name="filter"></param>
        /// <param name="view"></param>
        public static void SetAllOverridesInFilter(Filter filter, View view)
        {
            ParameterFilterElement filterRevit = filter.RevitFilter;
            OverrideGraphicSettings overrideSettings = filter.AssociatedColor.OGS;
            // When the view bars overrides, a dialog appears once per call, so a loop over n
            // filters shows n dialogs.
            if (view.AreGraphicsOverridesAllowed())
            {
                view.SetFilterOverrides(filterRevit.Id, overrideSettings);
            }
            else
            {
                TaskDialog.Show("Erro", "A vista não permite a edição de overrides");
            }
        }

        /// <param name="view"></param>
        public static void DeleteFiltersInView(View view)
        {
            List<ElementId> filtersInViewIds = Selection.GetTelbeLixFilterIdsInAView(view);
            foreach (ElementId filterId in filtersInViewIds)
            {
                // Only ids that Selection reports are removed; other filters on the view stay.
                view.RemoveFilter(filterId);
            }
        }

        /// <summary>
        /// IsActiveViewValid and AreThereTelbeLixFiltersInView never return false; they throw
        /// InvalidViewException. A legend view that passes both is swapped for the view it
        /// describes.
        /// </summary>
        public static void ValidateActiveView()
        {
            if (IsActiveViewValid() && AreThereTelbeLixFiltersInView())
            {
                if (ColorStructDraftingView.IsTelbeLixDraftingView(DocInfo.ActiveView))
                {
                    ColorStructDraftingView.ChangeActiveView(DocInfo.ActiveView);
                }
            }
        }

        /// <returns></returns>
        static bool IsActiveViewValid()
        {
            // Any view type outside this set, such as a schedule or sheet, makes validation throw.
            HashSet<ViewType> validViewTypes = new HashSet<ViewType> {
                ViewType.AreaPlan, ViewType.CeilingPlan, ViewType.DraftingView,
                ViewType.Elevation, ViewType.EngineeringPlan, ViewType.FloorPlan,
                ViewType.Section, ViewType.ThreeD
            };
            if (!validViewTypes.Contains(DocInfo.ActiveView.ViewType))
            {
                throw new InvalidViewException("Vista inválida.");
            }
            return true;
        }

        /// <returns></returns>
        static bool AreThereTelbeLixFiltersInView()
        {
            List<ElementId> filterIdsInActiveView = Selection.GetTelbeLixFilterIdsInAView(DocInfo.ActiveView);
            // An empty result means nothing has been colored here yet, so there is nothing to
            // refresh or switch from.
            if (filterIdsInActiveView.Count == 0)
            {
                throw new InvalidViewException("A vista atual não possui filtros ColorStruct.");
            }
            return true;
        }
    }

    /// <summary>
    /// Equality and hash both use Name, so Distinct treats same-named elements as one. A null Name
    /// throws in GetHashCode.
    /// </summary>
    class ElementNameComparer : IEqualityComparer<Element>
    {
        public bool Equals(Element x, Element y) {
            return x.Name == y.Name;
        }

        public int GetHashCode(Element obj)
        {
            return obj.Name.GetHashCode();
        }
    }
}
