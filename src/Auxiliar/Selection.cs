/*
 * Static queries over the Revit document held in DocInfo.Doc, which must be set before any call.
 * They collect type elements of a category, views carrying filters whose names start with
 * Filter.brandPrefix, and those filters themselves. A helper at the end takes the set difference
 * of id lists, for example to find prefixed filters a view still lacks.
 */
using ColorStruct.Standard;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System;

namespace ColorStruct.Auxiliar
{
    public class Selection
    {
        public static IList<Element> GetElementsOfCategoryInView(BuiltInCategory builtInCategory, View view)
        {
            // Passing view.Id limits the collector to elements visible in that view, unlike the
            // project-wide variant below.
            FilteredElementCollector collector = new FilteredElementCollector(DocInfo.Doc, view.Id);

            // Each placed instance is mapped to its type element, so the list holds types rather
            // than instances. CategoryComparer's equality decides which of them count as
            // duplicates and are dropped.
            List<Element> selectedCategoryElements = collector.OfCategory(builtInCategory)
                                                               .WhereElementIsNotElementType()
                                                               .ToElements().Select(x => DocInfo.Doc.GetElement(x.GetTypeId()))
                                                               .Distinct(new CategoryComparer()).ToList();
            return selectedCategoryElements;
        }

        public static IList<Element> GetElementsOfCategoryPlacedInProject(BuiltInCategory builtInCategory)
        {
            // Collects across the whole document, so instances in any view or none are included.
            FilteredElementCollector collector = new FilteredElementCollector(DocInfo.Doc);

            List<Element> selectedCategoryElements = collector.OfCategory(builtInCategory)
                                                               .WhereElementIsNotElementType()
                                                               .ToElements().Select(x => DocInfo.Doc.GetElement(x.GetTypeId()))
                                                               .Distinct(new CategoryComparer()).ToList();

            return selectedCategoryElements;
        }

        /// <summary>
        /// A view counts when any of its applied filters has a name starting with
        /// Filter.brandPrefix. The match is case-sensitive. Drafting views are left out here and
        /// handled separately; views that take no graphic overrides carry no filters and are
        /// skipped, since GetFilters throws for them.
        /// </summary>
        public static List<ElementId> GetViewsWithTelbeLixFiltersIds()
        {
            List<ElementId> viewsIds = new FilteredElementCollector(DocInfo.Doc)
                .OfCategory(BuiltInCategory.OST_Views)
                .WhereElementIsNotElementType()
                .ToElements()
                .Cast<View>()
                .Where(x => x.ViewType != ViewType.DraftingView)
                .Where(x => x.AreGraphicsOverridesAllowed())
                .Where(x => x.GetFilters().Any(y => DocInfo.Doc.GetElement(y).Name.StartsWith(Filter.brandPrefix)))
                .Select(x => x.Id)
                .ToList();

            return viewsIds;
        }

        /// <summary>
        /// Returns only drafting views carrying at least one Filter.brandPrefix filter.
        /// </summary>
        public static List<ElementId> GetDraftingViewsWithTelbeLixFiltersIds()
        {
            List<ElementId> viewsIds = new FilteredElementCollector(DocInfo.Doc)
                .OfCategory(BuiltInCategory.OST_Views)
                .WhereElementIsNotElementType()
                .ToElements()
                .Cast<View>()
                .Where(x => x.ViewType == ViewType.DraftingView)
                .Where(x => x.GetFilters().Count() != 0)
                .Where(x => x.GetFilters().Any(y => DocInfo.Doc.GetElement(y).Name.StartsWith(Filter.brandPrefix)))
                .Select(x => x.Id)
                .ToList();

            return viewsIds;
        }

        public static List<ParameterFilterElement> GetTelbeLixFilterElements()
        {
            FilteredElementCollector collector = new FilteredElementCollector(DocInfo.Doc);

            List<ParameterFilterElement> iterCodeFilters
                = collector.OfClass(typeof(FilterElement))
                           .WhereElementIsNotElementType()
                           .ToElements().OfType<ParameterFilterElement>()
                           .Where(x => x.Name.StartsWith(Filter.brandPrefix)).ToList();

            return iterCodeFilters;
        }

        public static List<ElementId> GetTelbeLixFilterIds()
        {
            // Built on GetTelbeLixFilterElements, so the same prefix and parameter-filter rules
            // apply.
            List<ElementId> iterCodeIds = GetTelbeLixFilterElements().Select(x => x.Id).ToList();

            return iterCodeIds;
        }

        public static List<ElementId> GetTelbeLixFilterIdsInAView(View view)
        {
            ICollection<ElementId> filterIdsInView = view.GetFilters();
            // Each id from the view is resolved to its element only to read its name. The
            // surviving ids keep the order GetFilters returned.
            List<ElementId> iterCodeFilterIdsInView = filterIdsInView.Select(elem => DocInfo.Doc.GetElement(elem))
                                                                     .Where(elem => elem.Name.StartsWith(Filter.brandPrefix))
                                                                     .Select(elem => elem.Id)
                                                                     .ToList();

            return iterCodeFilterIdsInView;
        }

        public static List<ElementId> GetElementsInSecondListThatArentInTheFirstOne(List<ElementId> firstList, List<ElementId> secondList)
        {
            // A null first list returns the second list itself, not a copy, so later changes to
            // the result also change the caller's list.
            if (firstList == null)
                return secondList;

            // Keeps order and duplicates of the second list. Example: first {1, 2}, second {2, 3,
            // 3} gives {3, 3}. Each item is checked against the whole first list, so cost grows
            // with the product of both lengths.
            List<ElementId> result = secondList.Where(x => firstList.All(y => y != x))
                                               .ToList();
            return result;
        }
    }
}
