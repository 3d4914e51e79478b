/*
 * Builds two worksheets of a report workbook from matter data. The first sheet gets one row per
 * matter. Its role columns and activity-code columns come from built-in defaults, which are
 * replaced by lists stored in the template's metadata when that metadata holds any. The second
 * sheet gathers form answers one matter at a time and writes one row per answer. Both methods use
 * the inherited Dates, MatterIds and contexts, and finish with SaveSheet. The order in which
 * columns are added sets both the header order and the formatting array, so those two stay
 * aligned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;

using OBVATO.Business.Model.Enumerators;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;

using OBVATO.Utilities.Excel;

namespace OBVATO.Reporting.Builder
{
  public partial class GLAndActivityXltm : BaseXltmReport, IReportBuilder
  {
    
    #region variables


    #endregion variables


    #region Constructor and public override methods

    #endregion Constructor and public override methods


    #region protected methods

    /// <summary>
    /// Fetches per-matter stats, settles the role and activity-code lists, adds the column
    /// definitions and writes the sheet named sheetName through SaveSheet.
    /// </summary>
    protected void PopulateJurisMandatSheet(ExcelFileCreator s, string sheetName, string tmpPath)
    {
      MatterFormStatsReport report = new MatterFormStatsReport(UnrestrictedContext) { Dates = Dates, MatterIds = MatterIds };
      var matterFormStats = report.FetchData() as List<RpFormMatterStats>;
      // These default role labels are kept unless the metadata parameters supply a non-empty role
      // list.
      string[] rolesSelected = new string[] {"Client-demandeur", 
        "Client-approbateur",
        "Supérieur immédiat du client-demandeur",
        "Direction représentant le client-demandeur",
        "Adjoint(e) impliqué(e) au dossier",
        "Gestionnaire contentieux"};
      // These are the default activity codes. Each code later adds nine columns, so the 20
      // defaults give 180 activity columns.
      report.ActivityDefCodes = new List<string>() { "MATASSIGN", 
        "CONV", 
        "ASS", 
        "REDAC", 
        "EAD", 
        "AUDS", 
        "GICPS", 
        "MARS", 
        "CCA", 
        "PRVC", 
        "RETOUR", 
        "TA", 
        "AUD", 
        "AUD1J+1", 
        "GICP", 
        "MAR", 
        "RVC", 
        "ECHEA", 
        "Dépôt", 
        "BR"};

      MetaDataCollection metaDatas = new MetaDataCollection(Context);
      // Selects metadata attached to the ExcelTemplate class whose ObjectId is either 0 or the
      // current template's Id.
      Criteria criteria2 = new Criteria();
      criteria2.Add(BusinessEntity.MetaData, MetaDataAttributes.ObjectClassId, ClassIds.Get(typeof(OBVATO.Core.DocGenerator.DataObjects.ExcelTemplate)));
      Criteria criteria3 = new Criteria();
      criteria3.Add(BusinessEntity.MetaData, MetaDataAttributes.ObjectId, 0);
      criteria3.Add(BusinessEntity.MetaData, MetaDataAttributes.ObjectId, ExcelTemplate.Id, Criterion.Operators.EqualTo, null, Criteria.LogicalOperartors.Or);
      criteria2.Add(criteria3);
      // With descending ObjectId, a record for this template's Id sorts ahead of the ObjectId 0
      // record whenever that Id is greater than 0, so FirstOrDefault prefers it.
      metaDatas.SortDescriptor.Add(BusinessEntity.MetaData, MetaDataAttributes.ObjectId, SortOrder.Descending, SortNullOptions.Default);
      metaDatas.Load(criteria2);
      MetaData metaData = metaDatas.FirstOrDefault();
      if (metaData != null)
      {
        // The as cast gives null when MetaDataObject is some other type, and then both default
        // lists are kept.
        FinancialAnalyseReportParams parameters = metaData.MetaDataObject as FinancialAnalyseReportParams;
        if (parameters != null && parameters.JurisMandatTab != null)
        {
          // A null or empty list leaves the matching default in place, so a partial configuration
          // overrides only what it sets.
          if (parameters.JurisMandatTab.Roles != null && parameters.JurisMandatTab.Roles.Any())
            rolesSelected = parameters.JurisMandatTab.Roles.ToArray();
          if (parameters.JurisMandatTab.ActivityDefCodes != null && parameters.JurisMandatTab.ActivityDefCodes.Any())
            report.ActivityDefCodes = parameters.JurisMandatTab.ActivityDefCodes;
        }
      }
      else
      {
        // When no metadata exists, both default lists are used unchanged.
        Debug.WriteLine("MetaData not found");

      }
      //We need to put role id for each string of rolesSelected
      ClassificationDef classification = BTClassification.GetClassificationDef(UnrestrictedContext, ClassificationSystemIds.IntervenorRole, false);
      // Flattens the intervenor-role classification tree so each role label can be matched against
      // any level.
      var list = classification.Items.GetRecursiveList();
      var activityDefs = new ActivityDefinitionCollection(UnrestrictedContext);
      var criteria = new Criteria();
      foreach (var item in report.ActivityDefCodes)
      {
        criteria.Add(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, item, Criterion.Operators.Like, null, Criteria.LogicalOperartors.Or);
      }
      activityDefs.Load(criteria);
      //Crée un tableau de pair nom / id de chaque role
      var listRole = new List<Tuple<string, int>>();
      foreach (var item in rolesSelected)
      {
        // Matching is exact equality on the item value. A label with no match gets id 0 but still
        // gets its own column.
        var model = list.FirstOrDefault(e => e.Value.Value == item);
        int id = model != null ? model.Id : 0;
        listRole.Add(new Tuple<string, int>(item, id));
      }

      // Columns appear on the sheet in the order they are added here.
      var xlsData = new ExcelDataColumns<RpFormMatterStats>(m_UseDataConversion);
      xlsData.AddColumn("Numéro de dossier", CellFormatting.Normal, e => e.MatterMatterNumber);
      xlsData.AddColumn("Type", CellFormatting.Normal, e => e.MatterTypeValue);
      xlsData.AddColumn("Statut", CellFormatting.Normal, e => e.MatterStatusValue);
      xlsData.AddColumn("ERD", CellFormatting.Normal, e => e.MatterErdValue);
      xlsData.AddColumn("Ouvert le", CellFormatting.Date, e => e.DtOpenning);
      xlsData.AddColumn("Fermé le", CellFormatting.Date, e => e.DtClosing);
      // Adds one column per role, placed between "Fermé le" and "Classification 1". The six
      // defaults give six columns.
      foreach (var nameAndId in listRole)
      {
        // Since C# 5, each foreach iteration has its own nameAndId, so every lambda reads its own
        // role rather than the last one.
        xlsData.AddColumn($@"Intervenant {nameAndId.Item1}", CellFormatting.Normal, e => e.MatterIntervenorApplicantValue(nameAndId.Item1, nameAndId.Item2));
      }

      xlsData.AddColumn("Classification 1", CellFormatting.Normal, e => e.MatterClassification1Value);
      xlsData.AddColumn("Classification 2", CellFormatting.Normal, e => e.MatterClassification2Value);
      xlsData.AddColumn("Classification 3", CellFormatting.Normal, e => e.MatterClassification3Value);

      // Each code adds three columns for the first activity and three for the last, then
      // time-entry and activity counts. Index 0 goes with the first-activity headers and index 1
      // with the last-activity headers.
      foreach (var item in report.ActivityDefCodes)
      {
        xlsData.AddColumn($@"Date de la 1ière activité - {item}", CellFormatting.Date, e => e.ActivityListDtStart(item, 0));
        xlsData.AddColumn($@"Destinataires de la 1ière activité - {item}", CellFormatting.Normal, e => e.ActivityListIntervenorNames(item, 0));
        xlsData.AddColumn($@"Statut de la 1ière activité - {item}", CellFormatting.Normal, e => e.ActivityListStatus(item, 0));
        xlsData.AddColumn($@"Date de la dernière activité - {item}", CellFormatting.Date, e => e.ActivityListDtStart(item, 1));
        xlsData.AddColumn($@"Destinataires de la dernière activité - {item}", CellFormatting.Normal, e => e.ActivityListIntervenorNames(item, 1));
        xlsData.AddColumn($@"Statut de la dernière activité - {item}", CellFormatting.Normal, e => e.ActivityListStatus(item, 1));

        xlsData.AddColumn($@"Nombre d'entrée de temps - {item}", CellFormatting.Integer, e => e.NbrTimeEntry(item));
        xlsData.AddColumn($@"Temps moyen - {item}", CellFormatting.Number, e => e.AvgTimeEntry(item));
        xlsData.AddColumn($@"Nombre d'activités - {item}", CellFormatting.Integer, e => e.NbrActivityOfDefCode(item));
      }
      // These FD columns always sit at the end, whatever the configured code list holds.
      xlsData.AddColumn("Date de la dernière activité FD", CellFormatting.Date, e => e.ActivityListDtStart("FD", 1));
      xlsData.AddColumn("Code FD", CellFormatting.Normal, e => e.MatterActivityDefinitionFdValue);
      var dataSet = ExcelDataSet.CreateDataSet(xlsData, matterFormStats, sheetName);
      // The formatting array is projected from the same column list, so its order matches the
      // dataset columns.
      SaveSheet(s, dataSet, xlsData.Select(e => e.Formatting).ToArray(), tmpPath, sheetName);
    }


    /// <summary>
    /// Flattens the form answers of each matter into one row per answer and writes them to the
    /// sheet named sheetName.
    /// </summary>
    protected void PopulateJurisMandatFormSheet(ExcelFileCreator s, string sheetName, string tmpPath)
    {
      List<MatterJurisMandatFormItem> matterFormStats = new List<MatterJurisMandatFormItem>();
      List<int> matterIds = null;
      // An explicit MatterIds set is used as given. Otherwise every indexed matter is taken,
      // including deleted ones, except those of the four type ids listed below.
      if (MatterIds != null)
      {
        matterIds = MatterIds.ToList();
      }
      else
      {
        IndexedMatterCollection matterCollection = new IndexedMatterCollection(UnrestrictedContext);
        int[] array = new int[4] { 18, 23, 14, 22 };
        ICriteria indexedMatterExcludeTypeCriteria =
            BTMatter.BuildIndexedMatterExcludeTypeCriteria(null, UnrestrictedContext, array.ToArray());
        matterIds = matterCollection.GetIds(null, indexedMatterExcludeTypeCriteria, includeDeleted: true);

      }
      // Each matter gets its own report instance restricted to that single id, so one report fetch
      // runs per matter.
      foreach (int matterId in matterIds)
      {
        MatterFormMandateReport report = new MatterFormMandateReport(UnrestrictedContext);
        report.Dates = base.Dates;
        report.MatterIds = new int[1] { matterId };
        MatterFormMandateReport report2 = report;
        RpMatterFormMandate rpMatter = report2.FetchData() as RpMatterFormMandate;
        // A matter with no result, no matter object or no answers adds no rows and does not stop
        // the loop.
        if (rpMatter == null || rpMatter.Matter == null || rpMatter.Answers == null)
        {
          continue;
        }
        // The matter-level fields are repeated on every answer row. For example, a matter with 12
        // answers gives 12 rows that share the same matter number and names.
        foreach (RpFormAnswerItem answerItem in rpMatter.Answers)
        {
          matterFormStats.Add(new MatterJurisMandatFormItem
          {
            MatterNumber = rpMatter.MatterMatterNumber,
            ApplicantName = rpMatter.ApplicantName,
            ApprovingName = rpMatter.ApprovingName,
            JurisMandatAssigneeName = rpMatter.JurisMandatAssigneeName,
            FirstSection = answerItem.FirstSection,
            SecondSection = answerItem.SecondSection,
            ThirdSection = answerItem.ThirdSection,
            FourthSection = answerItem.FourthSection,
            FiveSection = answerItem.FiveSection,
            SixSection = answerItem.SixSection,
            SevenSection = answerItem.SevenSection,
            EigthSection = answerItem.EigthSection,
            NineSection = answerItem.NineSection,
            TenSection = answerItem.TenSection,
            Answer = answerItem.Answer,
            Question = answerItem.Question,
          });
        }
      }
      // Data conversion is fixed to true here, while the other sheet takes it from
      // m_UseDataConversion.
      ExcelDataColumns<MatterJurisMandatFormItem> xlsData = new ExcelDataColumns<MatterJurisMandatFormItem>(useDataConversion: true);
      xlsData.AddColumn("Numéro de dossier", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.MatterNumber);
      xlsData.AddColumn($@"Nom de l'applicant", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.ApplicantName);
      xlsData.AddColumn("Nom de l'approbateur", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.ApprovingName);
      xlsData.AddColumn("Nom de l'assigné", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.JurisMandatAssigneeName);
      xlsData.AddColumn("Première section", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.FirstSection);
      xlsData.AddColumn("Deuxième section", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.SecondSection);
      xlsData.AddColumn("Troisième section", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.ThirdSection);
      xlsData.AddColumn("Quatrième section", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.FourthSection);
      xlsData.AddColumn("Cinquième section", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.FiveSection);
      xlsData.AddColumn("Sixième section", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.SixSection);
      xlsData.AddColumn("Septième section", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.SevenSection);
      xlsData.AddColumn("Huitième section", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.EigthSection);
      xlsData.AddColumn("Neuvième section", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.NineSection);
      xlsData.AddColumn("Dixième section", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.TenSection);
      xlsData.AddColumn("Question", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.Question);
      xlsData.AddColumn("Réponse", CellFormatting.Normal, (MatterJurisMandatFormItem e) => e.Answer);
      ExcelDataSet dataSet = ExcelDataSet.CreateDataSet(xlsData, matterFormStats, sheetName);
      // As in the other sheet, the formatting array follows the column order defined just above.
      SaveSheet(s, dataSet, xlsData.Select((ExcelDataColumn<MatterJurisMandatFormItem> e) => e.Formatting).ToArray(), tmpPath, sheetName);
    }
    #endregion protected methods


  }
}
