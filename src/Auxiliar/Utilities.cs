using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorStruct.Exceptions;
using ColorStruct.Standard;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;

namespace ColorStruct.Auxiliar
{
    /// <summary>
    /// Wraps one colour in every form the add-in needs: the hex string, the System.Drawing and
    /// Revit colours, the HSV values and the graphic overrides.
    /// </summary>
    public class AssociatedColor
    {
        public static string hexPrefix = "_#HEX";
        public static Color black = new Color(0, 0, 0);
        /// <summary>
        /// Shared across calls, so saturation and value vary between runs of the command.
        /// </summary>
        public static Random colorSeed = new Random();

        public System.Drawing.Color CSColor { get; set; }
        public Autodesk.Revit.DB.Color RevitInstance { get; set; }
        public double[] HSVColor { get; set; }
        public string HexName { get; set; }
        public string CompleteName { get; set; }
        public OverrideGraphicSettings OGS { get; set; }

        // Construtor
        public AssociatedColor(string hexColor)
        {
            HexName = hexColor;
            CSColor = System.Drawing.ColorTranslator.FromHtml(hexColor);
            RevitInstance = CSharpColorToRevitColor(CSColor);
            HSVColor = ColorToHSV(CSColor);
            // This needs DocInfo.Init to have run first, because the fill-pattern lookup reads
            // DocInfo.Doc.
            OGS = CreateOverrides(RevitInstance);
            CompleteName = hexPrefix + HexName.Substring(1);
        }

        /// <summary>
        /// Método que recebe o dicionário com os tipos filtrados e cria a lista de cores dos filtros.
        /// </summary>
        /// <param name="typesDictionary">Dicionário com a lista de tipos do projeto</param>
        public static List<AssociatedColor> CreateNewColors(Dictionary<string, Filter> typesDictionary, int numberOfNewTypes)
        {
            List<AssociatedColor> colorsList = new();
            List<int> hues = new();
            List<int> newUsedHues;

            if (typesDictionary.Count() != 0)
            {
                // Lista de cores usadas
                var usedColors = GetUsedColors(typesDictionary);
                // Bilro de todos os Hues utilizados
                hues = GenerateListOfUsedHues(usedColors);
            }

            // The sentinels 0 and 360 bound the hue circle, so the gaps at both ends are counted
            // too. With used hues {120}, the list is [0,120,360]; the widest gap is 120..360, so
            // the new hue is 240.
            newUsedHues = hues.Prepend(0).Append(360).ToList();

            #region Algoritmo pra gerar o nome de cores sem repetir sem passar esse hue limite
            // newUsedHues is updated in place each pass, so every new hue is kept away from the
            // hues chosen before it.
            for (int i = 0; i < numberOfNewTypes; i++)
            {

                // Ele calcula a distancia entre os Hues consecutivos.
                var distanceBetweenPoints = CalculateDistancesBetweenPoints(newUsedHues);
                // Ele acha entao qual o indice da maior distancia dentro da tabela 
                var minimumValueIndex = GetMinimumValueIndex(distanceBetweenPoints);
                // Gera o valor mais distante dos antigos
                int newColorHue = GetNewColorHue(minimumValueIndex, newUsedHues);
                // Cria a nova cor associada 
                AssociatedColor newAssociatedColor = CreateNewAssociatedColor(newColorHue);
                // Adiciona a lista de AssociatedColors
                colorsList.Add(newAssociatedColor);
                // Atualiza a lista de hues 
                newUsedHues = UpdateListOfUsedHues(newUsedHues, minimumValueIndex, newColorHue);
            }

            #endregion
            return colorsList;
        }

        private static List<AssociatedColor> GetUsedColors(Dictionary<string, Filter> typesDictionary)
        {
            var filters = typesDictionary.Keys;
            List<AssociatedColor> colorList = new List<AssociatedColor>();

            foreach (var filter in filters)
            {
                var color = typesDictionary[filter].AssociatedColor;
                colorList.Add(color);
            }

            return colorList;
        }
        private static List<int> GenerateListOfUsedHues(List<AssociatedColor> usedColors)
        {
            // Hues are truncated to whole degrees and sorted so that adjacent differences are the
            // gaps between neighbours.
            var hues = usedColors.Select(x => (int)x.HSVColor[0])
                        .OrderBy(x => x)
                        .ToList();
            return hues;
        }

        private static List<int> CalculateDistancesBetweenPoints(List<int> usedHues)
        {
            List<int> distancesBetweenPoints = new List<int>();

            for (int i = 1; i < usedHues.Count(); i++)
            {
                distancesBetweenPoints.Add(usedHues[i] - usedHues[i - 1]);
            }
            return distancesBetweenPoints;
        }
        private static int GetMinimumValueIndex(List<int> distancesBetweenPoints)
        {

            // Max throws on an empty list, but the two sentinels always leave at least one
            // distance.
            var minimumValue = distancesBetweenPoints.Max();
            var minimumValueIndex = 0;

            for (int i = 0; i < distancesBetweenPoints.Count(); i++)
            {
                if (distancesBetweenPoints[i] == minimumValue)
                {
                    minimumValueIndex = i;
                    break;
                }
            }
            return minimumValueIndex;
        }
        private static int GetNewColorHue(int minimumValueIndex, List<int> usedHues)
        {
            // Integer division floors the midpoint. A gap of 1 gives 0, which repeats an existing
            // hue once gaps get that small.
            var distance = (usedHues[minimumValueIndex + 1] - usedHues[minimumValueIndex]) / 2;
            var newColorHue = usedHues[minimumValueIndex] + distance;
            return newColorHue;
        }

        private static AssociatedColor CreateNewAssociatedColor(int newColorHue)
        {
            // Saturation is drawn from 0.8 or 0.9 and value from 0.4 to 0.9, because Next has an
            // exclusive upper bound.
            var newColor = ColorFromHSV(newColorHue, colorSeed.Next(8, 10) / 10d, colorSeed.Next(4, 10) / 10d);
            var newHexName = System.Drawing.ColorTranslator.ToHtml(newColor);
            var newAssociatedColor = new AssociatedColor(newHexName);
            return newAssociatedColor;
        }

        private static List<int> UpdateListOfUsedHues(List<int> usedHues, int minimumValueIndex, int newColorHue)
        {
            // Inserting right after the left end of the split gap keeps the list sorted.
            usedHues.Insert(minimumValueIndex + 1, newColorHue);
            return usedHues;
        }

        /// <summary>
        /// Cria um objeto de Revit que permite realizar alterações de como o elemento é exibido na vista
        /// </summary>
        /// <param name="revitColor">Cor que o padrão será luminoso.</param>
        /// <returns></returns>
        private static OverrideGraphicSettings CreateOverrides(Color revitColor)
        {
            OverrideGraphicSettings ogs = new OverrideGraphicSettings();
            // One solid pattern is used for cut and surface fills, so the element shows as a flat
            // colour.
            FillPatternElement fillPattern = GetOrCreateSolidFillPatternElement();
            // Aqui criamos a sobreposição da superficie
            ogs.SetCutBackgroundPatternColor(revitColor);
            ogs.SetCutForegroundPatternColor(revitColor);
            ogs.SetCutLineWeight(1);
            // If no solid pattern was found this dereferences null, but SearchSolidFillPattern
            // already throws in that case.
            ogs.SetCutBackgroundPatternId(fillPattern.Id);
            ogs.SetCutForegroundPatternId(fillPattern.Id);
            // Aqui criamos a sobreposição do projetado
            ogs.SetProjectionLineWeight(1);
            ogs.SetProjectionLineColor(revitColor);
            ogs.SetSurfaceBackgroundPatternColor(revitColor);
            ogs.SetSurfaceForegroundPatternColor(revitColor);
            ogs.SetSurfaceForegroundPatternId(fillPattern.Id);

            return ogs;

        }

        /// <summary>
        /// Busca um fillpattern do tipo solid. Se não encontrar retorna um erro
        /// </summary>
        /// <returns></returns>
        private static FillPatternElement GetOrCreateSolidFillPatternElement()
        {
            // Procura entre os objetos do tipo FillPattern.
            FillPatternElement fillPattern = SearchSolidFillPattern();
            if (fillPattern == null)
            {
                TaskDialog.Show("Erro", "Não foi encontrado nenhum solid fill no projeto");
            }
            return fillPattern;
        }

        /// <summary>
        /// Filtra todos as solid fill patterns de um projeto
        /// </summary>
        /// <returns>Uma solid fill pattern</returns>
        private static FillPatternElement SearchSolidFillPattern()
        {

            FilteredElementCollector fec = new FilteredElementCollector(DocInfo.Doc);

            FillPatternElement fillPattern = fec.OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                .First(a => a.GetFillPattern().IsSolidFill);
            return fillPattern;
        }

        /// <summary>
        /// Converte  a cor de "System.Drawing" para uma instancia de Color do Revit.
        /// </summary>
        /// <param name="CSColor">Cor a ser convertida do formato de C# para a instancia de Revit.</param>
        /// <returns></returns>
        private static Autodesk.Revit.DB.Color CSharpColorToRevitColor(System.Drawing.Color CSColor)
        {
            byte Red = CSColor.R;
            byte Green = CSColor.G;
            byte Blue = CSColor.B;
            Color revitColor = new Color(Red, Green, Blue);
            return revitColor;
        }

        /// <summary>
        /// Converte as cores de RGB em HSV
        /// </summary>
        /// <param name="color">Cor a ser transformada</param>
        /// <returns></returns> 
        private static double[] ColorToHSV(System.Drawing.Color color)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));

            // GetHue returns degrees in 0..360, which matches the scale used for the hue gaps.
            double hue = color.GetHue();
            // A black colour (max 0) is given saturation 0 to avoid dividing by zero.
            double saturation = (max == 0) ? 0 : 1d - (1d * min / max);
            double value = max / 255d;

            double[] HSVColor = new[] { hue, saturation, value };

            return HSVColor;
        }

        /// <summary>
        /// Converte de HSV para C#/RBG
        /// </summary>
        /// <param name="h">Hue</param>
        /// <param name="s">Saturation</param>
        /// <param name="v">Value</param>
        /// <returns>Retorna uma cor de color.</returns>
        private static System.Drawing.Color ColorFromHSV(double h, double s, double v)
        {
            // The sector 0..5 picks which channel gets v, the rising or falling value, or the
            // floor c. The modulo maps a hue of 360 back to sector 0.
            int hi = (int)Math.Floor(h / 60) % 6;
            double preC = h / 60 - Math.Floor(h / 60);

            double c = v * (1 - s);
            double x = v * (1 - preC * s);
            double y = v * (1 - (1 - preC) * s);

            System.Drawing.Color color;

            switch (hi)
            {
                case 0: color = GetRgb(v, y, c); break;
                case 1: color = GetRgb(x, v, c); break;
                case 2: color = GetRgb(c, v, y); break;
                case 3: color = GetRgb(c, x, v); break;
                case 4: color = GetRgb(y, c, v); break;
                case 5: color = GetRgb(v, c, x); break;
                default: color = System.Drawing.Color.FromArgb(255, 0, 0, 0); break;
            }

            return color;
        }

        /// <summary>
        /// Gera o RGB a partir das coordenadas RBG
        /// </summary>
        /// <param name="r">Coordenada R</param>
        /// <param name="g">Coordenada G</param>
        /// <param name="b">Coordenada B</param>
        /// <returns></returns> 
        private static System.Drawing.Color GetRgb(double r, double g, double b)
        {
            // Casting to byte truncates rather than rounds; inputs are expected to lie in 0..1.
            return System.Drawing.Color.FromArgb(255, (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }

    }

    /// <summary>
    /// Equality uses element Id only, so the same element reached from different collectors counts
    /// once.
    /// </summary>
    internal class CategoryComparer : IEqualityComparer<Element>
    {
        public bool Equals(Element x, Element y)
        {
            if (x.Id == null || y.Id == null) return false;
            else return x.Id.Equals(y.Id);

        }

        public int GetHashCode(Element obj)
        {
            return obj.Id.IntegerValue;
        }
    }
}
