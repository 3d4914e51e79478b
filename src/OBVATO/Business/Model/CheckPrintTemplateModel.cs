/*
 * Turns a FinancialTemplate into a bindable model of cheque printing settings. Most properties
 * read and write fields on the template's Definition, cast to CheckPrintModelDef, and raise a
 * change notice only when the value really changes. Name and Description are created empty on
 * first read when missing. The report template names are loaded through ReportTemplateCreator and
 * cached until the matching id changes. AttachData refreshes every binding, DetachData drops
 * several caches so they rebuild from the next data, and a validation rule rejects a blank name.
 */
using OBVATO.Utilities;
using OBVATO.Core.MetaData;
using System.Collections.Generic;

namespace OBVATO.Business.Model
{
	using OBVATO.Core;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.DocGenerator.DataObjects;

	public class CheckPrintTemplateModel : BusinessObjectModel
	{
		/// <summary>
		/// Filled on first read of the FinancialTemplate property from Data and cleared in
		/// DetachData.
		/// </summary>
		FinancialTemplate m_FinancialTemplate;
		/// <summary>
		/// Cached template for ReportTemplateName, kept only while its Id matches ReportTemplateId.
		/// </summary>
		ReportTemplate m_ReportTemplate;
		/// <summary>
		/// Cached template for TrustReportTemplateName, kept only while its Id matches
		/// TrustReportTemplateId.
		/// </summary>
		ReportTemplate m_TrustReportTemplate;
		/// <summary>
		/// Built on first read of FormatDates.
		/// </summary>
		Dictionary<string, string> m_FormatDates;

		public CheckPrintTemplateModel(FinancialTemplate data) : base(data)
		{
		}

		/// <summary>
		/// Nom du modèle d'impression de chèque.
		/// </summary>
		public LocalizableString Name
		{
			get
			{
				// A missing name is replaced by an empty localizable string, so callers and
				// ValidateName never see null here.
				if (FinancialTemplate.Name == null)
				{
					// The default is assigned between Pause and Resume on the template's Tracker,
					// unlike the setter's assignment, which runs with the tracker as it stands.
					FinancialTemplate.Tracker.Pause();
					FinancialTemplate.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("financial_model_name", string.Empty, null, Context);
					FinancialTemplate.Tracker.Resume();
				}
				return FinancialTemplate.Name;
			}
			set
			{
				if (FinancialTemplate.Name != value)
				{
					FinancialTemplate.Name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// Description du model d'impression de chèque.
		/// </summary>
		public LocalizableString Description
		{
			get
			{
				if (FinancialTemplate.Description == null)
				{
					FinancialTemplate.Tracker.Pause();
					FinancialTemplate.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("financial_model_description", string.Empty, null, Context);
					FinancialTemplate.Tracker.Resume();
				}
				return FinancialTemplate.Description;
			}
			set
			{
				if (FinancialTemplate.Description != value)
				{
					FinancialTemplate.Description = value;
					NotifyPropertyChanged("Description");
				}
			}
		}

		/// <summary>
		/// The report template id for printing the bank check.
		/// </summary>
		public int ReportTemplateId
		{
			get { return CheckPrintTemplateMetaData.ReportTemplateId; }
			set
			{
				if (CheckPrintTemplateMetaData.ReportTemplateId != value)
				{
					CheckPrintTemplateMetaData.ReportTemplateId = value;
					NotifyPropertyChanged("ReportTemplateId");
					// ReportTemplateName is derived from this id, so its bindings are told to
					// refresh too.
					NotifyPropertyChanged("ReportTemplateName");
				}
			}
		}

		/// <summary>
		/// The report template name for printing the bank check.
		/// </summary>
		public string ReportTemplateName
		{
			get
			{
				// Reloads when nothing is cached or the cache belongs to another id; for example,
				// after ReportTemplateId moves from 3 to 5, the next read loads template 5.
				if (m_ReportTemplate == null || m_ReportTemplate.Id != ReportTemplateId)
				{
					m_ReportTemplate = Singleton<ReportTemplateCreator>.Instance.Create(ReportTemplateId, Context);
				}
				// Null when the creator returned nothing or the template has no name.
				return m_ReportTemplate != null && m_ReportTemplate.Name != null ? m_ReportTemplate.Name.Value : null;
			}
		}

		/// <summary>
		/// The report template id for printing the trust check.
		/// </summary>
		public int? TrustReportTemplateId
		{
			get { return CheckPrintTemplateMetaData.TrustReportTemplateId; }
			set
			{
				if (CheckPrintTemplateMetaData.TrustReportTemplateId != value)
				{
					CheckPrintTemplateMetaData.TrustReportTemplateId = value;
					NotifyPropertyChanged("TrustReportTemplateId");
					// TrustReportTemplateName depends on this id, so its bindings are refreshed as
					// well.
					NotifyPropertyChanged("TrustReportTemplateName");
				}
			}
		}

		/// <summary>
		/// The report template name for printing the trust check.
		/// </summary>
		public string TrustReportTemplateName
		{
			get
			{
				// Null and 0 both mean no trust template and give an empty string, while the lines
				// below can return null.
				if(TrustReportTemplateId.GetValueOrDefault()==0)
				{
					return string.Empty;
				}
				if (m_TrustReportTemplate == null || m_TrustReportTemplate.Id != TrustReportTemplateId.Value)
				{
					m_TrustReportTemplate = Singleton<ReportTemplateCreator>.Instance.Create(TrustReportTemplateId.Value, Context);
				}
				return m_TrustReportTemplate != null && m_TrustReportTemplate.Name != null ? m_TrustReportTemplate.Name.Value : null;
			}
		}

		/// <summary>
		/// The format date.
		/// </summary>
		public string FormatDate
		{
			get { return CheckPrintTemplateMetaData.FormatDate; }
			set
			{
				if (CheckPrintTemplateMetaData.FormatDate != value)
				{
					CheckPrintTemplateMetaData.FormatDate = value;
					NotifyPropertyChanged("FormatDate");
				}
			}
		}

		/// <summary>
		/// Returns all the possible formats dates.
		/// </summary>
		public Dictionary<string, string> FormatDates
		{
			get
			{
				// The list is built once per load; each key is also its own display value.
				if (m_FormatDates == null)
				{
					m_FormatDates = new Dictionary<string, string>();
					m_FormatDates.Add("JJMMAAAA", "JJMMAAAA");
					m_FormatDates.Add("MMJJAAAA", "MMJJAAAA");
					m_FormatDates.Add("AAAAMMJJ", "AAAAMMJJ");
				}
				return m_FormatDates;
			}
		}

		/// <summary>
		/// Dont print the check number on the cheque.
		/// </summary>
		public bool DontPrintCheckNumber
		{
			get { return CheckPrintTemplateMetaData.DontPrintCheckNumber; }
			set
			{
				if (CheckPrintTemplateMetaData.DontPrintCheckNumber != value)
				{
					CheckPrintTemplateMetaData.DontPrintCheckNumber = value;
					NotifyPropertyChanged("DontPrintCheckNumber");
				}
			}
		}

		/// <summary>
		/// Print the indicators of date on the cheque.
		/// </summary>
		public bool PrintDateIndicators
		{
			
			get { return CheckPrintTemplateMetaData.PrintDateIndicators; }
			set
			{
				if (CheckPrintTemplateMetaData.PrintDateIndicators != value)
				{
					CheckPrintTemplateMetaData.PrintDateIndicators = value;
					NotifyPropertyChanged("PrintDateIndicators");
				}
			}
		}

		/// <summary>
		/// Print the reference on the cheque.
		/// </summary>
		public bool PrintReference
		{
			
			get { return CheckPrintTemplateMetaData.PrintReference; }
			set
			{
				if (CheckPrintTemplateMetaData.PrintReference != value)
				{
					CheckPrintTemplateMetaData.PrintReference = value;
					NotifyPropertyChanged("PrintReference");
				}
			}
		}

		/// <summary>
		/// The left margins.
		/// </summary>
		public decimal? LeftMargin
		{
			get { return CheckPrintTemplateMetaData.LeftMargin; }
			set
			{
				if (CheckPrintTemplateMetaData.LeftMargin != value)
				{
					CheckPrintTemplateMetaData.LeftMargin = value;
					NotifyPropertyChanged("LeftMargin");
				}
			}
		}

		/// <summary>
		/// The top margins.
		/// </summary>
		public decimal? TopMargin
		{
			get { return CheckPrintTemplateMetaData.TopMargin; }
			set
			{
				if (CheckPrintTemplateMetaData.TopMargin != value)
				{
					CheckPrintTemplateMetaData.TopMargin = value;
					NotifyPropertyChanged("TopMargin");
				}
			}
		}

		/// <summary>
		/// The right margins.
		/// </summary>
		public decimal? RightMargin
		{
			get { return CheckPrintTemplateMetaData.RightMargin; }
			set
			{
				if (CheckPrintTemplateMetaData.RightMargin != value)
				{
					CheckPrintTemplateMetaData.RightMargin = value;
					NotifyPropertyChanged("RightMargin");
				}
			}
		}

		/// <summary>
		/// The bottom margins.
		/// </summary>
		public decimal? BottomMargin
		{
			get { return CheckPrintTemplateMetaData.BottomMargin; }
			set
			{
				if (CheckPrintTemplateMetaData.BottomMargin != value)
				{
					CheckPrintTemplateMetaData.BottomMargin = value;
					NotifyPropertyChanged("BottomMargin");
				}
			}
		}

		public FinancialTemplate GetFinancialTemplate()
		{
			return FinancialTemplate;
		}

		protected override void InitializeValidationManager()
		{
			base.InitializeValidationManager();
			// Only Name gets a rule here; other properties rely on whatever the base registers.
			ValidationManager.Register("Name", ValidateName);
		}

		private void ValidateName(ValidationResult result)
		{
			// Reading Name first creates the empty default if needed, so a missing name fails this
			// check just like a blank one.
			if (string.IsNullOrWhiteSpace(Name.Value))
			{
				result.ErrorMessage = "Le nom ne peut pas être vide.";
			}
		}

		protected override void AttachData()
		{
			base.AttachData();
			// A null property name signals that every property changed, so all bindings reread
			// from the newly attached data.
			NotifyPropertyChanged(null);
		}

		protected override void DetachData()
		{
			base.DetachData();
			// Clearing these caches makes the next reads rebuild from the data attached later.
			m_FinancialTemplate = null;
			m_ReportTemplate = null;
			m_FormatDates = null;
		}

		internal FinancialTemplate FinancialTemplate
		{
			get
			{
				if (m_FinancialTemplate == null)
				{
					// The cast gives null if Data is not a FinancialTemplate.
					m_FinancialTemplate = Data as FinancialTemplate;
				}
				return m_FinancialTemplate;
			}
		}

		internal CheckPrintModelDef CheckPrintTemplateMetaData
		{
			// Not cached, so each read follows whatever Definition the template currently holds.
			get { return FinancialTemplate.Definition as CheckPrintModelDef; }
		}
	}
}
