/*
 * Builds corporate minute-book and briefcase PDFs. Each section is assembled from generated
 * register reports, divider pages, stored documents and share certificates, and everything is then
 * merged into one file behind a front page. Register and certificate methods compile a report,
 * render it and export it to the path in PdfName, then clear PdfName so the next output gets a
 * fresh random name. Divider and front pages come from the ValriRio page generator through a field
 * loader that is created once and cached. The context, template folder and field loader are
 * resolved lazily from m_Context, so the context has to be set before any of them is first read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Reporting;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Pdf;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using Stimulsoft.Base;
using Stimulsoft.Report;


namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Holds mutable per-build state (context, current output name, template override and cached
    /// field loader) that every public method reads and overwrites, so one instance serves one
    /// build at a time and calls on it should not overlap.
    /// </summary>
    public class CorpoPdfBuilder
    {
        /// <summary>
        /// Overwritten at the start of each public generator method; read by the field loader, the
        /// template base path and the culture created for report export.
        /// </summary>
        private Context m_Context;
        private string m_TemplateBasePath;
        private string m_DestinationPath;
        private string m_TemplateName;
        /// <summary>
        /// Empty means "generate a new random name on next read"; register and certificate methods
        /// read it as their output path and then reset it to empty.
        /// </summary>
        private string m_PdfName;
        /// <summary>
        /// Created on first access with whatever context is current at that moment and reused
        /// afterwards, even if m_Context later changes.
        /// </summary>
        protected IFieldLoader m_FieldLoader;

        /// <summary>
        /// Nothing is prepared here; paths, output names and the field loader are all produced
        /// lazily by the properties at the end of the class.
        /// </summary>
        public CorpoPdfBuilder()
        { }

        /// <summary>
        /// Uses the context's default ordering of minute-book sections, with no progress reporting,
        /// no report-date cap and no synopsis file. Returns null, rather than an error tuple, when
        /// there is no ordering or it lists no sections, so callers must handle both outcomes.
        /// </summary>
        public Tuple<Status, string> GetMinuteBook(CorporateBookMatter matter, MinuteBookVolume volume)
        {
            FileDefinitonData structureFormat = FileDefinitonData.GetDefaultMinuteBookOrderingData(matter.Context);

            if (structureFormat != null
                && structureFormat.ClassificationItemLinks.Any())
            {
                // The passed ids keep the order of the ordering links, and that order becomes the
                // order of sections in the merged PDF.
                return GetMinuteBook(matter, null, structureFormat.ClassificationItemLinks.Select(x => x.ClassificationItemId).ToList(),
                                     null, null, volume);
            }
            return null;
        }

        /// <summary>
        /// Thin wrapper that builds the same book from a caller-chosen list of sections, still
        /// without a report-date cap or synopsis file.
        /// </summary>
        public Tuple<Status, string> GetActorMinuteBook(CorporateBookMatter matter, IJCProgress progress, List<int> classificationItemIds,
                                                         MinuteBookVolume volume)
        {
            return GetMinuteBook(matter, progress, classificationItemIds, null, null, volume);
        }

        /// <summary>
        /// Walks the requested sections in order, collecting each section's divider page, generated
        /// registers and stored documents into a merge list, then puts the front page first and
        /// merges all parts into PdfName. Returns Success with the merged path, or Error with a
        /// message as soon as any stored document in a section fails to generate; nothing is merged
        /// in that case.
        /// </summary>
        public Tuple<Status, string> GetMinuteBook(CorporateBookMatter matter, IJCProgress progress, List<int> classificationItemIds,
                                                   DateTime? effectiveReportDate = null,
                                                   string synopsisPdf = null, MinuteBookVolume volume = null)
        {
            // Set before any register or page is generated, because FieldLoader, TemplateBasePath
            // and the export culture all read m_Context.
            m_Context = matter.Context;
            DateTime? start = volume?.Start;
            DateTime? end = volume?.End;
            // Document date range: it starts at the volume start, and its end is the earlier of
            // the volume end and effectiveReportDate. With a volume ending at E and a report date
            // D before E, the range ends at D. With no volume end, it ends at D, or is open when D
            // is null too.
            DateRange dates = new DateRange(start, (end == null || (effectiveReportDate != null && effectiveReportDate < end)) ? effectiveReportDate : end);
            // Registers ignore the volume start and use only the report date as an upper bound, so
            // they always cover the corporation's history up to that date.
            DateRange boDates = new DateRange(null, effectiveReportDate);


            // When the matter has no stored corporation info, a fresh one is built from the
            // matter's actor, so the register code below always has a non-null corpo.
            CorporationInfo corpo = BTMatter.GetCorporationInfo(matter) ?? new CorporationInfo(matter.ForActor, matter.Context);

            //Créer la liste de PDF
            List<PdfMergePart> pdfList = new List<PdfMergePart>();

            //Modifier texte d'entête
            //Quéer la longueur de la barre de progression
            if (progress != null)
            {
                // Restarts the bar because the same progress object may have served an earlier
                // build.
                progress.Reset();
                // One step per section plus one per issued certificate, with a margin of four for
                // the fixed steps. For example, 10 sections and 3 transactions with an issued
                // certificate give a maximum of 17.
                progress.Maximum = 4 + classificationItemIds.Count
                                     + corpo.ShareTransactions.Count(x => x.CertificateIssued != null); // place progress pour certificat
                // First fixed step; the section loop, GetCertificates and the assembly stage add
                // the rest.
                progress.IncrementValue("Production", "");
            }

            CorporateBookMatter cMatter = null;
            cMatter = matter as CorporateBookMatter;

            // Culture comes from the matter's language code, defaulting to "fr" when the matter
            // has none; the override stays in effect for the whole section loop and the final
            // merge.
            CultureInfo cultureInfo = ContextCultureInfoHelper.CreateCulture(matter.Context, matter.Language != null ? matter.Language.Code : "fr");
            using (OverrideCurrentUICulture cultureOverride = new OverrideCurrentUICulture(cultureInfo))
            {
                //Trouver la classification catégorie
                ClassificationDef classificationDef = BTClassification.GetClassificationDef(m_Context, ClassificationSystemIds.MinuteBookSection);
                // With no section classification defined, -1 matches no item, so every section
                // takes the plain document-only branch below.
                int synopsisClassificationDefId = classificationDef != null ? classificationDef.Id : -1;

                //Boucler pour chaque catégories
                foreach (int classificationItemId in classificationItemIds)
                {
                    // Unknown ids give a null item; such a section still advances the progress bar
                    // with an empty label but adds nothing to the PDF.
                    ClassificationItem classificationItem = Singleton<ClassificationItemCreator>.Instance.Create(classificationItemId, corpo.Context);
                    string section = classificationItem != null ? classificationItem.Value.ToString() : "";
                    // Records whether a divider page has already been added for this section, so
                    // the document step further down does not add a second one.
                    bool section_has_content = false;

                    if (progress != null)
                        progress.IncrementValue(null, section);

                    // Only items of the section classification can carry generated registers;
                    // items of any other classification contribute stored documents only.
                    if (classificationItem != null)
                    {
                        //On vérifie si l'item class. appartient i la categorie "SYNOPSIS"
                        if (classificationItem.ClassificationDefId == synopsisClassificationDefId)
                        {
                            // Registers are generated only for an open-ended volume, meaning there
                            // is no volume or it has no end; for a closed volume only the stored
                            // documents are added.
                            if (end == null)
                            {
                                // The codes below are tested one after another rather than
                                // chained, and since they are distinct strings at most one block
                                // runs. Each block adds its divider page and output only when the
                                // generator produced a file that exists, because ExportPdfDocument
                                // returns without writing anything when the template is missing or
                                // does not compile.
                                if (classificationItem.Code == "SYNOPSIS")
                                {
                                    if (!string.IsNullOrEmpty(synopsisPdf) && File.Exists(synopsisPdf))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        // The synopsis is a ready-made PDF supplied by the caller;
                                        // it is placed after its divider page as is.
                                        pdfList.Add(new PdfMergeFile(synopsisPdf, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "DIRECTOR_REGISTER")
                                {
                                    // Every register is bounded by boDates, not by the volume's
                                    // document range.
                                    string filename = GetAdministratorRegister(section, corpo, boDates, null);
                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "OFFICER_REGISTER")
                                {
                                    string filename = GetDirectorRegister(section, corpo, boDates, null);
                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "SHAREHOLDER_REGISTER")
                                {
                                    // The title item with this system id must exist, since its
                                    // value is dereferenced directly; its "sys" text is passed on
                                    // to template selection, so the same shareholder report can
                                    // resolve to a different template for each kind of holder.
                                    ClassificationItem titleShank = BTClassification.GetClassificationItemBySystemId(3, ClassificationSystemIds.TitlesAndFunctions, corpo.Context);
                                    string filename = GetShareholderRegister(section, corpo, boDates, null, titleShank.Value.Values["sys"]);

                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                // PARTS_REGISTER and UNITS_REGISTER below call the same
                                // share-register generator, so those three sections differ only in
                                // their title.
                                if (classificationItem.Code == "SHARE_REGISTER")
                                {
                                    string filename = GetShareRegister(section, corpo, boDates, null);
                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "TRANSFERT_REGISTER")
                                {
                                    string filename = GetShareTransfertRegister(section, corpo, boDates, null);

                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "ADDRESS_REGISTER")
                                {
                                    string filename = GetAddressChangeRegister(section, corpo, boDates, null);

                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "CERTIFICATE")
                                {
                                    // Returns one file per issued certificate in range and
                                    // advances the progress bar once per certificate; an empty
                                    // list leaves the section without a divider.
                                    List<string> filenames = GetCertificates(corpo, progress, boDates, null);
                                    if (filenames.Any())
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        // Certificates are added in the order GetCertificates
                                        // returns them: by category prefix, then by certificate
                                        // id.
                                        pdfList.AddRange(filenames.Select(x => new PdfMergeFile(x, PdfMergeSide.Any)));
                                    }
                                }

                                if (classificationItem.Code == "TRUSTEE_REGISTER")
                                {
                                    string filename = GetTrusteeRegister(section, corpo, boDates, null);

                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "BENEFICIARY_REGISTER")
                                {
                                    string filename = GetBeneficiaryRegister(section, corpo, boDates, null);

                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                // MEMBERS_REGISTER, SPECIAL_PARTNER_REGISTER,
                                // GENERAL_PARTNER_REGISTER, PARTNER_REGISTER and
                                // NON_MEMBERS_REGISTER reuse the shareholder register, each with
                                // its own title-item system id.
                                if (classificationItem.Code == "MEMBERS_REGISTER")
                                {
                                    ClassificationItem titleShank = BTClassification.GetClassificationItemBySystemId(4, ClassificationSystemIds.TitlesAndFunctions, corpo.Context);
                                    string filename = GetShareholderRegister(section, corpo, boDates, null, titleShank.Value.Values["sys"]);

                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "SPECIAL_PARTNER_REGISTER")
                                {
                                    ClassificationItem titleShank = BTClassification.GetClassificationItemBySystemId(8, ClassificationSystemIds.TitlesAndFunctions, corpo.Context);
                                    string filename = GetShareholderRegister(section, corpo, boDates, null, titleShank.Value.Values["sys"]);

                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "GENERAL_PARTNER_REGISTER")
                                {
                                    ClassificationItem titleShank = BTClassification.GetClassificationItemBySystemId(9, ClassificationSystemIds.TitlesAndFunctions, corpo.Context);
                                    string filename = GetShareholderRegister(section, corpo, boDates, null, titleShank.Value.Values["sys"]);

                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "PARTS_REGISTER")
                                {
                                    string filename = GetShareRegister(section, corpo, boDates, null);

                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "PARTNER_REGISTER")
                                {
                                    ClassificationItem titleShank = BTClassification.GetClassificationItemBySystemId(7, ClassificationSystemIds.TitlesAndFunctions, corpo.Context);
                                    string filename = GetShareholderRegister(section, corpo, boDates, null, titleShank.Value.Values["sys"]);

                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "UNITS_REGISTER")
                                {
                                    string filename = GetShareRegister(section, corpo, boDates, null);
                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }

                                if (classificationItem.Code == "NON_MEMBERS_REGISTER")
                                {
                                    ClassificationItem titleShank = BTClassification.GetClassificationItemBySystemId(10, ClassificationSystemIds.TitlesAndFunctions, corpo.Context);
                                    string filename = GetShareholderRegister(section, corpo, boDates, null, titleShank.Value.Values["sys"]);

                                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                                    {
                                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                        section_has_content = true;
                                        pdfList.Add(new PdfMergeFile(filename, PdfMergeSide.Any));
                                    }
                                }
                            }


                            //Charger documents     
                            List<Tuple<string, JaltetroDoc, Status>> pages = PdfBuilder.GetDocSection(cMatter, classificationItem, dates);


                            //Placer la page de section
                            if (pages.Any())
                            {
                                // One failed document aborts the whole minute book; the error text
                                // is built from the page results, and the parts gathered so far
                                // are not merged.
                                if (pages.Any(x => x.Item3 != Status.Success)) //génération erreur
                                {
                                    cultureOverride.Dispose();
                                    return new Tuple<Status, string>(Status.Error, PdfBuilder.GetErrorMessage(pages));
                                }
                                // A register may already have added this section's divider;
                                // otherwise the documents get their own divider here.
                                if (!section_has_content)
                                {
                                    pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                }

                                // In register sections the documents are ordered by their
                                // user-defined date, and each part is labelled "section\document
                                // name" in the merge.
                                foreach (var myPage in pages.OrderBy(x => x.Item2.UserDefinedDate))
                                {
                                    pdfList.Add(new PdfMergeFile(myPage.Item1, PdfMergeSide.Any, section + @"\" + myPage.Item2.Name));
                                }
                            }

                        }
                        else
                        {
                            // Non-register categories use the volume-bounded range, so a closed
                            // volume includes only documents that fall inside it.
                            List<Tuple<string, JaltetroDoc, Status>> pages = PdfBuilder.GetDocSection(cMatter, classificationItem, dates);

                            //Placer la page de section
                            if (pages.Any())
                            {
                                if (pages.Any(x => x.Item3 != Status.Success)) //génération erreur
                                {
                                    cultureOverride.Dispose();
                                    return new Tuple<Status, string>(Status.Error, PdfBuilder.GetErrorMessage(pages));
                                }

                                // Here the divider is always added, since no register can have
                                // added one; documents keep the order GetDocSection returned.
                                pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                                foreach (var myPage in pages)
                                {
                                    pdfList.Add(new PdfMergeFile(myPage.Item1, PdfMergeSide.Any, section + @"\" + myPage.Item2.Name));
                                }
                            }
                        }
                    }
                }

                //Page 1
                if (progress != null)
                    progress.IncrementValue(null, "Assemblage");

                // The corporation name is taken as of the report date, so a renamed corporation
                // shows the name in force at that date.
                string corpoName = BTCorpo.GetCorporationName(corpo, effectiveReportDate);

                // Inserted after the loop at index 0 so it precedes every section; with no
                // sections at all the book holds only the front page.
                pdfList.Insert(0, new PdfMergeFile(GetFrontPage(corpoName, ""), PdfMergeSide.FirstPage));

                //Merger les PDF
                PdfHelper.MergePdfs(PdfName, true, pdfList.ToArray());

                return new Tuple<Status, string>(Status.Success, PdfName);
            }
        }

        /// <summary>
        /// Builds a matter briefcase: for each requested category it adds a divider and the stored
        /// documents, then prepends a front page titled with briefcaseName. Returns the merged
        /// path, or an empty string when no category produced a document, in which case no front
        /// page is built and nothing is written.
        /// </summary>
        public string GetBriefCase(Matter matter, IJCProgress progress, List<int> classificationItemIds, string briefcaseName,
                                    MinuteBookVolume volume = null)
        {
            m_Context = matter.Context;

            //Créer la liste de PDF
            List<PdfMergePart> pdfList = new List<PdfMergePart>();

            //Modifier texte d'entête
            //Quéer la longueur de la barre de progression
            if (progress != null)
            {
                progress.Reset();
                // One step per category; the initial and assembly increments come on top of this
                // maximum.
                progress.Maximum = classificationItemIds.Count;
                progress.IncrementValue("Production", "");
            }

            // When the matter is not a BusinessObject this is null, and null is what GetDocSection
            // receives.
            BusinessObject boj = null;
            boj = matter as BusinessObject;

            // Without a volume the range stays null and is handed to GetDocSection unchanged.
            DateRange volumeDates = (volume != null) ? new DateRange(volume.Start, volume.End) : null;
                        
            //Boucler pour chaque catégories
            foreach (int classificationItemId in classificationItemIds)
            {
                ClassificationItem classificationItem = Singleton<ClassificationItemCreator>.Instance.Create(classificationItemId, matter.Context);
                string section = classificationItem != null ? classificationItem.Value.ToString() : "";

                if (progress != null)
                    progress.IncrementValue(null, section);

                if (classificationItem != null)
                {
                    //Charger documents     
                    List<Tuple<string, JaltetroDoc, Status>> pages = PdfBuilder.GetDocSection(boj, classificationItem, volumeDates);


                    //Placer la page de section
                    if (pages.Any())
                    {
                        pdfList.Add(new PdfMergeFile(GetSectionPage(section), PdfMergeSide.Any, section));
                        foreach (var myPage in pages)
                        {
                            // Each document part is labelled "section\document name" for the
                            // merge.
                            pdfList.Add(new PdfMergeFile(myPage.Item1, PdfMergeSide.Any, section + @"\" + myPage.Item2.Name));
                        }
                    }
                }
            }

            //Page 1
            if (progress != null)
                progress.IncrementValue(null, "Assemblage");


            if (pdfList.Any())
            {
                // Registers the matter with the field loader under "MAT" before the front page is
                // built; the loader is shared with every later page this instance builds.
                FieldLoader.ForceValue("MAT", matter);

                // Uses the Briefcase.xml template from the current language folder instead of the
                // minute-book front page.
                pdfList.Insert(0, new PdfMergeFile(GetFrontPage(briefcaseName, @"Briefcase.xml"), PdfMergeSide.FirstPage));

                //Merger les PDF
                PdfHelper.MergePdfs(PdfName, true, pdfList.ToArray());

                return PdfName;
            }
            else
                return "";
        }


        /// <summary>
        /// Renders one PDF per issued share certificate whose transaction falls in dateRange,
        /// walking categories by certificate prefix (case-insensitive) and, within a category, by
        /// certificate id. dateRange must not be null. Returns only paths that exist, so a
        /// certificate whose template is missing is skipped.
        /// </summary>
        public List<string> GetCertificates(CorporationInfo corpo, IJCProgress progress, DateRange dateRange, ReportTemplate template = null)
        {
            List<string> files = new List<string>();

            // The label the progress bar currently shows is kept as a prefix for the
            // per-certificate labels.
            string progressBase = progress?.Details ?? "";

            if (template == null)
            {
                // Resolved once from the corporation's legal system and form and reused for every
                // certificate in the loop.
                template = BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 513, corpo.Context);
            }

            //Boucler pour chaque certificat

            foreach (ShareCategory categ in corpo.ShareCategories.OrderBy(x => x.CertificatePrefix, StringComparer.OrdinalIgnoreCase))
            {
                // A transaction is kept only if its date is inside the range, it issued a
                // certificate, and it credits an account of this category; a null credit account
                // excludes it.
                foreach (ShareTransaction transact in corpo.ShareTransactions.Where(x => dateRange.Include(x.Date, false, true) && x.CertificateIssued != null && x.CreditAccount != null && x.CreditAccount.CategoryId == categ.Id).OrderBy(x=>x.CertificateIssued.Id))
                {        
                    if (progress != null)
                        progress.IncrementValue(null, (progressBase + " - " + transact.CertificateIssued.Number).Trim());

                    string filename = GetCertificate(transact.CertificateIssued, dateRange, template);
                    if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                        files.Add(filename);
                }
            }

            return files;
        }

        /// <summary>
        /// Renders one certificate through the ValriRio generator and optionally appends a back
        /// page. Without backPdf the front goes straight to PdfName. With backPdf it goes to a
        /// random temporary file, is merged with the resolved back-page file into PdfName, and the
        /// temporary file is deleted. IssuedFrom must be non-null, since its Id is read first.
        /// PdfName and TemplateName are both cleared before returning.
        /// </summary>
        public string GetCertificate(ShareCertificate certificate, string backPdf = null)
        {
            m_Context = certificate.Context;

            // Default language is the current culture; it is replaced below by the language of the
            // issuing corporation's minute book when one is set.
            string langCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            string filename = string.IsNullOrWhiteSpace(backPdf) ? PdfName : Path.Combine(DestinationPath, Path.GetRandomFileName() + ".pdf");

            List<int> certificateIds = new List<int> { certificate.IssuedFrom.Id };
            CorporationInfo docCorpo = certificate.IssuedFrom?.Corporation;
            if (docCorpo != null)
            {
                Matter sourceMatter = docCorpo.Actor.MinuteBook;
                if (sourceMatter != null && sourceMatter.Language != null)
                {
                    langCode = sourceMatter.Language.Code.ToLower();
                }
            }
            // The override covers report loading and PDF generation, so labels and formats follow
            // the certificate's language.
            CultureInfo culture = ContextCultureInfoHelper.CreateCulture(m_Context, langCode);
            using (new OverrideCurrentUICulture(culture))
            {
                CertificateReport report = new CertificateReport(certificateIds, langCode, m_Context);
                // When loading fails or yields no rows, nothing is written, but the precomputed
                // path is still returned.
                if (report.Load() == Status.Success && report.Count > 0)
                {
                    try
                    {
                        // Pour retourner le nom et non l'acronymes des entreprises
                        string corpName = BTCorpo.GetCorporationName(certificate.IssuedFrom.Corporation, certificate.IssuedFrom.Date);
                        // Only the first report entry gets the full corporation name, taken as of
                        // the certificate's issue date.
                        report.First().Attributes[CertificateReportAttributes.CorpoName] = corpName;

                        // l'utilisateur peut voir des informations qu'il ne peut pas changer dans le certificat
                        // par exemple le nom de propriétaire car il y a un nom dans le compte d'actionnaire qui est relié au certificat
                        FieldLoader.ForceValue("SHT", certificate.IssuedFrom);
                        var pdfBuilder = new ValriRioPdfGenerator(FieldLoader, m_Context);
                        // GetTemplate picks the most specific template that exists (custom and
                        // legal-system prefixed names first) in the current language folder.
                        pdfBuilder.GenerateFromReport(report, GetTemplate(report, certificate.IssuedFrom.Corporation), null, filename);
                        
                        if (!string.IsNullOrWhiteSpace(backPdf))
                        {
                            string certifBackPdf = GetBackCertificatePath(certificate.IssuedFrom.Corporation, backPdf);
                            // When no back page file exists, the front stays in the temporary file
                            // and that file's path is returned.
                            if (File.Exists(certifBackPdf))
                            {
                                // The merged front and back go to PdfName, which still holds a
                                // generated name because the front was written elsewhere.
                                PdfHelper.MergePdfs(PdfName, false, filename, certifBackPdf);
                                // Removing the temporary front is best effort; a failure to delete
                                // does not stop the method returning the merged file.
                                try
                                {
                                    if (File.Exists(filename))
                                    {
                                        File.Delete(filename);
                                    }
                                }
                                catch
                                { }
                                filename = PdfName;
                            }
                        }
                    }
                    finally
                    {
                        // Runs even when generation throws, so a TemplateName set for one
                        // certificate never carries over to the next.
                        TemplateName = "";
                    }

                }

                PdfName = "";
                return filename;
            }
        }

        /// <summary>
        /// Renders a certificate through the Stimulsoft register pipeline instead of the ValriRio
        /// generator, restricted to dateRange and without a title. This is the overload
        /// GetCertificates uses. The result goes to PdfName, which is then cleared; the returned
        /// path may not exist if the template was missing.
        /// </summary>
        public string GetCertificate(ShareCertificate certificate, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = certificate.Context;

            string langCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            string destinationPath = Path.Combine(DestinationPath, Path.GetRandomFileName() + ".pdf"); 

            m_Context = certificate.Context;

            string filename = PdfName;
            var report = new CertificatesRegistersReport(m_Context);
            report.Dates = dateRange;
            report.Certificate = certificate;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = "";

            CorporationInfo info = certificate.IssuedFrom.Corporation;
            // With no template passed, the same default is chosen as in GetCertificates: the legal
            // system and form of the issuing corporation.
            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(info.CurrentLegalSystem, info.LegalForm, 513, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Every register method below follows one pattern. It takes the current PdfName as output
        /// and fills a report builder with the date range, corporation id and current UI language.
        /// The title is the section name, or a resource title when the name is empty. The template
        /// is the given one, or one looked up by legal system, legal form and a report id. After
        /// exporting, PdfName is cleared so the next register gets its own file.
        /// </summary>
        public string GetAdministratorRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new AdministratorRegistersReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.AdministratorRegistersReportTitle;

            // Report id 501 selects this register's default template.
            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 501, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Produces the same report, with the same template id, as GetAdminDetailsRegister further
        /// down.
        /// </summary>
        public string GetAdministratorDetailsRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new AdminDetailsRegistersReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.AdministratorRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 510, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Uses the director report class with report id 502 and the director resource title as
        /// fallback.
        /// </summary>
        public string GetDirectorRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new DirectorRegistersReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.DirectorRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 502, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Produces the same report, with the same template id, as GetDirectorDetailsRegister
        /// further down.
        /// </summary>
        public string GetDetailsDirectorRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new DirectorDetailsRegistersReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.DirectorRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 511, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// titleSysText narrows the template lookup for report 503, which is how one shareholder
        /// report serves the several holder registers in the minute book.
        /// </summary>
        public string GetShareholderRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null, string titleSysText = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new ShareholderRegistersReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.ShareholderRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 503, m_Context, titleSysText);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Report id 504; the minute book uses this generator for share, parts and units sections.
        /// </summary>
        public string GetShareRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new ShareRegistersReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.ShareRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 504, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Transfer register: report id 505, bounded by dateRange like the other registers.
        /// </summary>
        public string GetShareTransfertRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new ShareTransfertRegistersReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.ShareTransfertRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 505, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Takes no date range, so the builder's dates are left at their default; report id 514.
        /// </summary>
        public string GetShareCapitalRegister(string sectionName, CorporationInfo corpo, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new ShareCapitalRegisterReport(m_Context);
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.ShareCapitalRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 514, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Address-change register, report id 506.
        /// </summary>
        public string GetAddressChangeRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new AddressChangeRegistersReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.AddressChangeRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 506, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Trustee register, report id 507.
        /// </summary>
        public string GetTrusteeRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new TrusteeRegisterReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.TrusteeRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 507, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Beneficiary register, report id 508.
        /// </summary>
        public string GetBeneficiaryRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new BeneficiaryRegisterReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.BeneficiaryRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 508, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Corporate summary, report id 509; not one of the sections GetMinuteBook generates.
        /// </summary>
        public string GetCorporateSummaryRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;
            string filename = PdfName;
            var report = new CorporateSummaryReport(m_Context);

            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.CorporateSummaryReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 509, m_Context);

            this.ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Administrator details register, report id 510.
        /// </summary>
        public string GetAdminDetailsRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new AdminDetailsRegistersReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.AdministratorRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 510, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }

        /// <summary>
        /// Director details register, report id 511.
        /// </summary>
        public string GetDirectorDetailsRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new DirectorDetailsRegistersReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.DirectorRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 511, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }


        /// <summary>
        /// Combined administrator and director register, report id 512, titled with the
        /// administrator resource string when no section name is given.
        /// </summary>
        public string GetAdminAndDirectorRegister(string sectionName, CorporationInfo corpo, DateRange dateRange, ReportTemplate template = null)
        {
            m_Context = corpo.Context;

            string filename = PdfName;
            var report = new AdminAndDirectorRegistersReport(m_Context);
            report.Dates = dateRange;
            report.CorpoId = corpo.Id;
            report.LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
            report.Title = !string.IsNullOrEmpty(sectionName) ? sectionName : JCReportingStrings.AdministratorRegistersReportTitle;

            report.TemplateRef = template ?? BTReportTemplate.GetReportTemplate(corpo.CurrentLegalSystem, corpo.LegalForm, 512, m_Context);

            ExportPdfDocument(report, filename);
            PdfName = "";

            return filename;
        }



        /// <summary>
        /// Builds a one-page divider from Section.xml in the current language folder with the
        /// section name filled in. It always writes to the system temp folder, not DestinationPath,
        /// and returns that path for merging.
        /// </summary>
        public string GetSectionPage(string section)
        {
            string templateFilename = Path.Combine(TemplateBasePath, CultureInfo.CurrentCulture.TwoLetterISOLanguageName, "Section.xml");

            ValriRioPdfGenerator pdfBuilder = new ValriRioPdfGenerator(FieldLoader, m_Context);
            var document = pdfBuilder.BuildSectionPage(templateFilename, section);

            string destinationPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");

            // The document is saved before it is closed so the returned path holds the complete
            // page.
            document.Save(destinationPath);
            document.Close();

            return destinationPath;
        }

        /// <summary>
        /// Same process as the divider page; uses MinuteBook.xml unless another template file name
        /// is given, as the briefcase does.
        /// </summary>
        public string GetFrontPage(string name, string xml = "")
        {
            string templateFilename = Path.Combine(TemplateBasePath, CultureInfo.CurrentCulture.TwoLetterISOLanguageName, string.IsNullOrEmpty(xml) ? "MinuteBook.xml" : xml);

            ValriRioPdfGenerator pdfBuilder = new ValriRioPdfGenerator(FieldLoader, m_Context);
            var document = pdfBuilder.BuildSectionPage(templateFilename, name);

            string destinationPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");

            document.Save(destinationPath);
            document.Close();

            return destinationPath;
        }

        /// <summary>
        /// Finds the certificate template in the current language folder. The base name is
        /// TemplateName, or the report class name plus ".html", and it is also tried with an ".Xml"
        /// extension. Candidates are tried in order: custom with prefix, custom, then standard with
        /// prefix and without, html before Xml in each pair. For base "R.html" and prefix "P" the
        /// first candidate is "PERSO-PR.html" and the last is "R.Xml". When none exists, the
        /// unprefixed html path is returned anyway.
        /// </summary>
        private string GetTemplate(IBaseReport report, CorporationInfo info)
        {
            string templateName = m_TemplateName;

            if (string.IsNullOrEmpty(m_TemplateName))
            {
                templateName = report.GetType().Name + ".html";
            }

            string templateQebec = Path.ChangeExtension(templateName, ".Xml");

            string fertigTemplateDir = Path.Combine(TemplateBasePath, CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            string prefix = GetTemplatePrefixe(info);

            string persoTemplatePrefix = "PERSO-";

            string[] files = new string[]
            {
                persoTemplatePrefix + prefix + templateName,
                persoTemplatePrefix + templateName,

                persoTemplatePrefix + prefix + templateQebec,
                persoTemplatePrefix + templateQebec,

                prefix + templateName,
                templateName,

                prefix + templateQebec,
                templateQebec
            };

            foreach (string file in files)
            {
                string currentTemplate = Path.Combine(fertigTemplateDir, file);
                if (System.IO.File.Exists(currentTemplate))
                    return currentTemplate;
            }

            return Path.Combine(fertigTemplateDir, templateName);
        }

        /// <summary>
        /// Same search as GetTemplate for the back-page file, without the extension variants; when
        /// none exists the plain path is returned and the caller's File.Exists check skips the
        /// merge.
        /// </summary>
        private string GetBackCertificatePath(CorporationInfo info, string fileName)
        {
            string folderName = Path.Combine(TemplateBasePath, CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            string prefix = GetTemplatePrefixe(info);
            string persoPrefix = "PERSO-";

            string[] files = new string[]
            {
                persoPrefix + prefix + fileName,
                persoPrefix + fileName,

                prefix + fileName,
                fileName,
            };

            foreach (string file in files)
            {
                string currentFile = Path.Combine(folderName, file);
                if (File.Exists(currentFile))
                    return currentFile;
            }

            return Path.Combine(folderName, fileName);
        }

        /// <summary>
        /// The prefix depends only on the corporation's current legal system, so all corporations
        /// under one system share the same prefixed templates.
        /// </summary>
        private string GetTemplatePrefixe(CorporationInfo info)
        {
            return BTCorpo.GetReportPrefix(info.CurrentLegalSystem, info.Context);
        }

        /// <summary>
        /// Turns a date into an inclusive end-of-day bound. A null date gives the last millisecond
        /// of today, a date at midnight gives 23:59:59.999 of that same day, and a date with a time
        /// of day is returned unchanged.
        /// </summary>
        private DateTime GetEffectiveDate(DateTime? date)
        {
            if (!date.HasValue)
                return DateTime.Today.AddDays(1).AddMilliseconds(-1);
            else
            {
                DateTime myDate = date.Value;
                //Si on a une date sans heure, on décale au jour d'apres -1 ms.
                if (myDate.Date == myDate)
                    return myDate.AddDays(1).AddMilliseconds(-1);
                else
                    return myDate;
            }
        }

        #region surcharches
        /// <summary>
        /// Setting this after TemplateBasePath or FieldLoader has been resolved does not update
        /// either of them, because both are cached.
        /// </summary>
        public Context Context
        {
            get { return m_Context; }
            set { m_Context = value; }
        }

        public string TemplateBasePath
        {
            get
            {
                // Resolved from the context once and then cached; assigning an empty string makes
                // the next read resolve it again.
                if (string.IsNullOrEmpty(m_TemplateBasePath)) m_TemplateBasePath = JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_ReportModele);

                return m_TemplateBasePath;
            }
            set
            {
                m_TemplateBasePath = value;
            }
        }


        public string DestinationPath
        {
            get
            {
                // Defaults to the system temp folder; PdfName and backed certificate fronts are
                // created under it.
                if (string.IsNullOrEmpty(m_DestinationPath)) m_DestinationPath = Path.GetTempPath();

                return m_DestinationPath;
            }
            set
            {
                m_DestinationPath = value;
            }
        }

        /// <summary>
        /// Overrides the base file name GetTemplate searches for; GetCertificate clears it after
        /// each certificate.
        /// </summary>
        public string TemplateName
        {
            get { return m_TemplateName; }
            set
            {
                m_TemplateName = value;
            }
        }

        public string PdfName
        {
            get
            {
                // Each read after a reset generates a new random ".pdf" name under
                // DestinationPath; the name stays until something clears or replaces it.
                if (string.IsNullOrEmpty(m_PdfName)) m_PdfName = Path.Combine(DestinationPath, Path.GetRandomFileName() + ".pdf");

                return m_PdfName;
            }
            set
            {
                m_PdfName = value;
            }
        }
        #endregion

        protected IFieldLoader FieldLoader
        {
            get
            {
                // Built once with the context and French flag taken from the current culture at
                // first access; later culture or context changes do not rebuild it, and values
                // forced into it persist across pages.
                if (m_FieldLoader == null)
                {
                    m_FieldLoader = new FieldLoader90(this.m_Context)
                    {
                        IsFrench = CultureInfo.CurrentCulture.IsFrench()
                    };
                    // force number negative pattern to use the '-' sign.
                    ((FieldLoader90)m_FieldLoader).FieldCulture.NumberFormat.NumberNegativePattern = 0;
                }
                return m_FieldLoader;
            }
        }

        #region Export Methods
        /// <summary>
        /// Renders a register builder to a PDF at filename. It returns quietly, writing no file,
        /// when the template path is empty or missing or the report cannot be compiled, which is
        /// why callers test File.Exists on the result.
        /// </summary>
        private void ExportPdfDocument(IReportBuilder builder, string filename)
        {
            string template = builder.TemplateFileName;
            if (string.IsNullOrEmpty(template) || !File.Exists(template))
                return;

            using (StiReport report = BTStiReport.GetCompiledReport(builder.TemplateFileName, builder.LanguageCode))
            {
                if (report == null)
                {
                    return;
                }
                // The builder's own language sets the culture for data assignment and rendering,
                // independently of the culture the caller set.
                using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(m_Context, builder.LanguageCode)))
                {
                    // Pour que l'appel de la méthode "ExportPdfDocument" soit idempotente, il faut initialiser
                    // données du rapport à chaque fois
                    builder.AssignReportData(report, null);
                    this.CheckReferencedAssemblies(report);
                    // Initialisation runs after the reference list is adjusted, on the same
                    // compiled report that is then rendered.
                    builder.InitCompiledReport(report);

                    report.Render();
                    // Render must come first; the export writes the rendered pages to filename as
                    // PDF.
                    report.ExportDocument(StiExportFormat.Pdf, filename);
                }
            }
        }

        private void CheckReferencedAssemblies(StiReport report)
        {
            // Only reports that reference OBVATO.Report.dll are changed. Their whole reference
            // list is replaced with the engine defaults plus OBVATO.Reporting.dll, so any other
            // reference they had is dropped.
            if (report.ReferencedAssemblies.Any(x => x.Equals("OBVATO.Report.dll", StringComparison.OrdinalIgnoreCase)))
            {
                // The engine's default references come first, followed by the reporting assembly.
                List<string> references = new List<string>();
                references.AddRange(StiOptions.Engine.ReferencedAssemblies);
                references.Add("OBVATO.Reporting.dll");
                report.ReferencedAssemblies = references.ToArray();
            }
        }
        #endregion


    }
}
