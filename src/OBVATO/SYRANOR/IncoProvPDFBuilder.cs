/*
 * Fills in a Quebec incorporation sample PDF. A template PDF is loaded from the model folder, text
 * is stamped at fixed coordinates on six pages, and the result is saved under a unique name in the
 * system temp folder. GeneratePDF drives the sequence. Each page writer reads the incorporation
 * data stored at construction and calls WritePDFData, which places one text element on a given
 * page index. Page 0 and page 5 hold form fields laid out by a running Y position, stepped by the
 * row, table and inner spacing fields. Pages 1 to 4 hold table rows for the directors, officers,
 * shareholders and incorporators picked out of NewEntity.
 */
using ExpertPdf.PdfCreator;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.ValriRio.Pdf;
using System;
using System.IO;
using System.Linq;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Class IncoProvPDFBuilder - EN : Builds the sample PDF of a provincial incorporation.
    /// </summary>
    public class IncoProvPDFBuilder
    {
        #region FIELDS
        /// <summary>
        /// Name of the template PDF. It is looked up under the model folder of the server path
        /// built from the context, and it is only ever opened for reading.
        /// </summary>
        private const string c_FileName = "incorporation_quebec_sample.pdf";

        /// <summary>
        /// A unique identifier plus ".pdf" is appended, so each run gets its own file.
        /// </summary>
        private const string c_TemporaryFileName = "incorporation_quebec_sample_temp";

        /// <summary>
        /// Incorporation data read by every page writer. It is set once in the constructor.
        /// </summary>
        private JCCRACQuebecIncorporation m_IncorporationData;

        /// <summary>
        /// Context used to locate the template folder and to format dates with the application's
        /// formats and culture.
        /// </summary>
        private Context m_Context;

        /// <summary>
        /// EN: Holds the table space size between headers
        /// </summary>
        private float m_TableSpace = 50.0F;

        /// <summary>
        /// EN: Holds the height of the single line row
        /// </summary>
        private float m_RowSpace = 29.0F;

        /// <summary>
        /// EN: Holds the space between a header and the inner data
        /// </summary>
        private float m_InnerCellSpace = 5.0F;

        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// EN: Class constructor
        /// </summary>
        public IncoProvPDFBuilder(JCCRACQuebecIncorporation incorporation, Context context)
        {
            // No null checks are made here. A null argument only fails later, when GeneratePDF
            // uses it.
            this.m_Context = context;
            this.m_IncorporationData = incorporation;
        }

        #endregion

        /// <summary>
        /// EN: Generate the PDF
        /// </summary>
        /// <returns>The PDF generated path</returns>
        public string GeneratePDF()
        {
            // A new GUID makes the name unique, for example
            // "incorporation_quebec_sample_temp3f2a...pdf".
            string temporaryFileName = IncoProvPDFBuilder.c_TemporaryFileName + Guid.NewGuid().ToString("N") + ".pdf";
            // Builds the template path from the context-derived server path, the
            // JCPathHelper.c_Modele folder and c_FileName.
            string path = System.IO.Path.Combine(JCPathHelper.GetJcSrvPathFromContext(this.m_Context, ""), JCPathHelper.c_Modele, IncoProvPDFBuilder.c_FileName);

            // Fails early with the full path in the message, so a missing template is reported
            // before any stream is opened.
            if (!File.Exists(path))
                throw new System.Exception("File incorporation_quebec_sample.pdf doesn't exist at " + path);

            // The template is opened read-only. The filled result is written to a separate file,
            // so the template is never modified.
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            // Called before the Document is built from the stream.
            PdfHelper.EnsureInitialisation();
            Document document = new Document(fileStream);

            //EN : Adding fonts
            PdfFont font = document.AddFont(StdFontBaseFamily.HelveticaBold);
            // One 8-point Helvetica Bold font is shared by every text element on every page.
            font.Size = 8F;

            //EN: Write page 1
            this.WriteFirstPage(font, document, this.m_IncorporationData, this.m_Context);

            //EN: Write directors
            this.WriteDirectors(font, document, this.m_IncorporationData.NewEntity);

            //EN: Write officers
            this.WriteOfficers(font, document, this.m_IncorporationData.NewEntity);

            //EN: Write shareholders
            this.WriteShareholder(font, document, this.m_IncorporationData.NewEntity);

            //EN: Write incorporators
            this.WriteIncorporators(font, document, this.m_IncorporationData.NewEntity);

            //EN: Write last page
            this.WriteLastPage(font, document, this.m_IncorporationData, this.m_Context);

            // Save returns the whole filled document as bytes. It runs only after all six page
            // writers have stamped their text.
            byte[] sampleDocument = document.Save();
            // The file goes to the system temp folder under the GUID-based name. Concurrent calls
            // therefore write to different files.
            string finalPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), temporaryFileName);
            System.IO.File.WriteAllBytes(finalPath, sampleDocument);

            // The caller receives the full path of the temp file, not its contents.
            return finalPath;
        }

        /// <summary>
        /// EN: Write first page PDF Data.
        /// </summary>
        private void WriteFirstPage(PdfFont font, Document document, JCCRACQuebecIncorporation data, Context context)
        {
            // All fields on page 0 share this left edge. Only the Y position changes from row to
            // row.
            const float startWriteX = 185F;

            // Running vertical position on page 0. Each block below adds m_RowSpace (29) or
            // m_TableSpace (50) to it.
            float startWriteY = 45F;
            float heightSave = 0F;
            float secondaryHeightSave = 0F;

            // Page 1
            // EN: Write the incorporation date
            if (!data.IncorporationDate.IsDateOfFiling)
            {
                // When the date is not the filing date, the stored date is formatted with
                // ApplicationSettings.DateTimeFormat and the context culture. This branch expects
                // Date to hold a value.
                secondaryHeightSave = IncoProvPDFBuilder.WritePDFData(font, document, data.IncorporationDate.Date.Value.ToString(context.ApplicationSettings.DateTimeFormat, context.Culture), 0, startWriteX, startWriteY, 150);
            }
            else
            {
                // When the incorporation date equals the filing date, a fixed French sentence is
                // written instead. The wider 375 width leaves room for it.
                secondaryHeightSave = IncoProvPDFBuilder.WritePDFData(font, document, "La date de constitution est la même que celle de la date du dépôt", 0, startWriteX, startWriteY, 375);
            }

            // Moves to the name row: 45 + 29 = 74.
            startWriteY = startWriteY + this.m_RowSpace;


            // EN: Write CorporateName.Name
            IncoProvPDFBuilder.WritePDFData(font, document, data.CorporateName.Name, 0, startWriteX, startWriteY, 375);
            startWriteY = startWriteY + this.m_RowSpace;
            // EN: Write CorporateName.IsNumericName
            IncoProvPDFBuilder.WritePDFData(font, document, data.CorporateName.IsNumericName ? "Oui" : "", 0, startWriteX, startWriteY, 150);
            startWriteY = startWriteY + this.m_RowSpace;

            // Only non-numeric names fill the other-version, origin and activity rows. A numeric
            // name skips two row steps, so every field below sits 58 units higher. For example,
            // the signatory lands at 261 instead of 319.
            if (!data.CorporateName.IsNumericName)
            {
                // EN: Write data.CorporateName.NameOtherVersion
                IncoProvPDFBuilder.WritePDFData(font, document, data.CorporateName.NameOtherVersion, 0, startWriteX, startWriteY, 375);
                startWriteY = startWriteY + this.m_RowSpace;

                // EN: Write data.CorporateName.NameOrigin
                IncoProvPDFBuilder.WritePDFData(font, document, data.CorporateName.NameOrigin, 0, startWriteX, startWriteY, 375);
                startWriteY = startWriteY + this.m_RowSpace;

                // No row step follows the activity description. The table step on the next line
                // moves past it. For a non-numeric name, Y goes from 190 to 240.
                IncoProvPDFBuilder.WritePDFData(font, document, data.CorporateName.ActivityDescription, 0, startWriteX, startWriteY, 375);
            }

            startWriteY = startWriteY + this.m_TableSpace;

            // EN: Write the words to precise with their selected precision
            if (data.CorporateName.NeedsPrecision)
            {
                // The precision list uses its own cursor, so startWriteY is not affected by how
                // many words are listed.
                heightSave = startWriteY;
                foreach (JCCRACWordsToPrecise activity in data.CorporateName.WordsToPrecise)
                {
                    // Each entry is written as "word : precision". Successive entries sit
                    // m_InnerCellSpace (5) units apart.
                    IncoProvPDFBuilder.WritePDFData(font, document, activity.Word + " : " + activity.SelectedPrecisionName, 0, startWriteX, heightSave, 300);
                    heightSave = heightSave + this.m_InnerCellSpace;
                }
            }

            // Advances a fixed 29 + 50 = 79 units whether or not precisions were written. This
            // keeps the signatory row at a constant position.
            startWriteY = startWriteY + this.m_RowSpace;


            startWriteY = startWriteY + this.m_TableSpace;

            // EN: Write Means Signatory name lastname
            IncoProvPDFBuilder.WritePDFData(font, document, data.CorporateName.MeansSignatoryFirstName + " " + data.CorporateName.MeansSignatoryLastName, 0, startWriteX, startWriteY, 375);
            startWriteY = startWriteY + this.m_TableSpace;

            // EN: Write Address
            IncoProvPDFBuilder.WritePDFData(font, document, data.HeadOfficeAddress.ToString(), 0, startWriteX, (startWriteY - 5F), 375);
            startWriteY = startWriteY + this.m_TableSpace;

            // The minimum, maximum and fixed director counts are each written only when they have
            // a value. The row still advances, so each count keeps its own slot.
            if (data.MinMaxDirector.DirectorMinNumber.HasValue)
                IncoProvPDFBuilder.WritePDFData(font, document, data.MinMaxDirector.DirectorMinNumber.Value.ToString(), 0, startWriteX, startWriteY, 150);

            startWriteY = startWriteY + this.m_RowSpace;
            if (data.MinMaxDirector.DirectorMaxNumber.HasValue)
                IncoProvPDFBuilder.WritePDFData(font, document, data.MinMaxDirector.DirectorMaxNumber.Value.ToString(), 0, startWriteX, startWriteY, 150);

            startWriteY = startWriteY + this.m_RowSpace;
            if (data.MinMaxDirector.DirectorFixedNumber.HasValue)
                IncoProvPDFBuilder.WritePDFData(font, document, data.MinMaxDirector.DirectorFixedNumber.Value.ToString(), 0, startWriteX, startWriteY, 150);

            startWriteY = startWriteY + this.m_RowSpace;

            // The activities start one more row down. For a non-numeric name: 506 + 29 = 535 for
            // the first line and 540 for the second.
            heightSave = (startWriteY + this.m_RowSpace);
            IncoProvPDFBuilder.WritePDFData(font, document, data.Activity.CAE1 + " " + data.Activity.DescriptionActivity1, 0, startWriteX, heightSave, 375);
            heightSave = heightSave + this.m_InnerCellSpace;
            IncoProvPDFBuilder.WritePDFData(font, document, data.Activity.CAE2 + " " + data.Activity.m_DescriptionActivity2, 0, startWriteX, heightSave, 375);
        }

        /// <summary>
        /// EN: Write the 2nd page
        /// </summary>
        private void WriteDirectors(PdfFont font, Document document, System.Collections.Generic.IEnumerable<REQNewEntity> entities)
        {
            // Table geometry is given in inches and converted by PdfHelper.InchToSize. The columns
            // are 1.9 in apart, the rows 0.6 in apart, and the first cell sits at 0.5 in, 1.5 in.
            float colSpace = PdfHelper.InchToSize(1.9);
            float rowSpace = PdfHelper.InchToSize(0.6);
            float firstRowX = PdfHelper.InchToSize(0.5);
            float firstRowY = PdfHelper.InchToSize(1.5);

            // Selects entities that have a Director object. The query is deferred, so it is
            // evaluated once by Count and again by the foreach.
            var directors = entities.Where(x => x.Director != null);
            // With no directors, page 1 is left as the template has it.
            if (directors.Count() == 0)
                return;

            foreach (REQNewEntity director in directors)
            {
                // Four columns are written on page 1: name, address, functions, and power of
                // attorney. For example, the third director's row sits at 1.5 + 2 × 0.6 = 2.7
                // inches.
                IncoProvPDFBuilder.WritePDFData(font, document, director.DisplayName, 1, firstRowX, firstRowY);
                IncoProvPDFBuilder.WritePDFData(font, document, director.Address.ToString(), 1, firstRowX + colSpace, firstRowY);

                string cellFunction = director.AllFunctions;
                if (!string.IsNullOrEmpty(director.Director.OtherDescription))
                {
                    // The director's other description is added on a new line inside the same
                    // functions cell.
                    cellFunction += Environment.NewLine + director.Director.OtherDescription;
                }

                IncoProvPDFBuilder.WritePDFData(font, document, cellFunction, 1, firstRowX + colSpace * 2, firstRowY);
                IncoProvPDFBuilder.WritePDFData(font, document, director.IsPowerOfAttorney ? "Oui" : "Non", 1, firstRowX + colSpace * 3, firstRowY);

                // Each director moves the next row down by 0.6 in. There is no page-overflow
                // handling, so every row stays on page 1.
                firstRowY += rowSpace;
            }
        }

        /// <summary>
        /// EN: Write the 3nd page
        /// </summary>
        private void WriteOfficers(PdfFont font, Document document, System.Collections.Generic.IEnumerable<REQNewEntity> entities)
        {
            // Same geometry as the director table: 1.9 in columns, 0.6 in rows, origin at 0.5 in,
            // 1.5 in.
            float colSpace = PdfHelper.InchToSize(1.9);
            float rowSpace = PdfHelper.InchToSize(0.6);
            float firstRowX = PdfHelper.InchToSize(0.5);
            float firstRowY = PdfHelper.InchToSize(1.5);

            // Selects entities that have an Officer object. An entity can appear both here and in
            // the director table.
            var officers = entities.Where(x => x.Officer != null);
            if (officers.Count() == 0)
                return;

            // Officer rows go to page 2 with the same four columns as directors, without an
            // other-description line.
            foreach (REQNewEntity officers_loopVariable in officers)
            {
                IncoProvPDFBuilder.WritePDFData(font, document, officers_loopVariable.DisplayName, 2, firstRowX, firstRowY);
                IncoProvPDFBuilder.WritePDFData(font, document, officers_loopVariable.Address.ToString(), 2, firstRowX + colSpace, firstRowY);
                IncoProvPDFBuilder.WritePDFData(font, document, officers_loopVariable.AllFunctions, 2, firstRowX + colSpace * 2, firstRowY);
                IncoProvPDFBuilder.WritePDFData(font, document, officers_loopVariable.IsPowerOfAttorney ? "Oui" : "Non", 2, firstRowX + colSpace * 3, firstRowY);
                firstRowY += rowSpace;
            }
        }

        /// <summary>
        /// EN: Write the 4nd page
        /// </summary>
        private void WriteShareholder(PdfFont font, Document document, System.Collections.Generic.IEnumerable<REQNewEntity> entities)
        {
            // Shareholder columns are narrower, at 1.5 in, because six cells share the row.
            float colSpace = PdfHelper.InchToSize(1.5);
            float rowSpace = PdfHelper.InchToSize(0.6);
            float firstRowX = PdfHelper.InchToSize(0.5);
            float firstRowY = PdfHelper.InchToSize(1.5);

            // Selects entities with a Shareholder object. Each row is written on page 3.
            var shareholders = entities.Where(x => x.Shareholder != null);
            if (shareholders.Count() == 0)
                return;

            foreach (REQNewEntity shareholders_loopVariable in shareholders)
            {
                // The rank sits in the first narrow cell. The following cells are shifted right by
                // 35 units to make room for it.
                IncoProvPDFBuilder.WritePDFData(font, document, shareholders_loopVariable.Shareholder.Rank.ToString(), 3, firstRowX, firstRowY);
                IncoProvPDFBuilder.WritePDFData(font, document, shareholders_loopVariable.DisplayName, 3, firstRowX + 35F, firstRowY, 100);
                IncoProvPDFBuilder.WritePDFData(font, document, shareholders_loopVariable.FirstNameSignature + " " + shareholders_loopVariable.LastNameSignature, 3, firstRowX + 35F + colSpace, firstRowY, 100);
                IncoProvPDFBuilder.WritePDFData(font, document, shareholders_loopVariable.Address.ToString(), 3, firstRowX + 35F + colSpace * 2, firstRowY, 100);
                // The last two cells get extra offsets of 50 and 75 units on top of the column
                // step. The majority flag is 150 wide, while the other cells are 100.
                IncoProvPDFBuilder.WritePDFData(font, document, shareholders_loopVariable.IncorporationAct, 3, firstRowX + 50F + colSpace * 3, firstRowY, 100);
                IncoProvPDFBuilder.WritePDFData(font, document, shareholders_loopVariable.Shareholder.HasSharesMajority ? "Oui" : "Non", 3, firstRowX + 75F + colSpace * 4, firstRowY, 150);
                firstRowY += rowSpace;
            }
        }

        /// <summary>
        /// EN: Write the 5nd page
        /// </summary>
        private void WriteIncorporators(PdfFont font, Document document, System.Collections.Generic.IEnumerable<REQNewEntity> entities)
        {
            // Same 1.9 in by 0.6 in grid as the director and officer tables.
            float colSpace = PdfHelper.InchToSize(1.9);
            float rowSpace = PdfHelper.InchToSize(0.6);
            float firstRowX = PdfHelper.InchToSize(0.5);
            float firstRowY = PdfHelper.InchToSize(1.5);

            // Incorporators are selected by the IsIncorporator flag rather than by a role object.
            // Their rows go to page 4.
            var incorporators = entities.Where(x => x.IsIncorporator);
            if (incorporators.Count() == 0)
                return;

            foreach (REQNewEntity incorporators_loopVariable in incorporators)
            {
                IncoProvPDFBuilder.WritePDFData(font, document, incorporators_loopVariable.DisplayName, 4, firstRowX, firstRowY);
                IncoProvPDFBuilder.WritePDFData(font, document, incorporators_loopVariable.FirstNameSignature + " " + incorporators_loopVariable.LastNameSignature, 4, firstRowX + colSpace, firstRowY);
                IncoProvPDFBuilder.WritePDFData(font, document, incorporators_loopVariable.Address.ToString(), 4, firstRowX + colSpace * 2, firstRowY);
                IncoProvPDFBuilder.WritePDFData(font, document, incorporators_loopVariable.IncorporationAct, 4, firstRowX + colSpace * 3, firstRowY);
                firstRowY += rowSpace;
            }
        }

        /// <summary>
        /// EN: Write the last page
        /// </summary>
        private void WriteLastPage(PdfFont font, Document document, JCCRACQuebecIncorporation data, Context context)
        {
            // Same left edge and starting Y as page 0. The fields on page 5 follow their own
            // spacing.
            const float startWriteX = 185F;

            float startWriteY = 45F;
            float heightSave = 0F;
            float secondaryHeightSave = 0F;
            // EN: Write the cease to exist date if exists 
            if (data.CeaseToExistDate.HasValue)
            {
                // The cease-to-exist date uses ApplicationSettings.DateFormat, unlike the
                // incorporation date on page 0, which uses DateTimeFormat.
                secondaryHeightSave = IncoProvPDFBuilder.WritePDFData(font, document, data.CeaseToExistDate.Value.ToString(context.ApplicationSettings.DateFormat, context.Culture), 5, startWriteX, startWriteY, 150);
            }
            startWriteY = startWriteY + this.m_RowSpace;

            // EN: Write the number of employee
            IncoProvPDFBuilder.WritePDFData(font, document, BTCRAC.getNumberOfEmployeeFromSYRANORLetter(data.NumberOfEmployeeGroupLetter), 5, startWriteX, startWriteY, 150);
            startWriteY = startWriteY + this.m_TableSpace;

            // EN: Write address has string
            IncoProvPDFBuilder.WritePDFData(font, document, data.MailingAddress.Address != null ? data.MailingAddress.Address.ToString() : string.Empty, 5, startWriteX, (startWriteY - 5F), 150);
            startWriteY = startWriteY + this.m_RowSpace;

            // EN: Write the delivery enterprise name
            IncoProvPDFBuilder.WritePDFData(font, document, data.MailingAddress.EntrepriseName, 5, startWriteX, startWriteY, 150);
            startWriteY = startWriteY + this.m_RowSpace;

            // EN: Write the delivery name
            IncoProvPDFBuilder.WritePDFData(font, document, data.MailingAddress.FirstName + " " + data.MailingAddress.LastName, 5, startWriteX, startWriteY, 150);
            startWriteY = startWriteY + this.m_RowSpace;
            // After the delivery name at 182, Y steps by 29 + 50 + 29 to 290, where the
            // establishment table begins.
            startWriteY = startWriteY + this.m_TableSpace;

            startWriteY = startWriteY + this.m_RowSpace;
            heightSave = startWriteY;
            // Each establishment is written on one row with five cells: address at x 40, then
            // three Oui/Non flags at 185, 285 and 385, and activities at 460.
            foreach (REQBaseEtablishment establishments in data.Establishment)
            {
                IncoProvPDFBuilder.WritePDFData(font, document, establishments.Address.ToString(), 5, 40F, heightSave, 150);
                IncoProvPDFBuilder.WritePDFData(font, document, establishments.IsPrincipal ? "Oui" : "Non", 5, startWriteX, heightSave, 150);
                IncoProvPDFBuilder.WritePDFData(font, document, establishments.OffersArtificialTanning ? "Oui" : "Non", 5, startWriteX + 100F, heightSave, 150);
                IncoProvPDFBuilder.WritePDFData(font, document, establishments.SellTobacco ? "Oui" : "Non", 5, startWriteX + 200F, heightSave, 150);
                string activity = establishments.Activity.CAE1 + " " + establishments.Activity.DescriptionActivity1;
                // Both activity codes and descriptions share one cell, separated by a new line.
                activity = activity + Environment.NewLine + establishments.Activity.CAE2 + " " + establishments.Activity.DescriptionActivity2;
                //EN: Write the activity
                IncoProvPDFBuilder.WritePDFData(font, document, activity, 5, startWriteX + 275F, heightSave, 150);
                heightSave = heightSave + this.m_RowSpace;
            }
            // The establishment area is given a fixed height of seven rows (203 units), whatever
            // the number of establishments. The signatory then lands at 290 + 203 + 50 = 543.
            startWriteY = startWriteY + this.m_RowSpace + this.m_RowSpace + this.m_RowSpace + this.m_RowSpace + this.m_RowSpace + this.m_RowSpace + this.m_RowSpace;
            startWriteY = startWriteY + this.m_TableSpace;

            // Only the first entity that has a Signatory is written. With none, the signature
            // block is left as in the template.
            REQNewEntity entity = data.NewEntity.Where(x => x.Signatory != null).FirstOrDefault();
            if (entity != null)
            {
                IncoProvPDFBuilder.WritePDFData(font, document, entity.FirstName + " " + entity.LastName, 5, startWriteX, startWriteY, 150);
                startWriteY = startWriteY + this.m_RowSpace;
                // After the 29-unit row step, the address is raised 15 units, so it lands 14 units
                // below the signatory name: 543 + 29 − 15 = 557.
                IncoProvPDFBuilder.WritePDFData(font, document, entity.Address.ToString(), 5, startWriteX, (startWriteY - 15F), 150);
            }
        }


        /// <summary>
        /// Writes a value in a page of the pdf.
        /// </summary>
        /// <param name="font">The font.</param>
        /// <param name="document">The document.</param>
        /// <param name="value">The value.</param>
        /// <param name="page">The page.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="maxWidth">The max width.</param>
        /// <returns>The bottom of the written element plus a margin.</returns>
        private static float WritePDFData(PdfFont font, Document document, string value, int page, float x, float y, float maxWidth = 150F)
        {
            // Null or empty values become a single space, so a TextElement is always built with
            // non-empty text.
            if (string.IsNullOrEmpty(value))
            {
                value = " ";
            }

            TextElement textElm = new TextElement(x, y, value, font);
            // Every element gets the caller's width. Without an argument, the default is 150.
            textElm.Width = maxWidth;

            // The page index is zero-based into the template's pages. The six writers use indexes
            // 0 through 5.
            AddElementResult result = document.Pages[page].AddElement(textElm);
            // Returns the bottom of the placed element on its end page plus a 20-unit margin. The
            // page writers above do not use this value to position later fields.
            return result.EndPageBounds.Bottom + 20F;
        }
    }
}
