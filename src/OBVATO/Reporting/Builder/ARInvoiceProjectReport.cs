/*
 * Produces a draft client invoice, numbered "Projet", for a set of matters or for the matters of
 * given activities, and returns it as a one-item list. The constructor switches to the
 * unrestricted permission context, so all loads ignore the caller's restrictions. FetchData first
 * returns FetchedData when set. Otherwise it resolves matter ids and runs ClientInvoiceWizardModel
 * in draft mode over the selected activities. The resulting invoice is passed to
 * ClientInvoiceReport. SetTemplate picks a template from the matter, then its client, then its
 * office. ObjectsAsDataset moves the logo from the business objects into the rows of the Data
 * table.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
	public class ARInvoiceProjectReport : BaseReport, IReportBuilder
	{
		public ARInvoiceProjectReport(Context context) : base(Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.GetUnrestrictedContext(context))
		{
		}

		public int[] ActivityIds { get; set; }


		public override int GetReportSystemId()
		{
			return 236;
		}

		/// <summary>
		/// The matter comes from the first activity when ActivityIds has any, or else from the
		/// first of MatterIds. The first non-zero template id found wins: matter parameters, then
		/// the matter's client, then the matter's office.
		/// </summary>
		public void SetTemplate()
		{
			int matterId = 0;
			int templateId = 0;
			if (ActivityIds != null && ActivityIds.Any())
			{
				var activities = new ActivityCollection(Context);
				var criterion = new Criterion(EventEntity.Activity, StandardAttributes.Id, ActivityIds.First(), Criterion.Operators.Equal);
				var ids = activities.GetIds(ActivityAttributes.MatterId, criterion, true);
				matterId = ids.First();

			}
			else if (MatterIds !=null)
			{
				matterId = MatterIds.First();
			}
			if (matterId > 0)
			{
				var matter = Singleton<MatterCreator>.Instance.Create(matterId, Context);
				var mtb = matter.MetaDataCollection.GetData<OBVATO.Core.MetaData.MatterParameterBaseMetaData>();
				if (mtb?.InvoiceProjectTemplateId > 0)
				{
					templateId = mtb.InvoiceProjectTemplateId.Value;
				}
				//client/matter
				if (templateId == 0)
				{
					var intervenor = OBVATO.Core.BusinessTools.BTIntervenor.GetClient(matter);
					if (intervenor != null)
					{
						var client = OBVATO.Core.BusinessTools.BTActor.GetClientBO(intervenor.Actor, false);
						if (client != null)
							templateId = client.InvoiceProjectReportTemplateId.GetValueOrDefault();
					}
				}
				// succursale
				if (templateId == 0)
				{
					var infoBureau = matter.InfoBureauRef;
					if (infoBureau != null)
					{
						templateId = infoBureau.InvoiceProjectReportTemplateId.GetValueOrDefault();
					}
				}

			}
			if (templateId > 0)
			{
				var template = this.AvailableTemplates.FirstOrDefault(x => x.Id == templateId);
				// A template is only applied when it is among AvailableTemplates and belongs to
				// this report's system id; otherwise TemplateRef is left as it was.
				if (template != null && template.SystemId == GetReportSystemId())
				{
					this.TemplateRef = template;
				}
			}

		}

		public override ReportBuilderParams GetAvailableParams()
		{
			return ReportBuilderParams.DateEnd|ReportBuilderParams.MatterChoice;
		}

		

		public override System.Data.DataSet ObjectsAsDataset(object data)
		{
			byte[] logo = null;
			// The logo is taken from the first invoice only and the objects get an empty array
			// before conversion. HasLogo records whether that logo has bytes, and the rows of the
			// Data table then receive it directly, even when it is null.
			var clientInvoices = data as List<RpClientInvoice>;
			if (clientInvoices.Any())
			{
				logo = clientInvoices.First().Logo;
				foreach (var item in clientInvoices)
				{
					item.Logo = new byte[0];
					item.HasLogo = logo != null && logo.Length > 0;
				}
			}
			var convertor = new Stimulsoft.Report.Dictionary.StiBusinessObjectToDataSet();
			var ds = convertor.ConvertBusinessObjectToDataSet(this.DataName, data);
			{
				var name = "Data";
				var dt = ds.Tables.OfType<System.Data.DataTable>().FirstOrDefault(x => x.TableName == name);
				if (dt !=null)
				{
					foreach (System.Data.DataRow row in dt.Rows)
					{
						row.SetField("Logo", logo);
					}
				}
			}
			return ds;
		}

		public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			// A preset FetchedData short-circuits all loading, so callers can supply invoices
			// built elsewhere.
			if (FetchedData !=null)
				return FetchedData;
			// A non-null ActivityIds, even an empty one, routes through the activities, and an
			// empty array yields an empty list rather than falling back to matters.
			if (ActivityIds != null)
			{
				return FetchByActivities(progress );
			}
			else
				return FetchByMatters(progress,this.MatterIds);
		}

		private List<RpClientInvoice> FetchByMatters(IJCProgress progress,int[] ids)
		{
			var result = new List<RpClientInvoice>();
			if (ids == null)
			{
				// With no matter ids at all, every matter id is used.
				var matters = new MatterCollection(Context);
				ids = matters.GetIds(null, null, true).ToArray();
			}
			try
			{
				var idsa = ids;

				ClientInvoiceWizardModel invoice = new ClientInvoiceWizardModel(Context, idsa, 0);
				invoice.DraftWizard = true;
				// Activities are selected up to the end date, or today when no end date is set.
				ICriteria criteria3 = OBVATO.Core.BusinessTools.BTActivity.GetTECIndexedActitiyAdditionalCriteria(invoice.SrcMatterIds, Dates.End.GetValueOrDefault( DateTime.Today), Context, true, false);
				IndexedActivityCollection collection4 = new IndexedActivityCollection(Context, null);
				collection4.Load(criteria3, 0u, 0u);
				// With several matters and no activities the result is empty, but a single matter
				// still produces an invoice with no activities.
				if (ids.Length >1 && !collection4.Any())
				{
					return result;
				}

				ActivityCollection coll = new ActivityCollection(Context);
				int[] loadIds = collection4.Select(x => x.Id).ToArray();
				if (loadIds.Length > 0)
					coll.Load(new Criterion(EventEntity.Activity, StandardAttributes.Id, loadIds, Criterion.Operators.In), 0u, 0u);
				// For flat-rate invoices, only outlays and activities of matters not priced at a
				// flat rate are invoiced.
				if (invoice.IsFlatRate)
				{
					invoice.InvoicedActivities = coll.Where<Activity>((Activity x) => x.Definition.IsOutlay || !OBVATO.Classes.PricingModeIds.IsFlatRate(x.Matter.PricingModeSystemId)).ToList();
				}
				else
				{
					invoice.InvoicedActivities = coll.ToList();
				}


				// The selection step must run before the summary step. The adjustment activities
				// are cleared afterwards so the draft carries none.
				invoice.ExecuteStepSelectActivity();
				invoice.ExecuteStepSummary();
				invoice.AdjustFeeActivity = null;
				invoice.AdjustFeeJudicialActivity = null;
				invoice.AdjustOutlayActivity = null;
				invoice.AdjustOutlayJudicialActivity = null;
				// These template changes make the draft non-detailed, with no code mapping and no
				// grouping of fees or outlays.
				if (invoice.HeaderData.Template != null)
				{
					invoice.HeaderData.Template.DefaultDetailed = false;
					invoice.HeaderData.Template.CodeMappingId = null;
					invoice.HeaderData.Template.GroupAllFee = false;
					invoice.HeaderData.Template.GroupAllOutlay= false;
				}
				var report = new ClientInvoiceReport(Context, invoice.CreatedInvoice, coll, invoice.GetInvoiceExtraInfo());
				report.MatterIds = invoice.SrcMatterIds;
				report.IncludeZeroTimeEntry =true;
				var res = report.FetchData(null) as RpClientInvoice;
				// The invoice date is the report's end date when one is set, otherwise the date
				// the invoice report produced.
				res.InvoiceDate = Dates.End.GetValueOrDefault(res.InvoiceDate);
				res.Number = "Projet";
				// When several matters are invoiced and any is flat-rate, the draft is marked
				// flat-rate with the sum of their fixed prices, e.g. flat-rate matters of 500 and
				// 300 give 800.
				if (report.MatterIds != null && report.MatterIds.Count() > 1)
				{
					//check forfait
					var matters = new MatterCollection(Context);
					var criteria = new Criteria();
					criteria.Add(new Criterion(MatterEntity.Matter, StandardAttributes.Id, report.MatterIds.ToArray(), Criterion.Operators.In), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
					criteria.Add(new Criterion(MatterEntity.Matter, MatterAttributes.PricingModeSystemId, OBVATO.Classes.PricingModeIds.FlatRate, Criterion.Operators.Equal), OBVATO.Core.Filter.Criteria.LogicalOperartors.And);
					matters.Load(criteria, 0, 0);
					if (matters.Any())
					{
						res.Matter.PriceModeSystemId = OBVATO.Classes.PricingModeIds.FlatRate;
						res.Matter.FlatRateAmount = matters.Sum(x=>x.FixedPriceAmount);
					}
				}
				result.Add(res);
			}
			catch { 
				throw;
			}
			return result;
		}

		private List<RpClientInvoice> FetchByActivities(IJCProgress progress)
		{
			var result = new List<RpClientInvoice>();
			if (ActivityIds == null || ActivityIds.Length ==0)
			{
				return result;
			}
			var activities = new ActivityCollection(Context);
			var criteria = new Criteria();
			criteria.Add(new Criterion(EventEntity.Activity, StandardAttributes.Id, ActivityIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
			criteria.Add(new Criterion(EventEntity.Activity, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
			// Deleted activities are excluded; the matter ids of the rest drive FetchByMatters,
			// and none found gives an empty list.
			var ids = activities.GetIds(ActivityAttributes.MatterId, criteria, true);
			if (ids != null && ids.Any())
				return FetchByMatters(progress, ids.ToArray());
			return result;
		}

		public override long GetCount()
		{
			return 0L;
		}

		public override string DataName
		{
			get
			{
				return "Data";
			}
		}
		public List<RpClientInvoice> FetchedData { get; set; }
	}
}
