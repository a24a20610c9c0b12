using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorStruct.Auxiliar;
using ColorStruct.Exceptions;
using ColorStruct.Standard;


namespace ColorStruct.Commands
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class ColorStructuralElements : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Init must come first because everything below, including colour creation, reads
            // DocInfo.
            DocInfo.Init(commandData);
            try
            {
                
                // Procura as categorias estruturais disponiveis no projeto.
                FamilyTypes.SearchStructuralTypesInProject();
                // Transação do Revit
                using (Transaction t = new Transaction(DocInfo.Doc, "ColorStruct: Colorir elementos"))
                {
                    // Inicia transação.........
                    t.Start();

                    // Cria um dicionario com todos os tipos 
                    Filter.CreateDictionaryStructureForTypesFilter();
                    // With no types, the transaction still commits but changes nothing.
                    if (Filter.TypesDictionary.Count != 0)
                    {
                        // Insere os filtros para os elementos da vista  
                        ColorStructView.InsertFiltersForElementsInView(DocInfo.ActiveView);
                        // Deleta as views de legenda que não estão sendo utilizadas
                        ColorStructDraftingView.DeleteUnusedDraftingViews();
                        // Deleta os filtros que não estão sendo utilizados pelo dicionario
                        Filter.DeleteUnusedFilters(Filter.TypesDictionary);
                    }
                    // Aplica os filtros.
                    t.Commit();
                }

                return Result.Succeeded;
            }
            catch (NoStructuralTypesException ex)
            {
                TaskDialog.Show("Erro", ex.Message);
                return Result.Failed;
            }
            catch (Exception ex)
            {
                // Setting message lets Revit report the error when Failed is returned.
                message = ex.Message;
                return Result.Failed;
            }
        }
    }
}
