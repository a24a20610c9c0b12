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
    public class DeleteAllFiltersInProject : IExternalCommand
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
                // Caso a vista ativa no momento é uma drafting view ColorStruct, a vista ativa no banco de dados do revit será a primeira planta
                if (ColorStructDraftingView.IsTelbeLixDraftingView(DocInfo.ActiveView))
                {
                    // Muda a vista ativa
                    ColorStructDraftingView.ChangeActiveView(DocInfo.ActiveView);
                }


                using (Transaction t = new(DocInfo.Doc, "ColorStruct: Deletar filtros no projeto"))
                {
                    // Inicia a transação.
                    t.Start();

                    // Deleta todas as Drafting Views de todo projeto
                    ColorStructDraftingView.DeleteAllTelbeLixDraftingViewsInProject();
                    // Deleta os filtros
                    Filter.DeleteAllTelbeLixFiltersInProject();

                    // Da commit.
                    t.Commit();
                }

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;
            }
        }

    }
    
}
