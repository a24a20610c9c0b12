using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorStruct.Auxiliar;
using ColorStruct.Exceptions;
using ColorStruct.Standard;
using System;

namespace ColorStruct.Commands
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class DeleteFiltersInActiveView : IExternalCommand
    {
        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            // Inicia o programa
            DocInfo.Init(commandData);
            try
            {
                // Verifica se a vista ativa é válida.
                ColorStructView.ValidateActiveView();

                using (Transaction t = new(DocInfo.Doc, "ColorStruct: Deletar filtros na vista"))
                {
                    // Inicia a transação.
                    t.Start();

                    // Lê do projeto os tipos e os seus filtros, como faz o comando de colorir.
                    Filter.CreateDictionaryStructureForTypesFilter();
                    // Deleta os filtros 
                    ColorStructView.DeleteFiltersInView(DocInfo.UIDoc.ActiveView);
                    // Deleta as legendas de um view
                    var DraftingViewsInProject = ColorStructDraftingView.GetAllTelbeLixDraftingViewsInProject();
                    var dictIdViewDraftingView = ColorStructDraftingView.CreateDictionaryOfCorrespondentViewIdAndDraftingView(DraftingViewsInProject);

                    // Deleta vista de legenda correspondente caso exista 
                    ElementId viewId = DocInfo.UIDoc.ActiveView.Id;
                    // A missing legend only warns; the transaction still goes on to clean up.
                    if (dictIdViewDraftingView.ContainsKey(viewId))
                    {
                        var draftingCorrespondent = dictIdViewDraftingView[viewId];
                        DocInfo.Doc.Delete(draftingCorrespondent.Id);
                    }
                    else
                    {
                        TaskDialog.Show("Erro", "A vista ativa não possui nenhuma drafting view vinculada.");
                    }

                    // Deleta todas as Drafting Views que não estão sendo utilizadas nos views do projeto
                    ColorStructDraftingView.DeleteUnusedDraftingViews();
                    // Deleta todos os Filtros do projeto que não estão sendo utilizados em nenhuma view.
                    Filter.DeleteUnusedFilters(Filter.TypesDictionary);
                    // Da commit.
                    t.Commit();
                }

                return Result.Succeeded;
            }
            catch (InvalidViewException ex)
            {
                TaskDialog.Show("Erro", ex.Message);
                return Result.Failed;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;
            }
        }

    }

}
