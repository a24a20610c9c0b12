/*
 * Gathers structural framing and column elements through Selection and checks that some exist.
 * Both getters build a new list with framing results first and column results after.
 * SearchStructuralTypesInProject acts as a guard before coloring: it returns quietly when the
 * active view has any such element. Otherwise it throws NoStructuralTypesException with a message
 * that says whether the whole project or only the view lacks them.
 */
using Autodesk.Revit.DB;
using ColorStruct.Standard;
using System.Collections.Generic;

namespace ColorStruct.Auxiliar
{
    public class FamilyTypes
    {
        public static List<Element> StructuralTypesInProject { get; set; }

        public static void SearchStructuralTypesInProject()
        {
            // Both counts are taken up front, though the project count matters only when the view
            // count is zero.
            int numStructuralTypesInView = FamilyTypes.GetStructuralTypesInView(DocInfo.ActiveView).Count;
            int numStructuralTypesInProject = FamilyTypes.GetStructuralTypesInsertedInProject().Count;

            // Example: view count 0 and project count 5 throw the message about the current view;
            // both counts 0 throw the message about the project.
            if (numStructuralTypesInView == 0)
            {
                if (numStructuralTypesInProject == 0)
                {
                    throw new Exceptions.NoStructuralTypesException("Não há tipos de viga ou coluna carregados no projeto.");
                }
                throw new Exceptions.NoStructuralTypesException("Não há tipos de viga ou coluna na vista atual.");
            }
        }

        /// <returns></returns>
        public static List<Element> GetStructuralTypesInsertedInProject()
        {
            // Framing elements come first in the result, then columns.
            IList<Element> beamTypesInView = Selection.GetElementsOfCategoryPlacedInProject(BuiltInCategory.OST_StructuralFraming);
            IList<Element> columnTypesInView = Selection.GetElementsOfCategoryPlacedInProject(BuiltInCategory.OST_StructuralColumns);

            List<Element> elementsInView = new List<Element>();
            elementsInView.AddRange(beamTypesInView);
            elementsInView.AddRange(columnTypesInView);
            return elementsInView;
        }

        /// <param name="view"></param>
        /// <returns></returns>
        public static List<Element> GetStructuralTypesInView(View view)
        {
            // Scoped to the given view, which need not be the active one;
            // InsertFiltersForElementsInView passes arbitrary views here.
            IList<Element> beamTypesInView = Selection.GetElementsOfCategoryInView(BuiltInCategory.OST_StructuralFraming, view);
            IList<Element> columnTypesInView = Selection.GetElementsOfCategoryInView(BuiltInCategory.OST_StructuralColumns, view);

            List<Element> elementsInView = new List<Element>();
            elementsInView.AddRange(beamTypesInView);
            elementsInView.AddRange(columnTypesInView);
            return elementsInView;
        }
    }
}
