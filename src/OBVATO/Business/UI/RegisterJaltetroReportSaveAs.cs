/*
 * Installs JaltetroAskReportName as the report save-as callback. The callback falls back to the
 * plain file prompt when the core document path is empty or missing. Otherwise it gives the name
 * the requested extension and places it in the single selected matter's folder, if any. It then
 * builds a document view, seeds its classifications from the report template when the document is
 * new and has none, and shows the matter save dialog. On confirm it saves the document data and
 * returns the physical name, else an empty string.
 */
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	public class RegisterJaltetroReportSaveAs : IRegister
	{
		public void Register()
		{
			JCReportingHelper.SaveReportAs = new JCReportingHelper.AskPdfFileFunc(JaltetroAskReportName);
		}

		public static string JaltetroAskReportName(OBVATO.Reporting.IReportBuilder report, string ext, string defName)
		{
			var targetPath = OBVATO.Core.CoreModule.GetCoreModule(report.Context).GetJCDocumentPath();
			if (string.IsNullOrEmpty(targetPath) || !System.IO.Directory.Exists(targetPath))
			{
				return OBVATO.Reporting.UI.JCReportingHelper.AskPdfFileName(report, defName);
			}

			// GED : Sauvegarder comme le nom du fichier
			if (!string.IsNullOrEmpty(defName) && !System.IO.Path.GetExtension(defName).Equals(ext, System.StringComparison.OrdinalIgnoreCase))
				defName += ext;

			// By now defName ends with ext: "Bilan" with ".pdf" has become "Bilan.pdf", while
			// "Bilan.PDF" is kept because the check ignores case.
			var saveName = defName;
			// WS23 : Si un dossier est sélectionné, ouvrir vers le dossier en question
			if (report.MatterIds != null && report.MatterIds.Count() == 1 && report.MatterIds.First() > 0)
			{
				Matter selected = Singleton<MatterCreator>.Instance.Create(report.MatterIds.First(), report.Context);
				if (selected != null)
				{
					var path = new OBVATO.Core.Utils.JCJaltetroPathBuilder(report.Context).GetBusinessObjectPath(selected);
					if (!string.IsNullOrEmpty(path))
						saveName = System.IO.Path.Combine(path, defName);
				}
			}

			// A rooted saveName lets the helper resolve the matter and prefill from an existing
			// stored document; a bare name gives a view with no matter.
			JaltetroSaveAsDocumentView file = JCJaltetroFileHelper.GetExistingOrNewFileModel(saveName, report.Context);
			if (".xls".Equals(ext, System.StringComparison.OrdinalIgnoreCase))
				file.Extensions.Add(new OBVATO.Core.UI.FileExtensionFilter("Excel", ".xls"));
			else
				file.Extensions.Add(new OBVATO.Core.UI.FileExtensionFilter("PDF", ".pdf"));
			// The view's file name is reset to the bare name even when saveName carried the matter
			// folder.
			file.FileName = defName;

			int matterId = 0;
			// Unlike the folder check above, a single id is passed even when it is not positive;
			// the dialog only preselects ids above zero.
			if (report.MatterIds != null && report.MatterIds.Count() == 1)
				matterId = report.MatterIds.First();

			//Pour le document fiscalité dans GED les templates sont utilisés pour les clasifications sur le document
			if (file.Data.IsNew &&
				report.TemplateRef != null && report.TemplateRef.Classifications.Any() &&
				!file.Data.Classifications.Any())
			{
				foreach (ClassificationItemLink item in report.TemplateRef.Classifications)
				{
					file.Data.Classifications.Add(new ClassificationItemLink(report.Context) { ClassificationItem = item.ClassificationItem });
				}
			}

			if (JCJaltetroFileHelper.AskNewFile_Matter(file, matterId))
			{
				// Data is saved only after the dialog is confirmed.
				file.Data.Save();
				return file.PhysicalName;
			}
			return "";
		}
	}
}
