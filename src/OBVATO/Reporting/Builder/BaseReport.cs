/*
 * Abstract base for report builders that turns fetched business data into Stimulsoft report data
 * and resolves which .mrt template to use. On construction it fixes the context and language, then
 * loads the templates registered for the report's system id and its parent and child ids, and
 * picks a default. Callers feed user choices through SetReportParams or
 * ApplyDatesParamsFromFilters; subclasses read Dates, MatterIds, ActorIds and the other fields
 * when building criteria in FetchData. AssignReportData then converts that data into a cached
 * DataSet, registers it on a StiReport, and InitCompiledReport pushes title, company name and
 * template custom params into report variables.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Conflict;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Interface;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using Stimulsoft.Base;
using Stimulsoft.Report;
using Stimulsoft.Report.Blocks;
using Stimulsoft.Report.Blocks.Headers;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;

namespace OBVATO.Reporting.Builder
{
#region BaseReport

	public abstract class BaseReport
	{
		
		public const string c_DefaultMRT = "0000-AvailableSoon.mrt";

		private const string ReportFileExtension = ".mrt";
		
		public const string c_VarCieName = "CIE_Name";
		public const string c_VarRapTitle = "RAP_Title";
		public const string c_VarRapSubTitle = "RAP_SubTitle";
		public const string c_VarCustomParams = "CustomParams";

		/// <summary>
		/// Runs once for the type, before the first instance or static member is used, so every
		/// report built afterwards has the Stimulsoft license set.
		/// </summary>
		static BaseReport()
		{
			StiLicense.Key = "<STIMULSOFT_LICENSE_KEY>";
		}

		protected DataSet m_data = null;

		/// <summary>
		/// A null context falls back to the current singleton context. The language starts as the
		/// current culture's two-letter code and is replaced by the default info bureau's actor
		/// language when one exists. BuildTemplateList runs last because it needs Context and the
		/// abstract GetReportSystemId.
		/// </summary>
		public BaseReport(Context context)
		{
			Context = context ?? Singleton<Contexts>.Instance.CurrentContext;
			LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			if (Context != null)
			{
				var infoBureau = BTInfoBureau.GetDefaultInfoBureau(Context);
				if (infoBureau != null && infoBureau.ActorRef != null && infoBureau.ActorRef.Language != null)
					LanguageCode = infoBureau.ActorRef.Language.Code;
			}
			Title = "";
			SubTitle = "";
			BuildTemplateList();
		}

		//TEMPLATES
		private List<ReportTemplate> m_AvailableTemplates;
		private int? m_TemplateId = null;
		private ReportTemplate m_TemplateRef = null;
		private string m_BaseReportPath;
		private string m_DefaultFileName;
		protected List<string> m_AvailableTemplateFiles;

		public abstract string DataName { get; }
		public abstract int GetReportSystemId();
		public abstract object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?));

		public abstract long GetCount();

		public virtual ReportDataOutputType GetReportDataOutputType() { return ReportDataOutputType.MRTData; }

		private ReportParams m_ReportParams;

		/// <summary>
		/// Built on the first call and cached, so later calls return the same object even if the
		/// template or Criteria change in the meantime; SetReportParams replaces the cached object.
		/// </summary>
		public virtual ReportParams GetReportParams(Context context)
		{
			if (m_ReportParams == null)
			{
				m_ReportParams = new ReportParams
				{
					SystemId = GetReportSystemId(),
					ParentAndChildSystemIds = BTBuilder.GetParentAndChilds(this.GetReportSystemId(), context).ToArray(),
					ReportId = TemplateId,
					BuilderParams = GetAvailableParams(),
					MatterTypesChoicesAllowed = GetMatterTypeChoicesAllowed(),
					Criteria = this.Criteria
				};
			}
			return m_ReportParams;
		}

		/// <summary>
		/// Each flag in BuilderParams decides which field is copied, so values the report did not
		/// offer are left untouched. DateRange or QuarterRange sets both bounds, and DateEnd sets
		/// only the end. MatterCriteria is refreshed for either MatterChoice or InfoBureauChoice.
		/// Criteria is overwritten only when the incoming value is non-null.
		/// </summary>
		public virtual void SetReportParams(ReportParams reportParams)
		{
			m_ReportParams = reportParams;
			ReportBuilderParams builderParams = reportParams.BuilderParams;

			if (builderParams.HasFlag(ReportBuilderParams.DateRange) || builderParams.HasFlag(ReportBuilderParams.QuarterRange))
			{
				DateRange dates = reportParams.GetDateRange(Context);
				this.SetDatesParams(dates.Start, dates.End);
			}
			else if (builderParams.HasFlag(ReportBuilderParams.DateEnd))
			{
				DateRange dates = reportParams.GetDateRange(Context);
				this.SetDatesParams(null, dates.End);
			}
			if (builderParams.HasFlag(ReportBuilderParams.DateRangeComparative))
			{
				DateRange dates = reportParams.GetComparativeDateRange(Context);
				this.SetComparativeDates(dates.Start, dates.End);
			}
			if (builderParams.HasFlag(ReportBuilderParams.InfoBureauChoice))
			{
				this.InfoBureauIds = reportParams.GetInfoBureauIds(Context);
			}
			if (builderParams.HasFlag(ReportBuilderParams.MatterChoice) || builderParams.HasFlag(ReportBuilderParams.InfoBureauChoice))
			{
				this.MatterCriteria = reportParams.GetSelectedMatterCriteria(Context);
			}
			if (builderParams.HasFlag(ReportBuilderParams.ActorChoice) || builderParams.HasFlag(ReportBuilderParams.EmployeeChoice))
			{
				this.ActorIds = reportParams.ActorIds;
			}
			if (builderParams.HasFlag(ReportBuilderParams.ExcelTemplate))
			{
				this.ExcelTemplateId = reportParams.SelectedExcelTemplate;
			}
			if (builderParams.HasFlag(ReportBuilderParams.VariantChoice))
			{
				this.TemplateId = reportParams.ReportId;
			}
			if (reportParams.Criteria != null)
			{
				this.Criteria = reportParams.Criteria;
			}
		}

		/// <summary>
		/// Templates are loaded only when the report model folder exists; otherwise
		/// m_AvailableTemplates stays null and AvailableTemplates retries the load on each access.
		/// The default template is the first by name in alphabetical order.
		/// </summary>
		void BuildTemplateList()
		{
			if (Directory.Exists(BaseReportPath))
			{
				var all = new ReportTemplateCollection(Context);
				all.Load(new Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.SystemId, BTBuilder.GetParentAndChilds(GetReportSystemId(), Context).ToArray(), Criterion.Operators.In));
				m_AvailableTemplates = all.ToList();
			}

			if (m_AvailableTemplates != null && m_AvailableTemplates.Any())
				TemplateRef = m_AvailableTemplates.OrderBy(x => x.Name.Value.ToString()).First();
		}

		public IList<ReportTemplate> AvailableTemplates
		{
			get
			{
				// Retries the load while the list is still null, which happens when the model
				// folder was missing at construction.
				if (m_AvailableTemplates == null)
					BuildTemplateList();
				return m_AvailableTemplates;
			}
		}

		/// <summary>
		/// TemplateId and TemplateRef form a pair of lazy caches. Setting one clears the other, and
		/// each getter fills itself from the other when it is empty.
		/// </summary>
		public int? TemplateId
		{
			get
			{
				// if id is empty but one is stored, set id with stored id
				if (!m_TemplateId.HasValue && m_TemplateRef != null)
				{
					m_TemplateId = (m_TemplateRef == null) ? (int?)null : m_TemplateRef.Id;
				}

				// return id
				return m_TemplateId;
			}
			set
			{
				// Clearing the object forces TemplateRef to reload it from the new id on its next
				// read.
				if (m_TemplateId != value)
				{
					m_TemplateId = value;
					m_TemplateRef = null;
				}
			}
		}

		public ReportTemplate TemplateRef
		{
			get
			{
				// if object is empty but one exists as id, create object
				if (m_TemplateRef == null && m_TemplateId.HasValue && m_TemplateId != 0)
				{
					m_TemplateRef = Singleton<ReportTemplateCreator>.Instance.Create(m_TemplateId.Value, Context);

					// totally destroy ID if it doesn't exist
					if (m_TemplateRef == null)
					{
						// An id that resolves to no template is dropped, so later reads of
						// TemplateId return null.
						m_TemplateId = null;
					}
				}

				// return object
				return m_TemplateRef;
			}
			set
			{
				// if object changes, store it
				if (m_TemplateRef != value)
				{
					// Clearing the id lets the TemplateId getter take it from the new object.
					m_TemplateRef = value;
					m_TemplateId = null;
				}
			}
		}

		public int MaxCount
		{
			get
			{
				// Reads TemplateRef, which may load the template from its id. Without a template
				// the value is 0.
				if (TemplateRef != null)
				{
					return TemplateRef.MaxCount;
				}
				return 0;
			}
		}
		
		//END TEMPLATE
		public string BaseReportPath
		{
			get
			{
				if (m_BaseReportPath == null)
				{
					// Resolved from the context on first read and cached; later changes to Context
					// do not change it.
					m_BaseReportPath = JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_ReportModele);
				}
				return m_BaseReportPath;
			}
		}

		public virtual string DefaultFileName
		{
			get
			{
				return m_DefaultFileName;
			}
			set
			{
				if (m_DefaultFileName != value)
				{
					m_DefaultFileName = value;
				}
			}
		}

		/// <summary>
		/// Chemin de tous les templates disponibles
		/// </summary>
		public IList<string> AvailableTemplateFiles
		{
			get
			{
				// Full paths under BaseReportPath; templates without a file name are skipped.
				return AvailableTemplates.Where(x => !string.IsNullOrEmpty(x.Filename)).Select(x => Path.Combine(BaseReportPath, x.Filename)).ToList();
			}
		}
		
		public virtual string TemplateFileName
		{
			get
			{
				if (TemplateRef != null && !string.IsNullOrEmpty(TemplateRef.Filename))
					return Path.Combine(BaseReportPath, TemplateRef.Filename);
				
				return null;
			}
			set
			{
				// An empty path clears the selection. A path that matches no template, compared
				// case-insensitively on the full combined path, falls back to the first template
				// in list order rather than the alphabetical default.
				if (string.IsNullOrEmpty(value) || AvailableTemplates == null)
					TemplateRef = null;
				else
				{
					var found = AvailableTemplates.FirstOrDefault(x => !string.IsNullOrEmpty(x.Filename) && string.Equals(value, Path.Combine(BaseReportPath, x.Filename), StringComparison.InvariantCultureIgnoreCase));
					TemplateRef = found ?? AvailableTemplates.FirstOrDefault();
				}
			}
		}
		public string UnavailableFileName
		{
			get
			{
				return Path.Combine(BaseReportPath, c_DefaultMRT);
			}
		}
		
		/// <summary>
		/// Copies each variable from CreateReportVariables into the compiled report by name.
		/// </summary>
		public virtual void InitCompiledReport(StiReport report)
		{
			foreach (var variable in this.CreateReportVariables())
			{
				report[variable.Key] = variable.Value;
			}
		}

		/// <summary>
		/// Produces CIE_Name, RAP_Title, RAP_SubTitle and one CustomParams_&lt;name&gt; entry per
		/// template custom param. The company name is empty when there is no default info bureau
		/// actor. Two custom params with the same name make Dictionary.Add throw.
		/// </summary>
		public virtual Dictionary<string, object> CreateReportVariables()
		{
			var result = new Dictionary<string, object>();
			var infoBureau = BTInfoBureau.GetDefaultInfoBureau(this.Context);

			if (infoBureau != null && infoBureau.ActorRef != null)
			{
				result.Add(BaseReport.c_VarCieName, infoBureau.ActorRef.DisplayName);
			}
			else
			{
				result.Add(BaseReport.c_VarCieName, string.Empty);
			}
			result.Add(BaseReport.c_VarRapTitle, this.Title);
			result.Add(BaseReport.c_VarRapSubTitle, this.SubTitle);

			// add custom params
			foreach (var item in this.CustomParams)
			{
				result.Add(BaseReport.c_VarCustomParams + "_" + item.Item1, item.Item2);
			}

			return result;
		}
		
		//REPORT / CRITERIA
		private Context m_Context;

		public Context Context
		{
			get
			{
				return m_Context;
			}
			set
			{
				if (m_Context != value)
				{
					m_Context = value;
				}
			}
		}

		private string m_LanguageCode;

		public string LanguageCode
		{
			get
			{
				return m_LanguageCode;
			}
			set
			{
				if (m_LanguageCode != value)
				{
					m_LanguageCode = value;
				}
			}
		}
		
		public Criteria Criteria { get; set; }

		public virtual int GetParentSystemId()
		{
			return GetReportSystemId();
		}

		public virtual HighGraphicData ConvertToGraphic()
		{
			return new HighGraphicData(this);
		}

		public virtual int GetReportViewSystemId(int viewTypeId)
		{
			return 0;
		}

		/// <summary>
		/// With a variant name, returns the first template path ending in that name plus ".mrt";
		/// for example "Detail" matches a path ending in "Detail.mrt". First throws
		/// InvalidOperationException when no path matches.
		/// </summary>
		public string GetTemplateFile(string variantName = null)
		{
			if (variantName == null)
			{
				return TemplateFileName;
			}

			return AvailableTemplateFiles.First(x => x.EndsWith(variantName + ReportFileExtension));
		}

		private string m_Title;

		public string Title
		{
			get
			{
				return m_Title;
			}
			set
			{
				if (m_Title != value)
				{
					m_Title = value;
				}
			}
		}

		private string m_SubTitle;

		public string SubTitle
		{
			get
			{
				return m_SubTitle;
			}
			set
			{
				if (m_SubTitle != value)
				{
					m_SubTitle = value;
				}
			}
		}

		private SortDescriptor m_SortDescriptor;

		public SortDescriptor SortDescriptor
		{
			get
			{
				return m_SortDescriptor;
			}
			set
			{
				if (m_SortDescriptor != value)
				{
					m_SortDescriptor = value;
				}
			}
		}

		public List<Tuple<string, string>> CustomParams
		{
			get
			{
				// Without a template, returns a new empty list, so changes to it are not kept.
				if (TemplateRef == null)
					return new List<Tuple<string, string>>();

				return TemplateRef.CustomParams.Params;
			}
		}
		
		//END REPORT
		
		//TAG
		public virtual ReportBuilderParams GetAvailableParams()
		{
			// FormatChoice is always offered; VariantChoice is added only when more than one
			// template can be picked.
			ReportBuilderParams result = ReportBuilderParams.FormatChoice;

			if (this.AvailableTemplates != null && this.AvailableTemplates.Count > 1)
			{
				result |= ReportBuilderParams.VariantChoice;
			}

			return result;
		}

		/// <summary>
		/// Fixed set of four matter type codes; subclasses override to narrow it.
		/// </summary>
		public virtual int[] GetMatterTypeChoicesAllowed()
		{
			List<int> allowedMatterTypes = new List<int>();

			allowedMatterTypes.Add(0);
			allowedMatterTypes.Add(1);
			allowedMatterTypes.Add(2);
			allowedMatterTypes.Add(3);

			return allowedMatterTypes.ToArray();
		}

		public virtual void SetMargins(StiReport report)
		{
		}

		/// <summary>
		/// Tries candidates in order of specificity and takes the first file that exists. For
		/// systemFileName "logo.png", info bureau 5 and language "fr": 5_logo_fr.png, 5_logo.png,
		/// logo_fr.png, logo.png.
		/// </summary>
		protected void SetLogo(string systemFileName, int infoBureauId, IReportWithLogo report)
		{
			// récupérer le chemin des logos depuis la base de données
			string sRootPath = JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_ReportModele);
			string extension = Path.GetExtension(systemFileName);

			var logosPath = new System.Collections.Generic.List<string>();
			//recherche appellation spécifique infobureau + langue
			logosPath.Add(Path.Combine(sRootPath, infoBureauId.ToString() + "_" + System.IO.Path.GetFileNameWithoutExtension(systemFileName) + "_" + this.LanguageCode + extension));
			logosPath.Add(Path.Combine(sRootPath, infoBureauId.ToString() + "_" + systemFileName));
			//recherche appellation spécifique langue
			logosPath.Add(Path.Combine(sRootPath, System.IO.Path.GetFileNameWithoutExtension(systemFileName) + "_" + this.LanguageCode + extension));
			// recherche appellation infobureau ou par défaut
			logosPath.Add(Path.Combine(sRootPath, systemFileName));

			string logoPath = logosPath.FirstOrDefault(x => File.Exists(x));

			// charger l'image si elle existe
			if(!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
			{
				try
				{
					Image image = Image.FromFile(logoPath);
					using (MemoryStream memoryStream = new MemoryStream())
					{
						// Re-encodes the image in its original format so report.Logo holds bytes
						// in the same format as the file.
						image.Save(memoryStream, image.RawFormat);
						report.Logo = memoryStream.ToArray();
						report.HasLogo = true;
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// The logo bytes are blanked on the object during conversion, then restored on it and
		/// written into the Logo column of the first row. HasLogo is true only when the saved bytes
		/// are non-empty.
		/// </summary>
		protected DataSet SetLogoAsDataset(IReportWithLogo data)
		{
			byte[] logo = null;
			if (data != null)
			{
				// save logo
				logo = data.Logo;

				// remove logo from data
				data.Logo = new byte[]{};
				data.HasLogo = (logo != null) && (logo.Length > 0);
			}

			// convert business object to dataset
			StiBusinessObjectToDataSet convertor = new StiBusinessObjectToDataSet();
			var ret = convertor.ConvertBusinessObjectToDataSet(this.DataName, data.CastTo<object>());

			// set logo
			if (data != null)
				data.Logo = logo;
			string tableName = this.DataName;
			var datatable = ret.Tables.OfType<DataTable>().FirstOrDefault(x => x.TableName == tableName);
			if(datatable != null && datatable.Rows.Count > 0)
			{
				// The logo goes into the first row of the table named after DataName; null data
				// gives no row, and so no logo.
				datatable.Rows[0].SetField("Logo", logo);
			}

			return ret;
		}

		//OPTIONS
		public void SetDatesParams(DateTime? start, DateTime? end)
		{
			Dates = new OBVATO.Utilities.Helpers.DateRange(start, end);
		}

		public virtual void SetComparativeDates(DateTime? start, DateTime? end)
		{
			
		}

		/// <summary>
		/// Bounds from the first MultiDateRangeFilter are applied first, then any bound set on the
		/// first DateRangeFilter overrides them. For example, multi-range start A and end B plus a
		/// plain filter with only start C gives C to B. Without either filter, both bounds are
		/// null.
		/// </summary>
		public void ApplyDatesParamsFromFilters(FilterCollection filters)
		{
			var baseDates = new OBVATO.Utilities.Helpers.DateRange();

			var filter = filters.FirstOrDefault(x => x is MultiDateRangeFilter) as MultiDateRangeFilter;
			if (filter != null)
			{
				if (filter.Min.HasValue)
				{
					baseDates.Start = filter.Min;
				}
				if (filter.Max.HasValue)
				{
					baseDates.End = filter.Max;
				}
			}
			
			var filter2 = filters.FirstOrDefault(x => x is DateRangeFilter) as DateRangeFilter;
			if (filter2 != null)
			{
				if (filter2.Min.HasValue)
				{
					baseDates.Start = filter2.Min;
				}
				if (filter2.Max.HasValue)
				{
					baseDates.End = filter2.Max;
				}
			}

			this.SetDatesParams(baseDates.Start, baseDates.End);
		}

		private OBVATO.Utilities.Helpers.DateRange m_Dates;

		public OBVATO.Utilities.Helpers.DateRange Dates
		{
			get
			{
				// Never returns null: an empty range is created on first read.
				if (m_Dates == null)
					m_Dates = new OBVATO.Utilities.Helpers.DateRange();
				return m_Dates;
			}
			set
			{
				if (m_Dates != value)
				{
					m_Dates = value;
				}
			}
		}

		/// <summary>
		/// Start alone, or start equal to end, gives the "from" text; end alone gives the "to"
		/// text; two different bounds give the "from-to" text; no bounds give an empty string. When
		/// End is missing, the outer check guarantees Start has a value.
		/// </summary>
		protected string GetDatesString()
		{
			if (Dates.Start.HasValue || Dates.End.HasValue)
			{
				if ((Dates.End.HasValue && Dates.Start.HasValue && (Dates.Start.Value == Dates.End.Value)) || !Dates.End.HasValue)
					return string.Format(JCReportingStrings.TxtPeriodFrom, Dates.Start.Value.ToShortDateString());
				else if (!Dates.Start.HasValue)
					return string.Format(JCReportingStrings.TxtPeriodTo, Dates.End.Value.ToShortDateString());
				else
					return string.Format(JCReportingStrings.TxtPeriodFromTo, Dates.Start.Value.ToShortDateString(), Dates.End.Value.ToShortDateString());
			}
			else
				return "";
		}

		private int[] m_MatterIds;

		public int[] MatterIds
		{
			get
			{
				// Computed once from MatterCriteria and then kept; once a result is cached,
				// setting MatterCriteria later does not recompute it.
				if (m_MatterIds == null && this.MatterCriteria != null)
				{
					m_MatterIds = GetIdsFromMatterCriteria();
				}

				return m_MatterIds;
			}
			set
			{
				// An empty array is stored as null, so callers only need to check for null.
				if (value != null && value.Any())
					m_MatterIds = value;
				else
					m_MatterIds = null;
			}
		}

		// Liste de tous les critères établis sur les dossiers
		private List<Tuple<Enum, OBVATO.Core.Filter.ICriteria>> m_MatterCriteria;

		public List<Tuple<Enum, OBVATO.Core.Filter.ICriteria>> MatterCriteria
		{
			get
			{
				return m_MatterCriteria;
			}
			set
			{
				m_MatterCriteria = value;
			}
		}

		/// <summary>
		/// With matter ids, rows are limited to those ids; without them, only rows with a non-null
		/// matter attribute are kept.
		/// </summary>
		protected void AddMatterCriteria(Criteria filter, Enum entity, Enum attribute)
		{
			if (MatterIds != null && MatterIds.Length > 0)
			{
				filter.Add(new Criterion(entity, attribute, MatterIds, Criterion.Operators.In));
			}
			else
			{
				filter.Add(new Criterion(entity, attribute, null, Criterion.Operators.IsNotNull));
			}
		}
		
		protected void AddDateRangeCriteria(Criteria filter, Enum entity, Enum attribute)
		{
			BTCriteria.AddDateRangeCriteria(filter, entity, attribute, Dates);
		}

		/// <summary>
		/// Création du tableau des id des dossiers retenus à partir du critère Matter
		/// </summary>
		/// <returns></returns>
		protected int[] GetIdsFromMatterCriteria()
		{
			// Each matter or matter-actor criterion yields an id set, and the sets are
			// intersected. For example, {1,2,3} and {2,3,5} give {2,3}. Tuples for other entities
			// are ignored, and if all are ignored the result is null, meaning no filter.
			if (m_MatterCriteria == null || !m_MatterCriteria.Any())
				return null;
			IEnumerable<int> result = null;
			foreach (Tuple<Enum, Core.Filter.ICriteria> matterCriteria in m_MatterCriteria)
			{
				if (IndexedDataEntity.MatterActor.Equals(matterCriteria.Item1))
				{
					var collection = new IndexedMatterActorCollection(Context);
					var actorIds = collection.GetIds(IndexedMatterActorAttributes.MatterId, matterCriteria.Item2, true);
					result = result == null ? actorIds : result.Intersect(actorIds);
				}
				else if (IndexedDataEntity.Matter.Equals(matterCriteria.Item1))
				{
					var collection = new IndexedMatterCollection(Context);
					var matterIdsFromFilter = collection.GetIds(StandardAttributes.Id, matterCriteria.Item2, true).ToList();
					result = result == null ? matterIdsFromFilter : result.Intersect(matterIdsFromFilter);
				}
			}

			if (result != null)
			{
				if (result.Any())
				{
					return result.ToArray();
				}
				else
				{
					//Un filtre est défini, mais aucun dossier ne correspond
					return new[] { -1 };
				}
			}
			return null;
		}
		public int[] InfoBureauIds
		{
			get
			{
				return m_InfoBureauIds;
			}
			set
			{
				// Empty arrays are stored as null, as in MatterIds.
				if (value != null && value.Any())
					m_InfoBureauIds = value;
				else
					m_InfoBureauIds = null;
			}
		}

		private int[] m_InfoBureauIds;

		public int[] ActorIds
		{
			get
			{
				return m_ActorIds;
			}
			set
			{
				if (value != null && value.Any())
					m_ActorIds = value;
				else
					m_ActorIds = null;
			}
		}

		private int[] m_ActorIds;

		public int? ExcelTemplateId
		{
			get
			{
				return m_ExcelTemplateId;
			}
			set
			{
				if (m_ExcelTemplateId != value)
				{
					m_ExcelTemplateId = value;
				}
			}
		}

		private int? m_ExcelTemplateId;
		
		//Report

		public void ResetDataSet()
		{
			this.m_data = null;
		}

		/// <summary>
		/// The DataSet is fetched only on the first call, when forced is set, or after
		/// ResetDataSet; otherwise the cached m_data is registered again. After Synchronize builds
		/// the dictionary columns, every DateTime column is retyped as nullable DateTime.
		/// </summary>
		public virtual void AssignReportData(StiReport report, IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?), bool forced = false)
		{
			if (forced || m_data == null)
			{
				m_data = ObjectsAsDataset(this.FetchData(progress, cancellationToken));
			}
			report.RegData(m_data);
			report.Dictionary.Synchronize();

			foreach (StiDataSource datasource in report.DataSources)
			{
				foreach (StiDataColumn column in datasource.Columns)
				{
					if (column.Type == typeof(DateTime)) column.Type = typeof(DateTime?);
				}
			}
		}

		public virtual DataSet ObjectsAsDataset(Object data)
		{
			StiBusinessObjectToDataSet convertor = new StiBusinessObjectToDataSet();
			var ret = convertor.ConvertBusinessObjectToDataSet(this.DataName, data);
			return ret;
		}

		public virtual void ObjectsAsJsonFile(Object data, string fileName)
		{
			var ret = ObjectsAsDataset(data);

			// FileMode.Create overwrites any existing file. GetBytes writes UTF-8 without a
			// byte-order mark, and the JSON uses camelCase names and keeps nulls and default
			// values.
			using (FileStream file = new FileStream(fileName, FileMode.Create))
			{
				byte[] result = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(ret,
					new JsonSerializerSettings()
					{
						DefaultValueHandling = DefaultValueHandling.Include,
						Formatting = Formatting.None,
						NullValueHandling = NullValueHandling.Include,
						ContractResolver = new CamelCasePropertyNamesContractResolver()
					}));

				file.Write(result, 0, result.Length);
			}
		}

		/// <summary>
		/// Always fetches fresh data instead of using the cached DataSet. Null data is not added,
		/// but CompleteReport is still called.
		/// </summary>
		public virtual void SaveToDatabase(IReportDBService reportDBService, IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			var dataToSave = this.FetchData(progress, cancellationToken);
			if (dataToSave != null)
			{
				reportDBService.Add(DataName, dataToSave);
			}
			reportDBService.CompleteReport();
		}
	}
	#endregion
}
