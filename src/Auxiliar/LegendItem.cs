/*
 * Draws a colour legend in a drafting view: one filled box plus a text label per Filter, with rows
 * stacked upward. GetTelbeLixTextAndFilledRegionTypes must run first. It finds or creates a text
 * note type and a filled region type under the two name constants and stores them in the static
 * properties. GenerateLegendsOfAView then builds a LegendItem for each Filter with its box outline
 * and label point. It creates a FilledRegion per box, writing the filter's TypeName into the
 * region's Comments so the Filter rule on instance comments matches it, and finally places the
 * text notes. Geometry constants are in Revit's internal length unit, feet.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorStruct.Standard;
using Autodesk.Revit.UI;

namespace ColorStruct.Auxiliar
{
    /// <summary>
    /// One legend row: a square outline, a label taken from the filter's TypeName, and the point to
    /// its right where the label goes.
    /// </summary>
    public class LegendItem
    {
        /// <summary>
        /// Both types are looked up by exact name; if a type is renamed, it is no longer found and
        /// a fresh duplicate is made.
        /// </summary>
        public const string telbeLixTextFamilyName = "telbeLix_ColorStruct_Text";
        public const string telbeLixFilledRegionFamilyName = "telbeLix_ColorStruct_FilledRegion";
        /// <summary>
        /// Row pitch: box i starts at Y = i * 2.2, which leaves 2.2 - 1.564 = 0.636 between boxes.
        /// </summary>
        public const double VerticalDistanceBetweenBoxes = 2.2;
        /// <summary>
        /// Added to X past the box's right edge to place the label.
        /// </summary>
        public const double DistanceBetweenBoxAndText = 0.463;
        /// <summary>
        /// Added to Y above the box's mid-height; GetTextInsertionPoint shows a traced point.
        /// </summary>
        public const double DistanceToMoveUpText = 0.575;
        public const double BoxHeight = 1.564;
        public const double BoxWidth = 1.564;

        /// <summary>
        /// Holds a single closed loop, the box outline, in the list form that FilledRegion.Create
        /// takes.
        /// </summary>
        public List<CurveLoop> BoxFrames { get; }
        public Color Color { get; set; }
        public XYZ TextInsertionPoint { get; set; }
        public FilledRegion FilledRegionElement { get; set; }
        public string Text { get; set; }
        public Filter AssociatedFilter { get; set; }
        /// <summary>
        /// Shared by all items. GetTelbeLixTextAndFilledRegionTypes must run before the legends are
        /// generated or these stay null.
        /// </summary>
        public static TextNoteOptions TextNoteOptions { get; set; }
        /// <summary>
        /// Set together with TextNoteOptions; every FilledRegion.Create uses its Id.
        /// </summary>
        public static FilledRegionType FilledRegionType { get; set; }

        public LegendItem(XYZ boxInsertionPoint, Filter associatedFilter)
        {
            BoxFrames = CreateLegendItemBoxFrames(boxInsertionPoint);
            TextInsertionPoint = GetTextInsertionPoint(boxInsertionPoint);
            AssociatedFilter = associatedFilter;
            // The label and the Comments value written later both come from TypeName, the string
            // the filter's Comments rule compares against.
            Text = AssociatedFilter.TypeName;
        }

        /// <summary>
        /// Finding or creating the types may duplicate existing ones, which changes the document.
        /// </summary>
        public static void GetTelbeLixTextAndFilledRegionTypes()
        {
            TextNoteOptions = GenerateTextNoteOptions();
            FilledRegionType = CreateTelbeLixFilledRegionTypeOrUseExisting();
        }
        
        /// <summary>
        /// Each step reads what the one before built: items first, then regions, then text.
        /// </summary>
        public static void GenerateLegendsOfAView(List<Filter> viewFilters, View draftingView)
        {
            List<LegendItem> legendItems = GenerateLegendItems(viewFilters);
            InsertLegendItemsInDraftingView(legendItems, draftingView);
            SetTextInLegendBoxes(legendItems, draftingView);
        }
        
        private static List<LegendItem> GenerateLegendItems(List<Filter> viewFilters)
        {
            List<LegendItem> legendItems = new List<LegendItem>();
            
            int numberOfRequiredLegendItems = viewFilters.Count;
            for (int i = 0; i < numberOfRequiredLegendItems; i++)
            {
                // Rows grow upward from the origin; with three filters the boxes start at Y = 0,
                // 2.2 and 4.4.
                XYZ boxInsertionPoint = new XYZ(0, i * VerticalDistanceBetweenBoxes, 0);
                LegendItem legendItem = new LegendItem(boxInsertionPoint, viewFilters[i]);
                legendItems.Add(legendItem);
            }
            return legendItems;
        }
        
        private static void InsertLegendItemsInDraftingView(List<LegendItem> legendItems, View draftingView)
        {
            ElementId viewId = draftingView.Id;
            for (int i = 0; i < legendItems.Count; i++)
            {
                LegendItem legendItem = legendItems[i];
                // Uses the static FilledRegionType; if GetTelbeLixTextAndFilledRegionTypes has not
                // run it is null and this line throws.
                FilledRegion filledRegion =
                    FilledRegion.Create(DocInfo.Doc, FilledRegionType.Id, viewId, legendItems[i].BoxFrames);
                // Writing Text into Comments makes the filter rule on ALL_MODEL_INSTANCE_COMMENTS
                // select this region, so the legend box falls under the same filter as the members
                // of that type.
                filledRegion.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set(legendItem.Text); 
                legendItem.FilledRegionElement = filledRegion;
            }
        }

        private static void SetTextInLegendBoxes(List<LegendItem> legendItems, View draftingView)
        {
            for (int i = 0; i < legendItems.Count; i++)
            {
                // Every note uses the shared TextNoteOptions, so all labels get the text note type
                // found or created earlier.
                TextNote.Create(DocInfo.Doc, draftingView.Id, legendItems[i].TextInsertionPoint, legendItems[i].Text,
                    TextNoteOptions);
            }
        }
        
        /// <summary>
        /// Builds the four corners, joins them into one closed loop, and wraps that loop in a list.
        /// </summary>
        private List<CurveLoop> CreateLegendItemBoxFrames(XYZ boxInsertionPoint)
        {
            List<XYZ> vertices = CreateVertices(boxInsertionPoint);
            CurveLoop boxFrame = CreateBoxFrame(vertices);
            List<CurveLoop> boxFrames = CreateBoxFrames(boxFrame);
            return boxFrames;
        }
        
        private List<XYZ> CreateVertices(XYZ insertionPoint)
        {
            XYZ vertice1 = insertionPoint;
            // Corners run counter-clockwise from the insertion point: (x,y), (x+w,y), (x+w,y+w),
            // (x,y+h); the third corner's Y uses BoxWidth, which equals BoxHeight at 1.564.
            XYZ vertice2 = new XYZ(insertionPoint.X + BoxWidth, insertionPoint.Y, 0);
            XYZ vertice3 = new XYZ(insertionPoint.X + BoxWidth, insertionPoint.Y + BoxWidth, 0);
            XYZ vertice4 = new XYZ(insertionPoint.X, insertionPoint.Y + BoxHeight, 0);
            List<XYZ> vertices = new List<XYZ>() { vertice1, vertice2, vertice3, vertice4 };
            return vertices;
        }
        
        private CurveLoop CreateBoxFrame(List<XYZ> vertices)
        {
            List<XYZ> closedVertices = new List<XYZ>(vertices);
            // Repeating the first vertex closes the list, so the loop below makes four lines, the
            // last one returning to the start as a closed CurveLoop needs.
            closedVertices.Add(vertices[0]);
            CurveLoop boxFrame = new CurveLoop();
            for (int j = 0; j < closedVertices.Count - 1; j++)
            {
                Line line = Line.CreateBound(closedVertices[j], closedVertices[j + 1]);
                boxFrame.Append(line);
            }

            return boxFrame;
        }
        
        private List<CurveLoop> CreateBoxFrames(CurveLoop boxFrame)
        {
            List<CurveLoop> boxFrames = new List<CurveLoop>();
            boxFrames.Add(boxFrame);
            return boxFrames;
        }

        private XYZ GetTextInsertionPoint(XYZ insertionPoint)
        {
            // For a box at (0, 4.4) the first point is (1.564, 5.182), at the box's right edge and
            // mid-height; shifting by (0.463, 0.575) gives (2.027, 5.757).
            XYZ firstTextPoint = new XYZ(insertionPoint.X + BoxWidth, insertionPoint.Y + BoxWidth / 2, 0);
            XYZ secondTextPoint = firstTextPoint.Add(new XYZ(DistanceBetweenBoxAndText, DistanceToMoveUpText, 0));
            return secondTextPoint;
        }
        
        private static TextNoteOptions GenerateTextNoteOptions()
        {
            ElementId textElementId = CreateTelbeLixTextNoteTypeOrUseExisting();
            TextNoteOptions options = new TextNoteOptions();
            // Only TypeId is set; the other options keep their defaults.
            options.TypeId = textElementId;
            return options;
        }
        
        private static ElementId CreateTelbeLixTextNoteTypeOrUseExisting()
        {
            // The type list is collected once and passed to both the lookup and the duplication.
            List<ElementId> textNoteTypeIds = GetAllTextNoteTypeIds();
            ElementId textFamilyId;
            // When the named type exists, the lookup runs a second time to fetch its Id; otherwise
            // a new type is made by duplication.
            if (IsThereTelbeLixTextFamily(textNoteTypeIds))
            {
                textFamilyId = GetTelbeLixTextFamily(textNoteTypeIds);
            }
            else
            {
                TextNoteType textNoteType = CreateTelbeLixTextNoteType(textNoteTypeIds);
                textFamilyId = textNoteType.Id;
            }

            return textFamilyId;
        }
        
        private static List<ElementId> GetAllTextNoteTypeIds()
        {
            List<ElementId> textNoteTypeIds = new FilteredElementCollector(DocInfo.Doc).OfClass(typeof(TextNoteType))
                .ToElementIds().ToList();
            return textNoteTypeIds;
        }
        
        private static bool IsThereTelbeLixTextFamily(List<ElementId> textNoteTypeIds)
        {
            ElementId telbeLixFamily = GetTelbeLixTextFamily(textNoteTypeIds);
            if (telbeLixFamily == null) return false;
            return true;
        }

        private static ElementId GetTelbeLixTextFamily(List<ElementId> textNoteTypeIds)
        {
            // Matches by exact Name; FirstOrDefault yields null when no type carries
            // telbeLixTextFamilyName, and IsThereTelbeLixTextFamily treats that as absent.
            ElementId legendTextNoteType = textNoteTypeIds.Select(x => DocInfo.Doc.GetElement(x)).Cast<TextNoteType>()
                .Where(x => x.Name == telbeLixTextFamilyName)
                .Select(x => x.Id).FirstOrDefault();
            return legendTextNoteType;
        }
        
        private static TextNoteType CreateTelbeLixTextNoteType(List<ElementId> textNoteTypeIds)
        {
            TextNoteType telbeLixTextNote = DuplicateTextNoteType(textNoteTypeIds);
            telbeLixTextNote = SetTelbeLixTextNoteTypeParameters(telbeLixTextNote);
            return telbeLixTextNote;
        }
        
        private static TextNoteType DuplicateTextNoteType(List<ElementId> textNoteTypeIds)
        {
            // The first id the collector returns becomes the template, whatever its font; its
            // settings are overwritten afterwards.
            ElementId arialTextNoteId = textNoteTypeIds.FirstOrDefault();
            if (arialTextNoteId == null)
            {
                TaskDialog.Show("Erro", "Não há nenhuma família de texto carregada no projeto.");
            }

            TextNoteType textCandidate = DocInfo.Doc.GetElement(arialTextNoteId) as TextNoteType;
            // The copy is named telbeLixTextFamilyName, so later lookups find it instead of
            // creating another.
            TextNoteType newText = textCandidate.Duplicate(telbeLixTextFamilyName) as TextNoteType;
            return newText;
        }

        private static TextNoteType SetTelbeLixTextNoteTypeParameters(TextNoteType telbeLixTextNote)
        {
            Parameter telbeLixTextBold = telbeLixTextNote.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD);
            Parameter telbeLixTextBorderOffset = telbeLixTextNote.get_Parameter(BuiltInParameter.LEADER_OFFSET_SHEET);
            Parameter telbeLixTextBorderWidth = telbeLixTextNote.get_Parameter(BuiltInParameter.TXT_BORDER_WIDTH);
            Parameter telbeLixTextFamilyName = telbeLixTextNote.get_Parameter(BuiltInParameter.LEGEND_COMPONENT);
            Parameter telbeLixTextHeight = telbeLixTextNote.get_Parameter(BuiltInParameter.TEXT_SIZE);
            Parameter telbeLixTextFont = telbeLixTextNote.get_Parameter(BuiltInParameter.TEXT_FONT);
            Parameter telbeLixTextIsItalic = telbeLixTextNote.get_Parameter(BuiltInParameter.TEXT_STYLE_ITALIC);
            Parameter telbeLixTextIsUnderlined = telbeLixTextNote.get_Parameter(BuiltInParameter.TEXT_STYLE_UNDERLINE);
            Parameter telbeLixTextIsStrikeout = telbeLixTextNote.get_Parameter(BuiltInParameter.TEXT_STYLE_STRIKEOUT);
            Parameter telbeLixTextIsShownInBox = telbeLixTextNote.get_Parameter(BuiltInParameter.TEXT_BOX_VISIBILITY);
            Parameter telbeLixTextTabSize = telbeLixTextNote.get_Parameter(BuiltInParameter.TEXT_TAB_SIZE);
            Parameter telbeLixTextWidthFactor = telbeLixTextNote.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE);
                    
            // Lengths are in feet: 1 / 32 / 12 is a 1/32 inch border offset, 3.0 / 32 / 12 a 3/32
            // inch text size, and 74.5 / 32 / 12 a tab size of about 2.33 inches.
            telbeLixTextBold.Set(0);
            telbeLixTextBorderOffset.Set(1d / 32 / 12);
            telbeLixTextBorderWidth.Set(0);
            telbeLixTextFamilyName.Set(0);
            telbeLixTextHeight.Set(3.0d / 32 / 12);
            // The font is set to Arial whatever the template used.
            telbeLixTextFont.Set("Arial");
            telbeLixTextIsItalic.Set(0);
            telbeLixTextIsUnderlined.Set(0);
            telbeLixTextIsStrikeout.Set(0);
            telbeLixTextIsShownInBox.Set(0);
            telbeLixTextWidthFactor.Set(1);
            telbeLixTextTabSize.Set(74.5d / 32 / 12);

            return telbeLixTextNote;
        }
        
        private static FilledRegionType CreateTelbeLixFilledRegionTypeOrUseExisting()
        {
            // Returns every FilledRegionType in the document; nothing here checks the fill
            // pattern.
            List<FilledRegionType> solidFilledRegionTypes = GetAllSolidFilledRegionTypes();
            FilledRegionType filledRegionTypeId;
            // As with the text type, an existing type is looked up twice, and otherwise a new one
            // is duplicated.
            if (IsThereTelbeLixFilledRegionType(solidFilledRegionTypes))
            {
                filledRegionTypeId = GetTelbeLixFilledRegionType(solidFilledRegionTypes);
            }
            else
            {
                filledRegionTypeId = CreateTelbeLixFilledRegionType(solidFilledRegionTypes);
            }

            return filledRegionTypeId;
        }
        
        private static List<FilledRegionType> GetAllSolidFilledRegionTypes()
        {
            List<FilledRegionType> solidFilledRegionTypes = new FilteredElementCollector(DocInfo.Doc)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .ToList();
            return solidFilledRegionTypes;
        }
        
        private static bool IsThereTelbeLixFilledRegionType(List<FilledRegionType> solidFilledRegionTypes)
        {
            FilledRegionType telbeLixFilledRegionType = GetTelbeLixFilledRegionType(solidFilledRegionTypes);
            if (telbeLixFilledRegionType == null) return false;
            return true;
        }

        private static FilledRegionType GetTelbeLixFilledRegionType(List<FilledRegionType> solidFilledRegionTypes)
        {
            // Exact Name match; null when no type is called telbeLixFilledRegionFamilyName.
            FilledRegionType telbeLixFilledRegionType = solidFilledRegionTypes.FirstOrDefault(
                x => x.Name == telbeLixFilledRegionFamilyName);
            return telbeLixFilledRegionType;
        }
        
        private static FilledRegionType CreateTelbeLixFilledRegionType(List<FilledRegionType> filledRegionTypeIds)
        {
            FilledRegionType telbeLixFilledRegion = DuplicateFilledRegionType(filledRegionTypeIds);
            telbeLixFilledRegion = SetTelbeLixFilledRegionTypeParameters(telbeLixFilledRegion);
            return telbeLixFilledRegion;
        }
        
        private static FilledRegionType DuplicateFilledRegionType(List<FilledRegionType> solidFilledRegionTypes)
        {
            // The first type in collector order becomes the template, and its fill pattern stays
            // on the copy.
            FilledRegionType solidCandidate = solidFilledRegionTypes.FirstOrDefault();

            if (solidCandidate == null)
            {
                TaskDialog.Show("Erro", "Não há nenhuma família de filled region carregada no projeto.");
            }

            // Duplicating under the fixed name lets later runs find and reuse this type.
            FilledRegionType newRegion = solidCandidate.Duplicate(telbeLixFilledRegionFamilyName) as FilledRegionType;
            return newRegion;
        }

        private static FilledRegionType SetTelbeLixFilledRegionTypeParameters(FilledRegionType telbeLixFilledRegionType)
        {
            // Each parameter is identified by its BuiltInParameter, and the local names do not
            // always match it; foreGroundColor, for example, holds LINE_WEIGHT.
            Parameter closeHiddenLines = telbeLixFilledRegionType.get_Parameter(BuiltInParameter.FILLED_REGION_CLOSE_GAPS_IN_HIDDEN_LINE_VIEWS);
            Parameter isMaskingRegion = telbeLixFilledRegionType.get_Parameter(BuiltInParameter.FILLED_REGION_MASKING);
            Parameter lineStyle = telbeLixFilledRegionType.get_Parameter(BuiltInParameter.FILL_PATTERN_BACKGROUND);
            Parameter weight = telbeLixFilledRegionType.get_Parameter(BuiltInParameter.FILL_PATTERN_COLOR);
            Parameter foreGroundColor = telbeLixFilledRegionType.get_Parameter(BuiltInParameter.LINE_WEIGHT);
            Parameter fillPattern = telbeLixFilledRegionType.get_Parameter(BuiltInParameter.FILL_PATTERN);
            Parameter visibility = telbeLixFilledRegionType.get_Parameter(BuiltInParameter.HIDE_AT_DISTANCE_PARAM);

            // Turns masking off, sets FILL_PATTERN_COLOR to 0 and LINE_WEIGHT to 1, turns gap
            // closing off and sets HIDE_AT_DISTANCE_PARAM to 0, all as integer values.
            isMaskingRegion.Set(0);
            weight.Set(0);
            foreGroundColor.Set(1);
            closeHiddenLines.Set(0);
            visibility.Set(0);

            return telbeLixFilledRegionType;
        }
    }
}
