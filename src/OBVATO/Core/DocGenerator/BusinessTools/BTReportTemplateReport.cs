/*
 * Counts and loads report template report rows, and syncs filters for them. Every path turns its
 * search words, filter collection and extra criteria into one criteria tree through BuildCriteria.
 * Count and Load build a ReportTemplateReport from the context, the file-name flag and the type,
 * then query through it. SyncFilters instead sets up a data access object with the context's
 * language, login and type and hands the criteria to the shared filter sync. BuildCriteria returns
 * null when nothing was given, so callers must accept a null criteria meaning no restriction.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using System;
using System.Linq;

namespace OBVATO.Core.DocGenerator.BusinessTools
{
	// version:1.0.3613.0080 p:1.00 SourceFileToolbox:Toolbox/BusinessTools/BTReportTemplateReport.tt SourceHash:fcfd2ad36d419d2b2b9be8878a7f7a7f Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.01]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
	public static class BTReportTemplateReport
	{
		//BT010
		public static long CountReportTemplateReport(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, bool showReportWithFileName = false, int type = 0)
		{
			DataObjects.ReportTemplateReport instance = new DataObjects.ReportTemplateReport(context, showReportWithFileName, type);
			Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);
			
			// Criteria is null here when no words, filters or extra criteria were supplied.
			return instance.QueryCount(criteria);
		}
		
		//BT020
		public static DataObjects.ReportTemplateReport LoadReportTemplateReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0, bool showReportWithFileName = false, int type = 0)
		{
			DataObjects.ReportTemplateReport instance = new DataObjects.ReportTemplateReport(context, showReportWithFileName, type);
			Criteria criteria = BuildCriteria(searchWords, filters, additionalCriteria);
			instance.SortDescriptor = sortDescriptor;
			Status err = Status.Ok;
			
			// Non-null attributes fetch only those attributes through Query, while null loads
			// whole rows through Load; both take offset before limit.
			if (attributes != null)
			{
				err = instance.Query(attributes, criteria, offset, limit);
			}
			else
			{
				err = instance.Load(criteria, offset, limit);
			}
			
			// Any status other than Ok yields null instead of a partly filled object, so callers
			// must check for null.
			if (err != Status.Ok)
				instance = null;

			return instance;
		}

		//BT040
		public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true, int type = 0)
		{
			OBVATO.Core.DataAccess.DAReportTemplateReport dataAccess = new OBVATO.Core.DataAccess.DAReportTemplateReport(context.Storage);
			dataAccess.Language = context.Culture.TwoLetterISOLanguageName;
			dataAccess.UserId = context.CurrentLoginId;
			dataAccess.Type = type;
			
			// With syncWithSearchWordsOnly true, the default, the filters are left out of the
			// criteria and only passed separately to the sync below.
			ICriteria criteria = BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria, context.CurrentLoginId);

			OBVATO.Core.BusinessTools.BTFilter.SyncFilters(dataAccess, criteria, filters, context);
		}

		//BT050
		public static OBVATO.Core.Filter.Criteria BuildCriteria(string[] searchWords, OBVATO.Core.Filter.FilterCollection filters, OBVATO.Core.Filter.ICriteria additionalCritria, int? currentUser = null)
		{
			OBVATO.Core.Filter.Criteria criteria = new OBVATO.Core.Filter.Criteria();
			Criteria subCriteria;
			
			//filters par searchWords.  
			if (searchWords != null)
			{
				// Blank or whitespace words are skipped, so { "tax", " ", "lease" } builds two
				// groups, (Name like tax or Description like tax) and (Name like lease or
				// Description like lease), joined by And so that every word must match one of the
				// two fields.
				foreach (string item in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
				{
					subCriteria = new Criteria();
					subCriteria.Add(new Criterion(null, ReportTemplateReportAttributes.Name, item, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
					subCriteria.Add(new Criterion(null, ReportTemplateReportAttributes.Description, item, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
					criteria.Add(subCriteria, Criteria.LogicalOperartors.And);
				}
			}

			//serialisation du filterCollection
			if (filters != null)
				criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);

			//parametre additionnel.
			if (additionalCritria != null)
				criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);

			//return null si vide
			Criteria finalCriteria = criteria.IsEmpty ? null : criteria;

			return finalCriteria;
		}
	}
}
