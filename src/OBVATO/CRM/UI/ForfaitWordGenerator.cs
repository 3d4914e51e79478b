/*
 * Turns a sales plan into a Word order form or service-contract document by filling a template's
 * tags, section switches and generated tables. SendToWord works on the clone made in the
 * constructor: it switches off active PJB items and recalculates, lets the user choose the renewal
 * contract when the plan has no purchase amounts, picks a French or English template, sets the
 * culture, and registers text values and table callbacks with the word generator before merging.
 * The static Fusion methods are those callbacks; each inserts a table at the range it is given,
 * reads items through the plan's default collection view, and folds grouped items into their
 * parent's row. FusionJB switches PJB items back on and recalculates, so any callback reads
 * whatever totals the plan holds when it runs. The caller's culture is restored in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Xml.Serialization;
using OBVATO.Core.CRM;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Word;
using OBVATO.Licensing;
using OBVATO.Utilities;
using Microsoft.Office.Interop.Word;
using Window = System.Windows.Window;

namespace OBVATO.CRM.UI
{
    /// <summary>
    /// Renders one plan into a Word document. SendToWord is the only public entry point; the static
    /// Fusion methods are handed to the word generator as range callbacks, and each builds one
    /// table at the range it receives.
    /// </summary>
    public class ForfaitWordGenerator
    {
        /// <summary>
        /// Every later step reads and changes the result of Clone(false), not the plan passed in:
        /// SendToWord and FusionJB switch IsActive on its items and call CalculateTotal on it.
        /// </summary>
        public ForfaitWordGenerator(Plan plan)
        {
            CurrentPlan = plan.Clone(false);
        }

        /// <summary>
        /// Set once by the constructor and read only by SendToWord.
        /// </summary>
        private Plan CurrentPlan { get; set; }

        /// <summary>
        /// Runs the whole merge: adjusts the PJB items, picks a template, fills tags and sections
        /// under a temporary culture, then shows the document and sets its default save path and
        /// name. It returns without creating a document when the template file is missing, and
        /// returns before the document is shown when the progress run reports false.
        /// </summary>
        public void SendToWord()
        {
            // Templates are looked up in a folder resolved from the current context; the four file
            // names below are joined to this path.
            string wordpath = JCPathHelper.GetJcSrvPathFromContext(OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.Contexts>.Instance.CurrentContext, @"jcsource\WINWORD");
            Plan plan = CurrentPlan;
            // yPjb records which PJB item was active on entry: 0 for none, 1 for PJB1, 2 for PJB2.
            // Each active one found overwrites it, so with both active the value comes from
            // whichever appears later in PlanItems.
            int yPjb = 0;
            // pjb1 and pjb2 keep references to the PJB items even when they are inactive; FusionJB
            // later switches them on one at a time.
            PlanItem pjb1 = null;
            PlanItem pjb2 = null;

            // Active PJB items are switched off here so the totals used by the tags and tables are
            // first computed without them.
            foreach (PlanItem item in plan.PlanItems)
            {
                if (item.ProductItemRef.BaseCode == "PJB1")
                {
                    pjb1 = item;
                    if (item.IsActive)
                    {
                        item.IsActive = false; yPjb = 1;
                    }
                }
                else if (item.ProductItemRef.BaseCode == "PJB2")
                {
                    pjb2 = item;
                    if (item.IsActive)
                    {
                        item.IsActive = false; yPjb = 2;
                    }
                }
            }
            // Totals are recalculated only when an item was actually switched off; otherwise the
            // clone's totals are used as they are.
            if (yPjb > 0) plan.CalculateTotal(true);

            // A renewal candidate is a Neutral-mode plan where no item carries a purchase amount,
            // a null BuyTotal counting as zero. Items with BuyTotal null, 0 and 0 qualify; one
            // item at 10 does not.
            bool _isRenewServices = plan.BuyMode == PlanBuyModeEnum.Neutral && !plan.PlanItems.Any(x => x.BuyTotal.GetValueOrDefault() != 0);
            bool isRenewCS = _isRenewServices;

            // The user is asked only when the plan qualifies. Answering No falls back to the
            // order-form template, and the choice also drives FusionAchat and the default file
            // name.
            if (isRenewCS) isRenewCS = JCMsgBox.ShowYesNo("Désirez-vous utiliser le document de Renouvellement de contrat de service ?", MessageBoxYesNoAction.YesNoDefaultYes, "", MessageBoxImage.Question) == MessageBoxResult.Yes;
            string tmpfile;

            // A null language or the code fr selects the French templates; any other code selects
            // the English ones.
            if (plan.MatterRef.Language == null || plan.MatterRef.Language.Code == "fr")
            {
                if (isRenewCS)
                    tmpfile = Path.Combine(wordpath, @"Contrat de services 2017.dotx");
                else
                    tmpfile = Path.Combine(wordpath, @"Bon de commande 2017.dotx");
            }
            else
            {
                if (isRenewCS)
                    tmpfile = Path.Combine(wordpath, @"Contrat de services 2017 ANGLAIS.docx");
                else
                    tmpfile = Path.Combine(wordpath, @"Bon de commande 2017 - Anglais.docx");
            }
            // The check happens before any Word document is created or the culture is changed, so
            // the early return leaves nothing to undo.
            if (!File.Exists(tmpfile))
            {
                JCMsgBox.ShowError(string.Format("Le fichier {0} n'existe pas", tmpfile), "", null);
                return;
            }

            Document resDoc = WordApplicationHelper.NewDocument(tmpfile, false, plan.Context);

            // Saved so the finally block can put back the caller's culture whatever happens during
            // the merge.
            CultureInfo oifr = CultureInfo.CurrentCulture;

            try
            {
                // The same language test as the template choice picks fr-ca or en-ca.
                string lang = plan.MatterRef.Language == null || plan.MatterRef.Language.Code == "fr" ? "fr-ca" : "en-ca";
                // Setting the current culture makes ToShortDateString and the N2 amounts below
                // follow that locale, and the next line forces the short date pattern to
                // dd/MM/yyyy for both languages.
                CultureInfo.CurrentCulture = new CultureInfo(lang);
                CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";
                // UIStrings follows the same culture so the labels written into the tables match
                // the template language.
                UIStrings.Culture = CultureInfo.CurrentCulture;

                FieldLoader90 loader = new FieldLoader90(plan.Context);
                loader.MatterRef = plan.MatterRef;


                string typefact = "";

                // The type text is the localized plan status followed by the product description,
                // joined by a spaced dash.
                typefact = new EnumPlanStatusConverter().Convert(plan.PlanStatus, null, null, UIStrings.Culture).ToString();
                typefact = typefact + " - " + (string) plan.ProductRef.Description;
                
                // ShowAll is saved and forced on for the duration of the merge; it is put back to
                // the saved value only once the merge succeeds.
                bool shwall = resDoc.ActiveWindow.ActivePane.View.ShowAll;
                resDoc.ActiveWindow.ActivePane.View.ShowAll = true;

                JCUndetermintateWizardModel progress = new JCUndetermintateWizardModel("", null);
                // The lambda runs under a progress wizard. It first sorts the default view of
                // PlanItems by ProductItemRef; FusionAchat, FusionService and FusionAbonnement
                // read items through that same default view, so their rows come out in this order.
                // A false result ends the method before the document is shown, and finally still
                // restores the culture.
                bool ret = progress.Start(() =>
                {
                    ((ListCollectionView)CollectionViewSource.GetDefaultView(plan.PlanItems)).CustomSort = new DelegateComparer<PlanItem>((i1, i2) => i1.ProductItemRef.CompareTo(i2.ProductItemRef));

                    ValriRioWordGenerator wordgen = new ValriRioWordGenerator(resDoc, loader, loader.Context);
                    wordgen.SetTagReplacement("D50_no", plan.MatterRef.Number);
                    wordgen.SetTagReplacement("F123_type_facture", typefact);
                    wordgen.SetTagReplacement("F127_mesint", plan.Number.ToString());
                    // The limit date is the day before Begin, printed with the dd/MM/yyyy pattern
                    // set above; with no Begin the tag is emptied.
                    wordgen.SetTagReplacement("F129_datelim", plan.Begin.HasValue ? plan.Begin.Value.AddDays(-1).ToShortDateString() : "");
                    // These four tags are bound to callbacks that receive a Word range and insert
                    // a table there. Each lambda captures the plan, so it reads the plan's state
                    // at the moment the generator calls it.
                    wordgen.SetTagReplacement(@"F135_conD", new ValriRioWordGenerator.ReplaceRangeFunc((x, y) => FusionAbonnement(x, plan)));
                    wordgen.SetTagReplacement(@"F137_conDNT", new ValriRioWordGenerator.ReplaceRangeFunc((x, y) => FusionService(x, plan)));
                    wordgen.SetTagReplacement(@"F131_conH", new ValriRioWordGenerator.ReplaceRangeFunc((x, y) => FusionAchat(x, plan, isRenewCS)));
                    // FusionJB gets pjb1 only when yPjb is 1, so the first-year column appears
                    // only when PJB1 was the active item; pjb2 is always passed.
                    wordgen.SetTagReplacement(@"F139_conJB", new ValriRioWordGenerator.ReplaceRangeFunc((x, y) => FusionJB(x, plan, yPjb == 1 ? pjb1 : null, pjb2)));

                    // This string and the two amounts below are computed now, from totals that
                    // exclude the PJB items, not when the document is merged.
                    wordgen.SetTagReplacement("F149_soldep", plan.PeriodicTotal.ToString("N2"));

                    // The amount due adds the service and purchase totals, plus the periodic total
                    // in Neutral mode. BuyServiceTotal 100, BuyTotal 200 and PeriodicTotal 50 give
                    // 350.00 in Neutral mode and 300.00 otherwise.
                    double solde = plan.BuyServiceTotal + plan.BuyTotal;
                    if (plan.BuyMode == PlanBuyModeEnum.Neutral) solde += plan.PeriodicTotal;

                    wordgen.SetTagReplacement("F146_totfac", solde.ToString("N2"));
                    wordgen.SetTagReplacement("F150_apayer", solde.ToString("N2"));
                    // The recap table goes into the first recap tag; the other four recap tags are
                    // replaced with empty text.
                    wordgen.SetTagReplacement(@"F153_TabRec1", new ValriRioWordGenerator.ReplaceRangeFunc((x, y) => FusionRecapitulatif(x, plan)));
                    wordgen.SetTagReplacement("F154_TabRec2", "");
                    wordgen.SetTagReplacement("F155_TabRec3", "");
                    wordgen.SetTagReplacement("F156_TabRec4", "");
                    wordgen.SetTagReplacement("F157_TabRec5", "");

                    // Only active items whose product has at least one active price count for the
                    // section switches below, matching the filter the table builders use.
                    var fitems = plan.PlanItems.Where(x => x.IsActive && x.ProductItemRef.ProductItemPrices.Any(y => y.IsActive)).ToList();

                    // Each section tag is kept or dropped by its flag: jcac and jcrc share one
                    // condition, jcim and jcfa are always dropped, and jcjb is kept only when a
                    // PJB item was active on entry.
                    wordgen.ProcessSectionTag("jcac", plan.BuyMode == PlanBuyModeEnum.Neutral && fitems.Any(x => !x.ProductItemRef.IsService));
                    wordgen.ProcessSectionTag("jcab", plan.BuyMode == PlanBuyModeEnum.ChangeCurrentPlan);
                    wordgen.ProcessSectionTag("jcsf", fitems.Any(x => x.ProductItemRef.IsService));
                    wordgen.ProcessSectionTag("jcrc", plan.BuyMode == PlanBuyModeEnum.Neutral && fitems.Any(x => !x.ProductItemRef.IsService));
                    wordgen.ProcessSectionTag("jcim", false);
                    wordgen.ProcessSectionTag("jcfa", false);
                    wordgen.ProcessSectionTag("jcmp", plan.BuyMode == PlanBuyModeEnum.Neutral || fitems.Any(x => x.ProductItemRef.IsService));
                    wordgen.ProcessSectionTag("jcjb", yPjb > 0);

                    // Called last, after every replacement and section flag has been registered.
                    wordgen.FusionDocument();
                });

                if (!ret)
                    return;

                // Moves the selection to the start of the whole story so the document opens at its
                // top.
                object unit = WdUnits.wdStory;
                object what = Type.Missing;
                resDoc.ActiveWindow.Selection.HomeKey(ref unit, ref what);

                resDoc.ActiveWindow.ActivePane.View.ShowAll = shwall;
                resDoc.ActiveWindow.Visible = true;
                // Failures to bring the window or Word to the front are ignored; the document has
                // already been made visible.
                try
                {
                    resDoc.ActiveWindow.Activate();
                    resDoc.Application.Activate();
                }
                catch
                {
                };

                // The default save folder is set only when a path can be built for the matter.
                JCJaltetroPathBuilder builder = new JCJaltetroPathBuilder(null);
                string path = builder.GetBusinessObjectPath(plan.MatterRef, null);
                if (!String.IsNullOrEmpty(path))
                {
                    WordApplicationHelper.SetDefaultSavePath(resDoc, path);
                }
                try
                {
                    // For a renewal the name is the contract prefix, the product description and
                    // the plan years: one year when Begin and End share it, otherwise the Begin
                    // year then the End year, and no year unless both are set. Any other document
                    // gets the proposal prefix and the description. Exceptions while naming are
                    // swallowed so the open document is not affected.
                    string name="";
                    if (isRenewCS)
                    {
                        name = "Contrat de services pour " + (string) plan.ProductRef.Description;
                        if (plan.End.HasValue && plan.Begin.HasValue)
                        {
                            if (plan.End.Value.Year == plan.Begin.Value.Year)
                            {
                                name = name + " " + plan.End.Value.Year.ToString();
                            }
                            else
                            {
                                name = name + " " + plan.Begin.Value.Year.ToString() + " " + plan.End.Value.Year.ToString();
                            }
                        }
                    }
                    else
                    {
                        name = "Proposition OBVATO pour " + (string) plan.ProductRef.Description;
                    }
                                WordApplicationHelper.SetDefaultSaveName(resDoc, name);
                }
                catch { }
            }
            finally
            {
                // Runs on every exit once the try has started, including the return when the
                // progress run fails.
                CultureInfo.CurrentCulture = oifr;
                UIStrings.Culture = CultureInfo.CurrentCulture;
            }
        }

        /// <summary>
        /// Builds the purchase table for non-service items: a header row, one row per ungrouped
        /// item, then the closing rows. Column 2 holds purchase amounts and column 3 recurring
        /// service amounts; in renewal mode column 2 is narrow and left empty and no headers are
        /// written. Always returns true.
        /// </summary>
        private static bool FusionAchat(Range range, Plan plan, bool renewCS)
        {
            ListCollectionView collectionView = CollectionViewSource.GetDefaultView(plan.PlanItems) as ListCollectionView;
            // Items come from the default view so they follow the sort set in SendToWord; only
            // active non-service items with an active price are kept.
            List<PlanItem> items = collectionView.Cast<PlanItem>().Where(x => x.IsActive && !x.ProductItemRef.IsService && x.ProductItemRef.ProductItemPrices.Any(y => y.IsActive)).ToList();

            List<PlanItem> groupedItemList = new List<PlanItem>();

            // An item whose GroupWithId names another item still in the list is moved to
            // groupedItemList, and its amounts are later added to that item's row. The loop walks
            // a copy because items shrinks as it runs, and the test uses the shrinking list: if B
            // groups with C and is moved first, an item A grouping with B stays as its own row.
            foreach (PlanItem item in items.ToList())
            {
                int groupwith = item.ProductItemRef.GroupWithId;
                if (groupwith != 0 && items.Any(x => x.ProductItemId == groupwith))
                {
                    groupedItemList.Add(item);
                    items.Remove(item);
                }
            }

            // In renewal mode a USA or USAA item is attached to the JEDF item, or to JED when
            // there is no JEDF, by writing that item's product Id into its own product's
            // GroupWithId; both must still be in the ungrouped list.
            if (renewCS)
            {
                var xitem = items.FirstOrDefault(x => x.ProductItemRef.BaseCode == "USA" || x.ProductItemRef.BaseCode == "USAA");
                var jyitem = items.FirstOrDefault(x => x.ProductItemRef.BaseCode == "JEDF");
                if (jyitem == null)
                    jyitem = items.FirstOrDefault(x => x.ProductItemRef.BaseCode == "JED");
                if (xitem != null && jyitem != null)
                {
                    xitem.ProductItemRef.GroupWithId = jyitem.ProductItemRef.Id;
                    groupedItemList.Add(xitem);
                    items.Remove(xitem);
                }
            }

            // The ratio stays 1 unless some remaining item has a service amount, in which case the
            // plan's ServiceRatio applies and an adjustment row is added.
            double ratio = 1;

            if (items.Any(x => x.ServiceTotal.HasValue)) ratio = plan.ServiceRatio;

            // Rows below the items are a blank row, the optional adjustment row, subtotal, GST,
            // QST, a border row and the total. With 4 items and a ratio of 1 the table has 4 + 7 =
            // 11 rows and the total sits in row 11.
            int rows = items.Count();
            int margin = 3;

            int bottomline = 7;
            if (ratio != 1) bottomline++;

                        // ils sums, over the item rows, each service amount after the ratio minus
                        // before it. An amount of 120 with a ratio of 0.75 adds 90.00 - 120 = -30.
                        double ils = 0;
            // Table de 3 colonnes

            Table table = range.Document.Tables.Add(range, rows + bottomline, margin);
            // Widths are in points; all three columns are sized explicitly, and paragraph indents
            // and tab stops inside the table are reset.
            table.Rows.LeftIndent = 25;

            if (renewCS)
            {
                table.Columns[1].SetWidth(310, WdRulerStyle.wdAdjustSameWidth);
                table.Columns[2].SetWidth(20, WdRulerStyle.wdAdjustSameWidth);
            }
            else
            {
                table.Columns[1].SetWidth(310, WdRulerStyle.wdAdjustSameWidth);
                table.Columns[2].SetWidth(70, WdRulerStyle.wdAdjustSameWidth);
            }
            table.Columns[3].SetWidth(70, WdRulerStyle.wdAdjustSameWidth);

            table.Range.ParagraphFormat.LeftIndent = 0;
            table.Range.ParagraphFormat.RightIndent = 0;
            table.Range.ParagraphFormat.TabStops.ClearAll();

            Cell cell;
            // Achat
            for (int i = 2; i <= rows + 1; i++)
            {
                // Item rows start at row 2, so row i shows items[i - 2].
                cell = table.Cell(i, 1);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
                // Renewal rows use TexteCS as is; other rows pass TexteSoumission through
                // FormatValue.
                if (renewCS)
                    cell.Range.Text = items[i - 2].TexteCS;
                else
                    cell.Range.Text = ValriRioWordGenerator.FormatValue(items[i - 2].TexteSoumission);

                                                // In renewal mode the JEDF or JED row also gets the
                                                // text of each grouped USA or USAA item that has a
                                                // purchase or service amount, with xxx replaced by
                                                // its quantity plus one, so a quantity of 2 prints
                                                // 3.
                                                if (renewCS && (items[i-2].ProductItemRef.BaseCode == "JEDF" || items[i - 2].ProductItemRef.BaseCode == "JED"))
                {
                    foreach (var jusitem in groupedItemList.Where(x => x.ProductItemRef.BaseCode == "USA" || x.ProductItemRef.BaseCode == "USAA"))
                    {
                        if (jusitem.BuyTotal.HasValue || jusitem.ServiceTotal.HasValue)
                        {
                            string jusiteme;
                            if (renewCS) jusiteme = jusitem.TexteCS; else jusiteme = jusitem.TexteSoumission;
                            jusiteme = jusiteme.Replace("xxx", (jusitem.Quantity + 1).ToString());
                            cell.Range.Text += jusiteme;
                        }
                    }



                }

                // Outside renewal mode the purchase column shows the item's BuyTotal plus that of
                // its grouped items; a sum of zero leaves the cell empty, and a null BuyTotal
                // leaves it untouched.
                if (items[i - 2].BuyTotal.HasValue && !renewCS)
                {
                    Double prix = items[i - 2].BuyTotal.Value;
                    foreach (PlanItem item in groupedItemList.Where(x => x.ProductItemRef.GroupWithId == items[i - 2].ProductItemId))
                    {
                        if (item.BuyTotal.HasValue) prix += item.BuyTotal.Value;
                    }
                    cell = table.Cell(i, 2);
                    cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                    cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                    if (prix != 0)
                        cell.Range.Text = prix.ToString("N2");
                    else
                        cell.Range.Text = "";
                }
                // The service column is filled the same way in both modes. The cell shows the sum
                // before the ratio, while the difference the ratio makes goes into ils for the
                // adjustment row.
                if (items[i - 2].ServiceTotal.HasValue)
                {
                    Double prix = items[i - 2].ServiceTotal.Value;
                    foreach (PlanItem item in groupedItemList.Where(x => x.ProductItemRef.GroupWithId == items[i - 2].ProductItemId))
                    {
                        if (item.ServiceTotal.HasValue) prix += item.ServiceTotal.Value;
                    }
                    ils += (Math.Round(prix * ratio, 2) - prix);
                    cell = table.Cell(i, 3);
                    cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                    cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                    if (prix != 0)
                        cell.Range.Text = prix.ToString("N2");
                    else
                        cell.Range.Text = "";
                }
            }

            // Column headers are written last, in row 1, and only outside renewal mode.
            if (!renewCS)
            {
                // Titre colonne
                cell = table.Cell(1, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalBottom;
                cell.Range.Font.Bold = 1;
                cell.Range.Text = UIStrings.Txt_WordBuyedHeader;

                cell = table.Cell(1, 3);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalBottom;
                cell.Range.Font.Bold = 1;
                cell.Range.Text = UIStrings.Txt_WordRecuringCostHeader;
            }



            // Montant subvention

            int rown;
            // rown walks the closing rows: rows + 2 is the adjustment row when the ratio is not 1,
            // and the blank row after the items otherwise.
            rown = rows + 2;
            if (ratio != 1)
            {
                cell = table.Cell(rown, 1);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
                // The adjustment text is formatted with plan.End.Value, so End must be set
                // whenever the ratio differs from 1.
                string descx = String.Format(UIStrings.Txt_AjustCSRatio, plan.End.Value);
                if (!renewCS) descx = ValriRioWordGenerator.FormatValue(descx);
                cell.Range.Text = descx;
                cell = table.Cell(rown, 3);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = ils.ToString("N2");
                rown++;
            }
            // Skips one row, leaving a blank line between the last item or adjustment row and the
            // subtotal.
            rown++;
            // Total
            cell = table.Cell(rown, 1);
            // Subtotals come from the plan's properties, not from the cells above.
            cell.Range.Text = UIStrings.Txt_SubTotal;
            if (!renewCS)
            {
                cell = table.Cell(rown, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = plan.BuySubTotal.ToString("N2");
            }
            cell = table.Cell(rown, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.PeriodicSubTotal.ToString("N2");
            rown++;
            cell = table.Cell(rown, 1);
            // The label shows the rate as a percentage, so a GSTRate of 0.05 prints 5. Each tax
            // cell is the subtotal times the rate rounded to cents, so 200 at 0.05 gives 10.00.
            cell.Range.Text = string.Format(UIStrings.Txt_JCTps, (plan.GSTRate * 100));
            if (!renewCS)
            {
                cell = table.Cell(rown, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = (Math.Round(plan.BuySubTotal * plan.GSTRate, 2)).ToString("N2");
            }
            cell = table.Cell(rown, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = (Math.Round(plan.PeriodicSubTotal * plan.GSTRate, 2)).ToString("N2");
            rown++;
            cell = table.Cell(rown, 1);
            // QST rows work like the GST row: 200 at a QSTRate of 0.09975 gives 19.95.
            cell.Range.Text = string.Format(UIStrings.Txt_JCTvq, (plan.QSTRate * 100));
            if (!renewCS)
            {
                cell = table.Cell(rown, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = (Math.Round(plan.BuySubTotal * plan.QSTRate, 2)).ToString("N2");
            }
            cell = table.Cell(rown, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = (Math.Round(plan.PeriodicSubTotal * plan.QSTRate, 2)).ToString("N2");
            rown++;
            // This row stays empty except for a bottom border under the amount columns, drawn
            // above the total.
            cell = table.Cell(rown, 2);
            cell.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleSingle;
            cell = table.Cell(rown, 3);
            cell.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleSingle;
            rown++;
            // Total
            cell = table.Cell(rown, 1);
            // The totals are plan.BuyTotal and plan.PeriodicTotal, taken from the plan rather than
            // added up from the subtotal and tax cells.
            cell.Range.Font.Bold = 1;
            cell.Range.Text = UIStrings.Txt_Total;
            if (!renewCS)
            {
                cell = table.Cell(rown, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Font.Bold = 1;
                cell.Range.Text = plan.BuyTotal.ToString("N2");
            }
            cell = table.Cell(rown, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Font.Bold = 1;
            cell.Range.Text = plan.PeriodicTotal.ToString("N2");

            return true;
        }

        /// <summary>
        /// Builds the two-year PJB subscription table: a title row, a year-heading row, the regular
        /// price, the subsidy, a blank row, then subtotal, GST, QST, border and total rows. Column
        /// 2 is the first year and is filled only when pjb1 is passed; column 3 is the second year.
        /// It switches PJB items on and recalculates the plan, and leaves pjb2 active when it
        /// returns.
        /// </summary>
        private static bool FusionJB(Range range, Plan plan, PlanItem pjb1, PlanItem pjb2)
        {
            // m is the year-heading row and rows counts the eight rows below it, giving a ten-row
            // table.
            int m = 2;
            int n = 3;
            int rows = 8;
            Table tbl = range.Document.Tables.Add(range, m + rows, n);
            tbl.Rows.LeftIndent = 25;
            tbl.Columns[1].SetWidth(310, WdRulerStyle.wdAdjustSameWidth);
            tbl.Columns[2].SetWidth(70, WdRulerStyle.wdAdjustSameWidth);
            tbl.Columns[3].SetWidth(70, WdRulerStyle.wdAdjustSameWidth);
            tbl.Range.ParagraphFormat.LeftIndent = 0;
            tbl.Range.ParagraphFormat.RightIndent = 0;
            tbl.Range.ParagraphFormat.TabStops.ClearAll();
            Cell cell;
            // titre
            cell = tbl.Cell(m + 1 , 1);
            // The regular-price row shows PeriodicSubTotal as it stands when the callback starts,
            // which SendToWord computed without the PJB items; both year columns show the same
            // value.
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
            cell.Range.Text = "Prix régulier de l'abonnement";
            cell.Range.Font.Bold = 1;
            // prix régulier
            if (pjb1 != null)
            {
                cell = tbl.Cell(m + 1, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = plan.PeriodicSubTotal.ToString("N2");
            }
            cell = tbl.Cell(m + 1, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.PeriodicSubTotal.ToString("N2");
            //subvention
            cell = tbl.Cell(m + 2, 1);
            // The subsidy row shows each PJB item's RentPrice, PJB1 under the first year and PJB2
            // under the second.
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
            cell.Range.Text = "Subvention «Plan Jeune Barreau»";
            cell.Range.Font.Bold = 1;
            if (pjb1 != null)
            {
                cell = tbl.Cell(m + 2, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = pjb1.RentPrice.Value.ToString("N2");
            }
            cell = tbl.Cell(m + 2, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = pjb2.RentPrice.Value.ToString("N2");
            if (pjb1 != null)
            {
                cell = tbl.Cell(m, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalBottom;
                cell.Range.Font.Bold = 1;
                cell.Range.Text = "Première année";
            }
            cell = tbl.Cell(m, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalBottom;
            cell.Range.Font.Bold = 1;
            cell.Range.Text = "Deuxième année";

            // Row 1 holds the table title, followed by a line break inside the cell.
            cell = tbl.Cell(m - 1, 1);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
            cell.Range.Text = "Frais d'abonnement mensuels" + System.Environment.NewLine;
            cell.Range.Font.Bold = 1;

            // Fills one year column per pass, starting at column 2 when pjb1 is present and always
            // ending at column 3. Before each pass the matching PJB item is switched on, pjb1
            // being switched off first for column 3, and CalculateTotal gives that year's totals.
            // Row labels are written only in the column 3 pass so they appear once.
            for (int i = pjb1 != null ? 2 : 3; i <= 3; i++)
            {
                // Each pass restarts at row 6, just below the blank row after the subsidy.
                int m2 = m + 3;
                m2++;
                // Total
                if (i == 3)
                {
                    cell = tbl.Cell(m2, 1);
                    cell.Range.Text = UIStrings.Txt_SubTotal;
                }
                if (i == 2)
                {
                    if (pjb1 != null) pjb1.IsActive = true;
                }
                else
                {
                    if (pjb1 != null) pjb1.IsActive = false;
                    pjb2.IsActive = true;
                }
                // The subtotal, taxes and total written below all come from this recalculation, so
                // they include the PJB item active for this column.
                plan.CalculateTotal(true);

                cell = tbl.Cell(m2, i);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = plan.PeriodicSubTotal.ToString("N2");
                m2++;
                if (i == 3)
                {
                    cell = tbl.Cell(m2, 1);
                    cell.Range.Text = string.Format(UIStrings.Txt_JCTps, (plan.GSTRate * 100));
                }
                cell = tbl.Cell(m2, i);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = (Math.Round(plan.PeriodicSubTotal * plan.GSTRate, 2)).ToString("N2");
                m2++;
                if (i == 3)
                {
                    cell = tbl.Cell(m2, 1);
                    cell.Range.Text = string.Format(UIStrings.Txt_JCTvq, (plan.QSTRate * 100));
                }
                cell = tbl.Cell(m2, i);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = (Math.Round(plan.PeriodicSubTotal * plan.QSTRate, 2)).ToString("N2");
                m2++;

                // The row before the total only carries a bottom border in this column.
                cell = tbl.Cell(m2, i);
                cell.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleSingle;

                m2++;
                // Total
                if (i == 3)
                {
                    cell = tbl.Cell(m2, 1);
                    cell.Range.Font.Bold = 1;
                    cell.Range.Text = "Montant total à payer";
                }
                cell = tbl.Cell(m2, i);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Font.Bold = 1;
                cell.Range.Text = plan.PeriodicTotal.ToString("N2");
            }
            return true;
        }

        /// <summary>
        /// Builds the two-column table of service items and their purchase amounts: a header row,
        /// one row per ungrouped item, a blank row, subtotal, GST, QST, a border row and the total,
        /// giving rows + 7 rows. Items grouped with another item add their BuyTotal to that item's
        /// row, as in FusionAchat.
        /// </summary>
        private static bool FusionService(Range range, Plan plan)
        {
            ListCollectionView collectionView = CollectionViewSource.GetDefaultView(plan.PlanItems) as ListCollectionView;
            List<PlanItem> items = collectionView.Cast<PlanItem>().Where(x => x.IsActive && x.ProductItemRef.IsService && x.ProductItemRef.ProductItemPrices.Any(y => y.IsActive)).ToList();

            List<PlanItem> groupedItemList = new List<PlanItem>();

            foreach (PlanItem item in items.ToList())
            {
                int groupwith = item.ProductItemRef.GroupWithId;
                if (groupwith != 0 && items.Any(x => x.ProductItemId == groupwith))
                {
                    groupedItemList.Add(item);
                    items.Remove(item);
                }
            }


            // With 3 service items the table has 10 rows; the subtotal is in row 6 and the total
            // in row 10.
            int rows = items.Count();
            int margin = 2;

            // Table de 2 colonnes

            Table table = range.Document.Tables.Add(range, rows + 7, margin);
            table.Rows.LeftIndent = 25;
            table.Columns[1].SetWidth(380, WdRulerStyle.wdAdjustSameWidth);
            table.Columns[2].SetWidth(70, WdRulerStyle.wdAdjustSameWidth);
            table.Range.ParagraphFormat.LeftIndent = 0;
            table.Range.ParagraphFormat.RightIndent = 0;
            table.Range.ParagraphFormat.TabStops.ClearAll();

            Cell cell;
            // Service
            for (int i = 2; i <= rows + 1; i++)
            {
                // Item rows start at row 2; a null BuyTotal leaves the amount cell untouched and a
                // zero sum leaves it empty.
                cell = table.Cell(i, 1);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
                cell.Range.Text = ValriRioWordGenerator.FormatValue(items[i - 2].TexteSoumission);
                if (items[i - 2].BuyTotal.HasValue)
                {
                    Double prix = items[i - 2].BuyTotal.Value;
                    foreach (PlanItem item in groupedItemList.Where(x => x.ProductItemRef.GroupWithId == items[i - 2].ProductItemId))
                    {
                        if (item.BuyTotal.HasValue) prix += item.BuyTotal.Value;
                    }
                    cell = table.Cell(i, 2);
                    cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                    cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                    if (prix != 0)
                        cell.Range.Text = prix.ToString("N2");
                    else
                        cell.Range.Text = "";
                }
            }
            // Titre colonne
            cell = table.Cell(1, 2);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalBottom;
            cell.Range.Font.Bold = 1;
            cell.Range.Text = UIStrings.Txt_WordService; ;
            // Total
            cell = table.Cell(rows + 3, 1);
            // The closing amounts come from the plan's service totals, each tax rounded to cents
            // from BuyServiceSubTotal.
            cell.Range.Text = UIStrings.Txt_SubTotal;
            cell = table.Cell(rows + 3, 2);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.BuyServiceSubTotal.ToString("N2");
            cell = table.Cell(rows + 4, 1);
            cell.Range.Text = string.Format(UIStrings.Txt_JCTps, (plan.GSTRate * 100));
            cell = table.Cell(rows + 4, 2);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = (Math.Round(plan.BuyServiceSubTotal * plan.GSTRate, 2)).ToString("N2");
            cell = table.Cell(rows + 5, 1);
            cell.Range.Text = string.Format(UIStrings.Txt_JCTvq, (plan.QSTRate * 100));
            cell = table.Cell(rows + 5, 2);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = (Math.Round(plan.BuyServiceSubTotal * plan.QSTRate, 2)).ToString("N2");
            cell = table.Cell(rows + 6, 2);
            cell.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleSingle;
            // Total
            cell = table.Cell(rows + 7, 1);
            cell.Range.Font.Bold = 1;
            cell.Range.Text = UIStrings.Txt_Total;
            cell = table.Cell(rows + 7, 2);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Font.Bold = 1;
            cell.Range.Text = plan.BuyServiceTotal.ToString("N2");

            return true;
        }

        /// <summary>
        /// Builds the recurring subscription table from rent amounts, with no header row. When the
        /// plan is in progress or accepted and a published ChangeCurrentPlan plan exists for the
        /// same matter and product, the rows list that earlier plan's items, followed by an
        /// adjustment section showing what changes. The subtotal, tax and total rows always come
        /// from newplan.
        /// </summary>
        private static bool FusionAbonnement(Range range, Plan newplan)
        {
            Plan plan = newplan;

            List<PlanItem> extraitems = new List<PlanItem>();
            List<PlanItem> extraitemsgroups = new List<PlanItem>();
            int extrarows = 0;

            // Only in-progress or accepted plans look for an earlier plan; the first published
            // change-plan match in the list returned by GetPlans is used.
            if (plan.PlanStatus == PlanStatusEnum.InProgress || plan.PlanStatus == PlanStatusEnum.Accepted)
            {
                var plans = PlanHelper.GetPlans(newplan.MatterId, newplan.ProductId, false);
                var oldplan = plans.FirstOrDefault(x => x.BuyMode == PlanBuyModeEnum.ChangeCurrentPlan && x.PlanStatus == PlanStatusEnum.Published);
                if (oldplan != null)
                {
                    // If either plan has an active item whose base code starts with PJB, the
                    // comparison is skipped and the plain table for newplan is built.
                    if (oldplan.PlanItems.Any(x => x.ProductItemRef.BaseCode.StartsWith("PJB") && x.IsActive) || newplan.PlanItems.Any(x => x.ProductItemRef.BaseCode.StartsWith("PJB") && x.IsActive)) oldplan = null;
                }
                if (oldplan != null)
                {
                    // From here the item rows come from the earlier plan, with its prices synced
                    // first.
                    oldplan.SyncPrices();
                    plan = oldplan;
                    // oldplan2 is a clone of the new plan on the new plan's price list; its
                    // quantities are turned into the difference new minus old.
                    Plan oldplan2 = newplan.Clone(true);
                    oldplan2.PriceListId = newplan.PriceListId;
                    oldplan2.PriceListRef = newplan.PriceListRef;

                    // For each active old item, a matching active item in the clone has the old
                    // quantity subtracted, and a missing one is added as a copy with a negated
                    // quantity. Old 3 and new 5 gives 2; old 3 with no new item gives -3. New
                    // items with no old match keep their full quantity.
                    foreach (var item in oldplan.PlanItems.Where(x => x.IsActive))
                    {
                        PlanItem item2 = oldplan2.PlanItems.FirstOrDefault(x => x.ProductItemId == item.ProductItemId && x.IsActive);
                        if (item2 == null)
                        {
                            item2 = item.Clone();
                            item2.Quantity = -item2.Quantity;
                            oldplan2.PlanItems.Add(item2);
                        }
                        else
                        {
                            item2.Quantity = item2.Quantity - item.Quantity;
                        }
                    }
                    // Prices are synced and totals recalculated on the difference plan before its
                    // RentTotal values are read below.
                    oldplan2.SyncPrices();
                    oldplan2.CalculateTotal(false);

                    extraitems = oldplan2.PlanItems.Where(x => x.IsActive && !x.ProductItemRef.IsService && x.ProductItemRef.ProductItemPrices.Any(y => y.IsActive)).ToList();

                    // The adjustment section appears only when some non-service difference item
                    // has a non-zero quantity; otherwise the earlier plan is dropped and the table
                    // is built from newplan alone.
                    if (extraitems.Count(x => x.Quantity != 0) > 0)
                    {
                        // extrarows starts at 1 for the heading row of the adjustment section.
                        extrarows = 1;
                        // Grouped difference items are split off as in the other tables. Grouped
                        // items with zero quantity are then dropped, and a parent is kept if its
                        // own quantity changed or any remaining grouped item points to it; each
                        // kept parent adds one row.
                        foreach (PlanItem item in extraitems.ToList())
                        {
                            int groupwith = item.ProductItemRef.GroupWithId;
                            if (groupwith != 0 && extraitems.Any(x => x.ProductItemId == groupwith))
                            {
                                extraitemsgroups.Add(item);
                                extraitems.Remove(item);
                            }
                        }
                        extraitemsgroups = extraitemsgroups.Where(x => x.Quantity != 0).ToList();
                        extraitems = extraitems.Where(x => x.Quantity != 0 || extraitemsgroups.Any(y => y.ProductItemRef.GroupWithId == x.ProductItemId)).ToList();
                        extrarows += extraitems.Count();

                        ((ListCollectionView)CollectionViewSource.GetDefaultView(plan.PlanItems)).CustomSort = new DelegateComparer<PlanItem>((i1, i2) => i1.ProductItemRef.CompareTo(i2.ProductItemRef));

                        ((ListCollectionView)CollectionViewSource.GetDefaultView(extraitems)).CustomSort = new DelegateComparer<PlanItem>((i1, i2) => i1.ProductItemRef.CompareTo(i2.ProductItemRef));
                    }
                    else plan = newplan;
                }
            }

            // For the earlier plan the default view was sorted just above; for newplan the sort
            // comes from SendToWord.
            ListCollectionView collectionView = CollectionViewSource.GetDefaultView(plan.PlanItems) as ListCollectionView;
            List<PlanItem> items = collectionView.Cast<PlanItem>().Where(x => x.IsActive && !x.ProductItemRef.IsService && x.ProductItemRef.ProductItemPrices.Any(y => y.IsActive)).ToList();

            List<PlanItem> groupedItemList = new List<PlanItem>();

            foreach (PlanItem item in items.ToList())
            {
                int groupwith = item.ProductItemRef.GroupWithId;
                if (groupwith != 0 && items.Any(x => x.ProductItemId == groupwith))
                {
                    groupedItemList.Add(item);
                    items.Remove(item);
                }
            }

            // rows counts item rows plus the adjustment heading and difference rows; the table
            // adds a blank row, subtotal, GST, QST, border and total. With 4 items and 2
            // differences it has 4 + 3 + 6 = 13 rows and the total in row 13.
            int rows = items.Count()+extrarows;
            int margin = 2;

            // Table de 2 colonnes

            Table table = range.Document.Tables.Add(range, rows + 6, margin);
            table.Rows.LeftIndent = 25;
            table.Columns[1].SetWidth(380, WdRulerStyle.wdAdjustSameWidth);
            table.Columns[2].SetWidth(70, WdRulerStyle.wdAdjustSameWidth);
            table.Range.ParagraphFormat.LeftIndent = 0;
            table.Range.ParagraphFormat.RightIndent = 0;
            table.Range.ParagraphFormat.TabStops.ClearAll();

            Cell cell;

            // Abonnement
            for (int i = 1; i <= items.Count(); i++)
            {
                // Item rows start at row 1 because this table has no header. Amounts are RentTotal
                // plus that of grouped items; a zero sum leaves the cell empty and a null
                // RentTotal leaves it untouched.
                cell = table.Cell(i, 1);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
                cell.Range.Text = ValriRioWordGenerator.FormatValue(items[i - 1].TexteSoumission);
                if (items[i - 1].RentTotal.HasValue)
                {
                    Double prix = items[i - 1].RentTotal.Value;
                    foreach (PlanItem item in groupedItemList.Where(x => x.ProductItemRef.GroupWithId == items[i - 1].ProductItemId))
                    {
                        if (item.RentTotal.HasValue) prix += item.RentTotal.Value;
                    }
                    cell = table.Cell(i, 2);
                    cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                    cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                    if (prix != 0)
                        cell.Range.Text = prix.ToString("N2");
                    else
                        cell.Range.Text = "";
                }
            }

            if (extrarows > 0)
            {
                // The heading goes in the row after the last item, preceded by a line break and
                // drawn in dark red one point larger.
                int m = items.Count()+1;
                cell = table.Cell(m, 1);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
                cell.Range.Text = System.Environment.NewLine + ValriRioWordGenerator.FormatValue("Ajustement à votre abonnement"); ;
                cell.Range.Font.ColorIndex = WdColorIndex.wdDarkRed;
                cell.Range.Font.Size += 1;
                
                // Each difference item takes the next row. A row whose summed RentTotal is zero
                // stays blank but is still counted in the table size.
                for (int i = 1; i <= extraitems.Count; i++)
                {
                    m++;
                    Double prix = 0;
                    if (extraitems[i - 1].RentTotal.HasValue) prix = extraitems[i - 1].RentTotal.Value;
                    foreach (PlanItem item in extraitemsgroups.Where(x => x.ProductItemRef.GroupWithId == extraitems[i - 1].ProductItemId))
                    {
                        if (item.RentTotal.HasValue) prix += item.RentTotal.Value;
                    }
                    if (prix != 0)
                    {
                        string prefix;
                        int q = extraitems[i - 1].Quantity;
                        // The prefix is Retrait for a negative quantity, or for an unchanged
                        // quantity with a negative amount, and Ajout otherwise. The quantity is
                        // made non-negative only while TexteSoumission is read, then restored.
                        if (q < 0 || (q == 0 && prix < 0)) prefix = "Retrait - "; else prefix = "Ajout - ";
                        extraitems[i - 1].Quantity = Math.Abs(extraitems[i - 1].Quantity);
                        cell = table.Cell(m, 1);
                        cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphJustify;
                        cell.Range.Text = ValriRioWordGenerator.FormatValue(prefix + extraitems[i - 1].TexteSoumission);
                        extraitems[i - 1].Quantity = q;
                        cell = table.Cell(m, 2);
                        cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                        cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                        if (prix != 0)
                            cell.Range.Text = prix.ToString("N2");
                        else
                            cell.Range.Text = "";
                    }
                } 

            }

            
            // From here the totals come from newplan, even when the rows above came from the
            // earlier plan.
            plan = newplan;

            // Total
                cell = table.Cell(rows + 2, 1);
                // The subtotal sits at rows + 2, after one blank row following the last item or
                // difference row.
                cell.Range.Text = UIStrings.Txt_SubTotal;
                cell = table.Cell(rows + 2, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = plan.PeriodicSubTotal.ToString("N2");
                cell = table.Cell(rows + 3, 1);
                cell.Range.Text = string.Format(UIStrings.Txt_JCTps, (plan.GSTRate * 100));
                cell = table.Cell(rows + 3, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = (Math.Round(plan.PeriodicSubTotal * plan.GSTRate, 2)).ToString("N2");
                cell = table.Cell(rows + 4, 1);
                cell.Range.Text = string.Format(UIStrings.Txt_JCTvq, (plan.QSTRate * 100));
                cell = table.Cell(rows + 4, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Text = (Math.Round(plan.PeriodicSubTotal * plan.QSTRate, 2)).ToString("N2");
                cell = table.Cell(rows + 5, 2);
                cell.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleSingle;
                // Total
                cell = table.Cell(rows + 6, 1);
                cell.Range.Font.Bold = 1;
                // The last row uses the monthly-total label and PeriodicTotal.
                cell.Range.Text = UIStrings.Txt_WordMontlyTotal;
                cell = table.Cell(rows + 6, 2);
                cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
                cell.Range.Font.Bold = 1;
                cell.Range.Text = plan.PeriodicTotal.ToString("N2");

            return true;

        }

        /// <summary>
        /// Builds a fixed 5 by 5 summary table: a header row for subtotal, GST, QST and total, then
        /// rows for purchases, recurring costs and services, and a grand-total row. Unlike the
        /// other tables, the taxes here come from the plan's own tax properties rather than being
        /// recomputed from rates.
        /// </summary>
        private static bool FusionRecapitulatif(Range range, Plan plan)
        {
            int rows = 5;
            int margin = 5;
            // Table de 5 colonnes, 5 lignes
            Table table = range.Document.Tables.Add(range, rows, margin);
            // This table is not indented, unlike the others.
            table.Rows.LeftIndent = 0;
            table.Columns[1].SetWidth(120, WdRulerStyle.wdAdjustSameWidth);
            table.Columns[2].SetWidth(70, WdRulerStyle.wdAdjustSameWidth);
            table.Columns[3].SetWidth(70, WdRulerStyle.wdAdjustSameWidth);
            table.Columns[4].SetWidth(70, WdRulerStyle.wdAdjustSameWidth);
            table.Columns[5].SetWidth(70, WdRulerStyle.wdAdjustSameWidth);
            table.Range.ParagraphFormat.LeftIndent = 0;
            table.Range.ParagraphFormat.RightIndent = 0;
            table.Range.ParagraphFormat.TabStops.ClearAll();
            Cell cell;
            // titre
            int row = 1;
            cell = table.Cell(row, 2);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalBottom;
            cell.Range.Text = UIStrings.Txt_SubTotal.ToUpper();

            cell = table.Cell(row, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalBottom;
            cell.Range.Text = UIStrings.Txt_WordTps.ToUpper();

            cell = table.Cell(row, 4);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalBottom;
            cell.Range.Text = UIStrings.Txt_WordTvq.ToUpper();

            cell = table.Cell(row, 5);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalBottom;
            cell.Range.Text = UIStrings.Txt_Total.ToUpper();

            // Row 2 lists the purchase amounts, row 3 the recurring amounts and row 4 the service
            // amounts.
            row++;
            cell = table.Cell(row, 1);
            cell.Range.Text = UIStrings.Txt_WordBuyedSoftware;

            cell = table.Cell(row, 2);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.BuySubTotal.ToString("N2");
            cell = table.Cell(row, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.BuyTaxGst.ToString("N2");
            cell = table.Cell(row, 4);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.BuyTaxQst.ToString("N2");
            cell = table.Cell(row, 5);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.BuyTotal.ToString("N2");

            row++;
            cell = table.Cell(row, 1);
            cell.Range.Text = UIStrings.Txt_WordRecuringCostHeader;

            cell = table.Cell(row, 2);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.PeriodicSubTotal.ToString("N2");
            cell = table.Cell(row, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.PeriodicTaxGst.ToString("N2");
            cell = table.Cell(row, 4);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.PeriodicTaxQst.ToString("N2");
            cell = table.Cell(row, 5);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.PeriodicTotal.ToString("N2");

            row++;
            cell = table.Cell(row, 1);
            cell.Range.Text = UIStrings.Txt_WordService;

            cell = table.Cell(row, 2);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.BuyServiceSubTotal.ToString("N2");
            cell = table.Cell(row, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.BuyServiceTaxGst.ToString("N2");
            cell = table.Cell(row, 4);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.BuyServiceTaxQst.ToString("N2");
            cell = table.Cell(row, 5);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Text = plan.BuyServiceTotal.ToString("N2");

            row++;
            cell = table.Cell(row, 1);
            cell.Range.Font.Bold = 1;
            cell.Range.Text = UIStrings.Txt_Total.ToUpper();

            cell = table.Cell(row, 2);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Font.Bold = 1;
            // Each grand-total cell adds the same column of the three rows above from the plan's
            // properties; subtotals of 300, 50 and 100 give 450.00.
            cell.Range.Text = (plan.PeriodicSubTotal + plan.BuySubTotal + plan.BuyServiceSubTotal).ToString("N2");
            cell = table.Cell(row, 3);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Font.Bold = 1;
            cell.Range.Text = (plan.PeriodicTaxGst + plan.BuyTaxGst + plan.BuyServiceTaxGst).ToString("N2");
            cell = table.Cell(row, 4);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Font.Bold = 1;
            cell.Range.Text = (plan.PeriodicTaxQst + plan.BuyTaxQst + plan.BuyServiceTaxQst).ToString("N2");
            cell = table.Cell(row, 5);
            cell.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            cell.VerticalAlignment = WdCellVerticalAlignment.wdCellAlignVerticalTop;
            cell.Range.Font.Bold = 1;
            cell.Range.Text = (plan.PeriodicTotal + plan.BuyTotal + plan.BuyServiceTotal).ToString("N2");

            return true;
        }
    }
}
