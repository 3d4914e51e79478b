/*
 * Fills report pages from the "RPT" repeater, writing one data row into each layout row of the
 * page. Rows of type "20" print only their first cell, while other rows print every cell. A
 * non-empty note is drawn in a white bordered box that runs from a row's second cell to the right
 * edge of its last cell. For rows not of type "20", the note uses the following layout row, so a
 * noted row that would start on the page's last layout row goes to the next page.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace OBVATO.ValriRio.Pdf
{
    public class ShareReportPdfGenerator : ValriRioPdfGenerator
    {
        public ShareReportPdfGenerator(IFieldLoader loader, Context context) : base(loader, context) { }

        protected override void ProcessRecords(IFieldRepeater repeat)
        {
            if (repeat.InitRepeater("RPT", "") > 0)
            {
                while (repeat.NextRepeatRecord(false))
                {
                    PreparePage();

                    List<JCRptRecord> recordList = m_Content.Page.Records.OfType<JCRptRecord>().ToList();
                    for (int i = 0; i < recordList.Count; i++)
                    {
                        // Note and type come from the current data row, not from the layout row at
                        // index i.
                        string note = GetReplaceWith("RPT_Note") as string;
                        string type = GetReplaceWith("RPT_Type") as string;
                        if (type != "20" && !string.IsNullOrEmpty(note) && i == recordList.Count - 1)
                        {
                            BackRepeatRecord(); // report doesn't support widow lines, so force moving it to the next page
                            break;
                        }

                        JCRptRecord record = recordList[i];
                        if (type != "20")
                        {
                            foreach (JCRptCell cell in record.RecordCells)
                            {
                                string text = FusionText(cell.Text);
                                AddText(text, cell);
                            }

                            // The note fills the next layout row, so the index skips it. For
                            // example, with 10 layout rows, a noted row at index 3 fills rows 3
                            // and 4, and the next data row lands on index 5.
                            if (!string.IsNullOrEmpty(note))
                                i++;
                        }
                        else
                        {
                            JCRptCell cell = record.RecordCells.FirstOrDefault();
                            string text = FusionText(cell.Text);
                            AddText(text, cell);
                        }

                        if (!string.IsNullOrEmpty(note))
                        {
                            // For type "20" this is still the same layout row, so the note shares
                            // it, starting at the second cell.
                            record = recordList[i];
                            JCRptCell cell = record.RecordCells.Skip(1).FirstOrDefault();
                            cell = new JCRptCell(cell, new JCRptNextPos());
                            if (m_Content.Config.NotesFontId.HasValue)
                                cell.FontId = m_Content.Config.NotesFontId.Value;

                            JCRptCell lastcell = record.RecordCells.Last();
                            // For example, a second cell at X=1.0 and a last cell at X=5.0 with
                            // W=2.0 give a width of 6.0.
                            cell.Box.W = (lastcell.Box.X + lastcell.Box.W) - cell.Box.X;
                            int offset = type != "20" ? 1 : 1;
                            // The box is inset by 1 unit on the left, top and right, and the note
                            // text below is clipped to this same rectangle.
                            RectangleF r = new(InchToSize(cell.Box.X) + 1, InchToSize(cell.Box.Y) + offset, InchToSize(cell.Box.W) - 2, InchToSize(cell.Box.H) - 1 - offset);
                            ExpertPdf.PdfCreator.RectangleElement rc = new(r.Left, r.Top, r.Width, r.Height);
                            rc.BackColor = new ExpertPdf.PdfCreator.PdfColor(Color.White);
                            rc.Blending = ExpertPdf.PdfCreator.Blending.Normal;
                            rc.Transparency = 100;
                            rc.LineStyle = new ExpertPdf.PdfCreator.LineStyle(0.5f, ExpertPdf.PdfCreator.LineDashStyle.Solid);
                            CurrentPage.AddElement(rc);

                            AddText(note, cell, e =>
                            {
                                e.ClipRectangle = r;
                            });
                        }

                        Repeater.NextRepeatRecord(true); // will print the next row
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the repeater is a ReportRepeater.
        /// </summary>
        public void BackRepeatRecord()
        {
            if (Repeater is ReportRepeater repeater)
                repeater.BackRepeatRecord();
        }
    }
}
