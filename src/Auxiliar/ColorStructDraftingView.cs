/*
 * Builds and maintains drafting views that serve as color legends for other views. Each legend is
 * tied to the view it describes only through its name: Prefix, the view's name, Identifier and the
 * view's element id. DeleteUnusedDraftingViews runs a full refresh. It maps each legend to the id
 * parsed from its name and deletes the legends reported as having no matching view. It then
 * empties or creates a legend for every filtered view and rebuilds each one through the
 * constructor, which renames the view, sets its display properties, applies filters and has
 * LegendItem draw entries. ChangeActiveView reads the same name format back to jump from a legend
 * to its view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorStruct.Standard;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ColorStruct.Auxiliar
{
    public class ColorStructDraftingView
    {
        /// <summary>
        /// Marks a drafting view as one of this tool's legends; IsTelbeLixDraftingView and
        /// GetAllTelbeLixDraftingViewsInProject match names on it.
        /// </summary>
        public const string Prefix = "iC_";
        /// <summary>
        /// Separates the described view's name from its id inside a legend name, so the id can be
        /// parsed back out.
        /// </summary>
        public const string Identifier = "_Id_";
        /// <summary>
        /// Written to the VIEWER_TITLE parameter, so a legend placed on a sheet shows this title
        /// instead of its long internal name.
        /// </summary>
        public const string TitleOnSheet = "Legenda";
        public View RevitDraftingView { get; set; }
        public View AssociatedView { get; set; }
        public ElementId AssociatedViewId { get; set; }
        public string CompleteName { get; set; }
        public List<Filter> Filters { get; set; }
        /// <summary>
        /// Map from a described view's id to its legend, assigned at the end of
        /// DeleteUnusedDraftingViews with deleted legends removed and newly created ones included.
        /// </summary>
        public static Dictionary<ElementId, View> CorrespondentViewIdToDraftingView { get; set; }

        /// <param name="revitDraftingView"></param>
        /// <param name="typeFilters"></param>
        public ColorStructDraftingView(View revitDraftingView, List<Filter> typeFilters)
        {
            // The order matters: the id is parsed from the current name before the name is
            // rebuilt, so the view must already carry the Identifier suffix. The name is then
            // rebuilt from the described view's current name, so renaming a source view renames
            // its legend on the next refresh.
            Filters = typeFilters;
            RevitDraftingView = revitDraftingView;
            CompleteName = RemoveProhibitedCharsName(revitDraftingView.Name);
            AssociatedViewId = GetViewIdFromStringName(CompleteName);
            AssociatedView = DocInfo.Doc.GetElement(AssociatedViewId) as View;
            CompleteName = UpdateDraftingViewName(RevitDraftingView, AssociatedView);
            SetDraftingViewProperties(RevitDraftingView, CompleteName);
            InsertFiltersOnDraftingView(RevitDraftingView, Filters);
            LegendItem.GetTelbeLixTextAndFilledRegionTypes();
            LegendItem.GenerateLegendsOfAView(Filters, RevitDraftingView);
        }

        /// <summary>
        /// Besides deleting legends, this rebuilds every legend for every filtered view, so it runs
        /// the whole refresh.
        /// </summary>
        public static void DeleteUnusedDraftingViews()
        {
            List<ElementId> viewsWithTelbeLixFiltersIds = Selection.GetViewsWithTelbeLixFiltersIds();
            List<ElementId> draftingViewsWithTelbeLixLegendsIds = Selection.GetDraftingViewsWithTelbeLixFiltersIds();
            // Cast<View> throws if any returned id is not a view.
            List<View> telbeLixDraftingViews = draftingViewsWithTelbeLixLegendsIds.Select(x => DocInfo.Doc.GetElement(x)).Cast<View>().ToList();
            Dictionary<ElementId, View> correspondentViewIdToDraftingView = CreateDictionaryOfCorrespondentViewIdAndDraftingView(telbeLixDraftingViews);
            List<ElementId> draftingViewsWithoutCorrespondentViews = GetDraftingViewsWithoutCorrespondentViews(draftingViewsWithTelbeLixLegendsIds, viewsWithTelbeLixFiltersIds);
            // The same dictionary instance comes back, minus the deleted legends.
            correspondentViewIdToDraftingView = RemoveUnusedLegendsFromProject(draftingViewsWithoutCorrespondentViews, correspondentViewIdToDraftingView);
            // New legends are added to this dictionary in place, so the map stored next already
            // holds them.
            RemakeAllDraftingViews(correspondentViewIdToDraftingView, viewsWithTelbeLixFiltersIds);
            CorrespondentViewIdToDraftingView = correspondentViewIdToDraftingView;
        }

        /// <param name="telbeLixDraftingViews"></param>
        /// <returns></returns>
        public static Dictionary<ElementId, View> CreateDictionaryOfCorrespondentViewIdAndDraftingView(List<View> telbeLixDraftingViews)
        {
            // ToDictionary throws ArgumentException if two legends parse to the same id. A name
            // without a parsable id throws in GetViewIdFromStringName. Example: legend "iC_Level
            // 1_Id_12345" becomes key 12345.
            Dictionary<ElementId, View> correspondentViewIdToDraftingView = telbeLixDraftingViews.ToDictionary(x => GetViewIdFromStringName(x.Name), x => x);
            return correspondentViewIdToDraftingView;
        }

        /// <param name="draftingViewsWithTelbeLixLegendsIds"></param>
        /// <param name="viewsWithTelbeLixFiltersIds"></param>
        public static List<ElementId> GetDraftingViewsWithoutCorrespondentViews(List<ElementId> draftingViewsWithTelbeLixLegendsIds, List<ElementId> viewsWithTelbeLixFiltersIds)
        {
            // Each legend id is turned into the id of the view named in the legend, so the
            // comparison below works on described-view ids, not legend ids.
            List<ElementId> viewCorrespondentsOfTelbeLixDraftingView =
                draftingViewsWithTelbeLixLegendsIds
                .Select(x => DocInfo.Doc.GetElement(x))
                .Select(x => GetViewIdFromStringName(x.Name.ToString()))
                .ToList();

            // The result is used as keys of the id map in RemoveUnusedLegendsFromProject, so each
            // returned id must be one parsed from a legend name, or the indexer there throws
            // KeyNotFoundException.
            List<ElementId> unusedViewsIds = Selection.GetElementsInSecondListThatArentInTheFirstOne(viewsWithTelbeLixFiltersIds, viewCorrespondentsOfTelbeLixDraftingView);
            return unusedViewsIds;
        }

        /// <param name="unusedViewsIds"></param>
        /// <param name="correspondentViewIdToDraftingView"></param>
        public static Dictionary<ElementId, View> RemoveUnusedLegendsFromProject(List<ElementId> unusedViewsIds, Dictionary<ElementId, View> correspondentViewIdToDraftingView)
        {
            // Deleting the view and removing its map entry together keeps the map from pointing at
            // a deleted legend. The input dictionary itself is changed.
            foreach (ElementId correspondentViewId in unusedViewsIds)
            {
                ElementId draftingViewId = correspondentViewIdToDraftingView[correspondentViewId].Id;
                DocInfo.Doc.Delete(draftingViewId);
                correspondentViewIdToDraftingView.Remove(correspondentViewId);
            }
            return correspondentViewIdToDraftingView;
        }

        /// <param name="completeName"></param>
        /// <returns></returns>
        static ElementId GetViewIdFromStringName(string completeName)
        {
            // The last Identifier is read, since the view's own name may hold one. If Identifier is
            // absent, LastIndexOf gives -1 and parsing starts at index 3, which fails on any name
            // not ending in digits. Example: "iC_Level 1_Id_12345" parses as 12345.
            int identifierIndex = completeName.LastIndexOf(Identifier) + Identifier.Count();
            // An id beyond the Int32 range makes Convert.ToInt32 throw OverflowException.
            int viewIdValue = Convert.ToInt32(completeName.Substring(identifierIndex));
            ElementId viewId = new ElementId(viewIdValue);
            return viewId;
        }

        /// <param name="correspondentViewIdToDraftingView"></param>
        /// <param name="viewsWithTelbeLixFiltersIds"></param>
        public static void RemakeAllDraftingViews(Dictionary<ElementId, View> correspondentViewIdToDraftingView, List<ElementId> viewsWithTelbeLixFiltersIds)
        {
            // Every filtered view gets a legend. An existing one is emptied and reused, keeping
            // its element id; otherwise a new drafting view is created and added to the map before
            // the shared rebuild below.
            foreach (ElementId correspondentViewId in viewsWithTelbeLixFiltersIds)
            {
                if (!correspondentViewIdToDraftingView.ContainsKey(correspondentViewId))
                {
                    View newDraftingView = CreateDraftingView();
                    correspondentViewIdToDraftingView.Add(correspondentViewId, newDraftingView);
                }
                else
                {
                    DeleteElementsAndFiltersInDraftingView(correspondentViewIdToDraftingView[correspondentViewId]);
                }

                View draftingView = correspondentViewIdToDraftingView[correspondentViewId];
                View activeView = DocInfo.Doc.GetElement(correspondentViewId) as View;
                CreateLegendsInDraftingView(draftingView, activeView);
            }
        }

        /// <returns></returns>
        static View CreateDraftingView()
        {
            // ViewDrafting.Create needs the id of a type whose family is Drafting; the first such
            // type the collector yields is used.
            ViewFamilyType viewFamilyType = GetViewFamilyType();
            View draftingView = ViewDrafting.Create(DocInfo.Doc, viewFamilyType.Id);
            return draftingView;
        }

        /// <returns></returns>
        static ViewFamilyType GetViewFamilyType()
        {
            ViewFamilyType viewFamilyType =
                new FilteredElementCollector(DocInfo.Doc)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.Drafting);
            return viewFamilyType;
        }

        /// <param name="draftingView"></param>
        static void DeleteElementsAndFiltersInDraftingView(View draftingView)
        {
            // Filters go before elements, so the rebuild starts from a legend with neither tool
            // filters nor drawn entries.
            ColorStructView.DeleteFiltersInView(draftingView);
            DeleteAllElementsInDraftingView(draftingView);
        }

        /// <param name="draftingView"></param>
        static void DeleteAllElementsInDraftingView(View draftingView)
        {
            FilteredElementCollector elementsInDraftingView = new FilteredElementCollector(DocInfo.Doc, draftingView.Id);
            List<ElementId> elementsInDraftingViewIds = elementsInDraftingView.Cast<Element>().Select(e => e.Id).ToList();
            // Drops the first collected element on the assumption that it is one the view must
            // keep; the remainder is deleted in one call. An empty view has nothing to delete.
            if (elementsInDraftingViewIds.Count == 0)
                return;
            elementsInDraftingViewIds.RemoveAt(0);
            DocInfo.Doc.Delete(elementsInDraftingViewIds);
        }

        /// <param name="draftingView"></param>
        /// <param name="correspondentView"></param>
        public static void CreateLegendsInDraftingView(View draftingView, View correspondentView)
        {
            // Renaming first gives a freshly created drafting view, whose default name has no
            // Identifier, the suffix the constructor parses. The constructor then renames it again
            // with the same result.
            UpdateDraftingViewName(draftingView, correspondentView);
            // Filters are applied to the described view too. The returned list, one filter per
            // distinct type name, drives the legend.
            List<Filter> filtersToInsert = ColorStructView.InsertFiltersForElementsInView(correspondentView);
            // Built only for its effects on the drafting view; the object is not kept.
            ColorStructDraftingView telbeLixDraftingView = new ColorStructDraftingView(draftingView, filtersToInsert);
        }

        /// <param name="revitDraftingView"></param>
        /// <param name="revitView"></param>
        static string UpdateDraftingViewName(View revitDraftingView, View revitView)
        {
            // Example: a view "Level 1" with id 12345 gives "iC_Level 1_Id_12345".
            string name = Prefix + revitView.Name + Identifier + revitView.Id.ToString();
            // Curly braces are stripped because Revit rejects them in view names, so a view named
            // "{3D}" contributes "3D".
            string properName = RemoveProhibitedCharsName(name);
            revitDraftingView.Name = properName;
            return properName;
        }

        /// <param name="name"></param>
        /// <returns></returns>
        static string RemoveProhibitedCharsName(string name)
        {
            string properName = name
                .Replace("{", string.Empty)
                .Replace("}", string.Empty);
            return properName;
        }

        /// <param name="draftingView"></param>
        /// <param name="completeName"></param>
        private void SetDraftingViewProperties(View draftingView, string completeName)
        {
            // Scale 50 sets a 1:50 ratio.
            draftingView.Scale = 50;
            draftingView.DetailLevel = ViewDetailLevel.Medium;
            draftingView.DisplayStyle = DisplayStyle.Shading;
            draftingView.Discipline = ViewDiscipline.Structural;
            draftingView.Name = completeName;
            // VIEWER_TITLE is the "Title on Sheet" parameter.
            Parameter displayTitleAsSheet = draftingView.get_Parameter(BuiltInParameter.VIEWER_TITLE);
            displayTitleAsSheet.Set(TitleOnSheet);
        }

        /// <param name="draftingView"></param>
        /// <param name="typeFilters"></param>
        static void InsertFiltersOnDraftingView(View draftingView, List<Filter> typeFilters)
        {
            // Each filter gets its color overrides right after it is added, in list order.
            foreach (Filter filter in typeFilters)
            {
                ColorStructView.InsertFilterInView(filter, draftingView);
                ColorStructView.SetAllOverridesInFilter(filter, draftingView);
            }
        }

        /// <returns></returns>
        public static List<View> GetAllTelbeLixDraftingViewsInProject()
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(DocInfo.Doc);
            List<View> telbeLixDraftingViews =
                filteredElementCollector
                .OfCategory(BuiltInCategory.OST_Views)
                .WhereElementIsNotElementType()
                .Cast<View>()
                .Where(view => view.ViewType == ViewType.DraftingView
                && view.Name.StartsWith(ColorStructDraftingView.Prefix)).ToList();
            // The empty list is still returned after the dialog, so callers must handle zero
            // items.
            if (telbeLixDraftingViews.Count == 0)
            {
                TaskDialog.Show("Erro", "Não há drafting views da telbeLix no projeto");
            }
            return telbeLixDraftingViews;
        }

        public static void DeleteAllTelbeLixDraftingViewsInProject()
        {
            // All returned ids are deleted in one call.
            List<ElementId> telbeLixDraftingViewsIds = Selection.GetDraftingViewsWithTelbeLixFiltersIds();
            DocInfo.Doc.Delete(telbeLixDraftingViewsIds);
        }

        /// <param name="activeView"></param>
        /// <returns></returns>
        public static bool IsTelbeLixDraftingView(View activeView)
        {
            string activeViewName = activeView.Name;
            // Both the view type and the prefix must match; a non-drafting view whose name starts
            // with the prefix is not treated as a legend.
            if (activeView.ViewType == ViewType.DraftingView && activeViewName.StartsWith(ColorStructDraftingView.Prefix))
            {
                return true;
            }
            return false;
        }

        /// <param name="activeView"></param>
        public static void ChangeActiveView(View activeView)
        {
            string activeViewName = activeView.Name;
            // Throws if the name lacks a parsable id; ValidateActiveView calls this only after
            // IsTelbeLixDraftingView returns true.
            ElementId correspondentViewId = GetViewIdFromStringName(activeViewName);
            View correspondentView = DocInfo.Doc.GetElement(correspondentViewId) as View;

            // Null when the described view no longer exists or the id names an element that is not
            // a view.
            if (correspondentView == null)
            {
                correspondentView = GetNewActiveView(activeView);
            }

            DocInfo.UIDoc.ActiveView = correspondentView;
        }

        /// <param name="activeView"></param>
        /// <returns></returns>
        static View GetNewActiveView(View activeView)
        {
            ElementId activeViewId = activeView.Id;
            // The legend itself is excluded, so the new active view is always a different one.
            List<UIView> openViews = DocInfo.UIDoc.GetOpenUIViews().Where(UIview => UIview.ViewId != activeViewId).ToList();
            View newActiveView;

            if (openViews.Count != 0)
            {
                newActiveView = DocInfo.Doc.GetElement(openViews.First().ViewId) as View;
            }
            else
            {
                // Reached only when no other view is open in the UI.
                newActiveView = GetRandomViewInProject(activeView);
            }
            return newActiveView;
        }

        /// <param name="activeView"></param>
        /// <returns></returns>
        private static View GetRandomViewInProject(View activeView)
        {
            FilteredElementCollector viewsOnProject = new FilteredElementCollector(DocInfo.Doc);
            List<View> notActiveView =
                viewsOnProject
                .OfCategory(BuiltInCategory.OST_Views)
                .WhereElementIsNotElementType()
                .ToElements()
                .Cast<View>()
                .Where(view => view.Id != activeView.Id)
                .ToList();
            // First throws InvalidOperationException when the project has no other view. Otherwise
            // the result is the first view in collector order, not a random pick.
            return notActiveView.First();
        }
    }
}
