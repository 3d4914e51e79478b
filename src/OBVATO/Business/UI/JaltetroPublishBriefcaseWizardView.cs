/*
 * Drives a wizard that publishes a briefcase PDF. LoadSections builds the ordered section list
 * from the definition's JSON content, or from default ordering data. LoadMinuteBookContent then
 * gathers existing PDF documents for each section, from the matter folder and every mapped folder,
 * and sorts them by date; sections without documents get a placeholder row. DoProduce builds one
 * PDF from the section ids, using the language of a party's actor. The last two both read
 * Sections, so they depend on LoadSections having filled it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Windows;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.UI
{
	public class JaltetroPublishBriefcaseWizardView : JaltetroPublishWizardView, IJCToolbarMenu, IJCWizardMenu
	{
		public JaltetroPublishBriefcaseWizardView(Matter matter, FileDefinition definition, JCContainerManager containerManager = null) : base(matter, PublishedFileType.Briefcase, definition, containerManager)
		{
			ContentDescription = BUIStrings.lblBriefcaseContent + " - " + definition.Name;
			SelectPeopleDescription = BUIStrings.lblBriefcaseSelectPeople;
		}

		protected override void LoadSections(IList<ClassificationItem> sections)
		{
			ClassificationDef classificationDef;

			// Cleared first, so an early return leaves no sections at all instead of a stale list.
			sections.Clear();

			var definitonData = Definition;
			FileDefinitonData defData = null;
			if (definitonData != null)
			{
				this.Definition = definitonData;
				defData = Newtonsoft.Json.JsonConvert.DeserializeObject<FileDefinitonData>(definitonData.Content);
			}
			// Falls back to default briefcase ordering when there is no definition or the JSON
			// gives null.
			if( defData == null ) defData = FileDefinitonData.GetDefaultBriefCaseOrderingData(Context);

			if (defData != null)
			{
				// If no classification definition matches the selected id, no sections are loaded.
				classificationDef = BTClassification.GetClassificationDef(Context, new Type[] { typeof(JaltetroDoc) }).FirstOrDefault(x => x.Id == defData.SelectedClassificationDefId);
				if (classificationDef == null) return;
				// Sections are added by ascending Rank. For example, links ranked 2 then 1 add the
				// rank 1 item first. Link ids missing from the classification definition are
				// skipped.
				foreach (var classEntry in defData.ClassificationItemLinks.OrderBy(x => x.Rank))
				{
					var item = classificationDef.Items.FirstOrDefault(x => x.Id == classEntry.ClassificationItemId);
					if (item != null) sections.Add(item);
				}
			}
		}

		protected override void LoadMinuteBookContent()
		{
			var tempBindingList = new ObservableCollection<MinuteBookContent>();
			// A placeholder document, shown under its name, fills sections that have no PDFs.
			var dummyDoc = new JaltetroDoc(null) { Name = BUIStrings.WizardVMBEmptySection };

			string containerPath = null;

			// The matter's own folder is the first container; each loaded mapping follows with its
			// own Path.
			containerPath = new JCJaltetroPathBuilder(Context).GetBusinessObjectPath(Matter, null);
			var containerInfo = new List<Tuple<BusinessObject, string> >();
			containerInfo.Add( new Tuple<BusinessObject, string>(Matter, containerPath) );

			var jaltetroMappings = new JaltetroMappingCollection(Matter, StandardAttributes.None, false, Context);
			jaltetroMappings.Load();

			foreach (var mapping in jaltetroMappings)
			{
				containerInfo.Add(new Tuple<BusinessObject, string>(mapping, mapping.Path));
			}


			foreach (var section in this.Sections)
			{
				var filteredDocs = new List<JaltetroDoc>();

				foreach (var container in containerInfo)
				{
					containerPath = container.Item2;
					// Keeps only non-virtual documents whose names end in ".pdf", ignoring case,
					// so "Minutes.PDF" matches.
					foreach (var doc in BTJaltetro.GetDocsFromClassificationItem(container.Item1, section.Id).Where(x => x.Name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) && !x.IsVirtual))
					{
						string fileName = Path.Combine(containerPath, doc.PhysicalKey);

						// A document is listed only if its file exists at the container path
						// joined with PhysicalKey.
						if (File.Exists(fileName))
						{
							filteredDocs.Add(doc);

							if (!doc.UserDefinedDate.HasValue)
							{
								// A missing UserDefinedDate is filled in on the document itself
								// from the file's creation time, so every listed document has a
								// date to sort on.
								doc.UserDefinedDate = new FileInfo(fileName).CreationTime;
							}
						}
					}

				}

				// Documents in the section are sorted by ascending date. A section with none gets
				// one placeholder row with the disabled icon, so it still appears.
				if (filteredDocs.Any())
				{
					foreach (var doc in filteredDocs.OrderBy(x => x.UserDefinedDate.GetValueOrDefault(DateTime.MinValue)))
					{
						tempBindingList.Add(new MinuteBookContent(doc, section) { IconStyle = JCCoreResource.Instance.Dictionary[ "SaveAsPDFIcon"] as System.Windows.Style });
					}
				}
				else tempBindingList.Add(new MinuteBookContent(dummyDoc, section) { IconStyle = JCCoreResource.Instance.Dictionary["DisabledIcon"] as System.Windows.Style });
			}

			// Assigned once, after all sections are processed, so readers see the complete list.
			MinuteBookContents = tempBindingList;
		}

		protected override void DoProduce()
		{
			// IsProducing is reset after both the success and the failure path, because the catch
			// swallows the exception.
			IsProducing = true;
			try
			{
				string pdfFileName = null;
                var erd = BTIntervenor.GetERD(Matter);
                // Takes the language code of the party's actor from GetERD and falls back to "fr"
                // when the party, actor or language is missing.
                var languageCode = erd?.Actor != null && erd.Actor.Language != null ? erd.Actor.Language.Code : "fr";
                using (var p = new OverrideCurrentUICulture(OBVATO.Core.Utils.ContextCultureInfoHelper.CreateCulture(Context, languageCode))){
                    // Section ids are passed in Sections order, together with the definition's
                    // name.
                    pdfFileName = new OBVATO.Reporting.Builder.CorpoPdfBuilder().GetBriefCase(this.Matter, this.Progress, (from section in this.Sections select section.Id).ToList(), this.Definition.Name);
                }
				
				// A null or empty file name is reported as a generation error, and ProducedFile
				// stays unchanged.
				if (!string.IsNullOrEmpty(pdfFileName))
				{
					this.ProducedFile = pdfFileName;
					this.Progress.IncrementValue(
						BUIStrings.WizardVMBGeneratedSuccess + Environment.NewLine + BUIStrings.WizardVMBPreviewFile, "");
				}
				else
				{
					this.Progress.IncrementValue(BUIStrings.WizardVMBGeneratedError, "");
				}
			}
			catch
			{
				this.Progress?.IncrementValue(BUIStrings.WizardVMBGeneratedError, "");
			}
			IsProducing = false;
		}
	}
}
