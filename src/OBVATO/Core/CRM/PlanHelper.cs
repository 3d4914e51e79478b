/*
 * Loads plan records by status, matter, product and archive flags through attribute collections,
 * then filters or reshapes them in memory. Several methods derive new collections: plans active on
 * a date, paid buy items of a product, and combined plans that merge the items of plans sharing a
 * product, buy mode and clipped date window. InvoiceToDate picks rent plans with an invoice
 * falling before a horizon and moves their LastInvoiceDate forward in memory only.
 * CreateCommandIntervention turns a plan's buy, service and rent totals into activities, merged
 * per definition by CreateActivity, and saves the plan's invoice date only when those activities
 * save. ExtendPlans moves plan end dates forward and saves each plan.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Filter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM
{
	public static class PlanHelper
	{
		/// <summary>
		/// An id of zero or less adds no filter, so that side matches every matter or product. The
		/// archived filter is added only when includeArchive is false, so true returns archived and
		/// unarchived plans together.
		/// </summary>
		public static PlanCollection GetPlans(int MatterId, int ProductId, bool includeArchive = false, Context? context = null)
		{
			var attributs = new JCAttributeCollection();
			if (!includeArchive) attributs.Add(PlanAttributes.Archived, false);
			if (MatterId > 0) attributs.Add(PlanAttributes.MatterId, MatterId);
			if (ProductId > 0) attributs.Add(PlanAttributes.ProductId, ProductId);
			var planCol = new PlanCollection(context);
			planCol.Load(attributs);
			return planCol;
		}

		/// <summary>
		/// Same filters as GetPlans but restricted to archived plans, loaded without an explicit
		/// context.
		/// </summary>
		public static PlanCollection GetArchives(int MatterId, int ProductId)
		{
			var attributs = new JCAttributeCollection();
			attributs.Add(PlanAttributes.Archived, true);
			if (MatterId > 0) attributs.Add(PlanAttributes.MatterId, MatterId);
			if (ProductId > 0) attributs.Add(PlanAttributes.ProductId, ProductId);
			var planCol = new PlanCollection();
			planCol.Load(attributs);
			return planCol;
		}

		/// <summary>
		/// Loads command plans, then keeps those whose window holds the date. Both ends are
		/// inclusive: a plan ending or cancelled on the query date is still kept, and a missing End
		/// or CancellationDate leaves that side open.
		/// </summary>
		public static PlanCollection GetActivePlan(DateTime date, int MatterId, int ProductId)
		{
			var attributs = new JCAttributeCollection();
			attributs.Add(PlanAttributes.Status, PlanStatusEnum.Command);
			if (MatterId > 0) attributs.Add(PlanAttributes.MatterId, MatterId);
			if (ProductId > 0) attributs.Add(PlanAttributes.ProductId, ProductId);
			var planCol = new PlanCollection();
			planCol.Load(attributs);
			var newCol = new PlanCollection();
			newCol.AddRange(planCol.Where(x => x.Begin.Value <= date && (x.End.HasValue ? x.End.Value >= date : true) && (x.CancellationDate.HasValue ? x.CancellationDate.Value >= date : true)));
			return newCol;
		}

		public static PlanCollection GetCurrentSoumission(int MatterId, int ProductId)
		{
			var attributs = new JCAttributeCollection();
			attributs.Add(PlanAttributes.Status, PlanStatusEnum.Soumission);
			if (MatterId > 0) attributs.Add(PlanAttributes.MatterId, MatterId);
			if (ProductId > 0) attributs.Add(PlanAttributes.ProductId, ProductId);
			var planCol = new PlanCollection();
			planCol.Load(attributs);
			return planCol;
		}

		/// <summary>
		/// Unlike the other queries, both ids are always added as filters, even when zero. Plans
		/// are walked by billing date, and a missing date counts as DateTime.MinValue, so those
		/// plans come first.
		/// </summary>
		public static ProductItemCollection GetPaidItem(int matterId, int ProductId)
		{
			var attributs = new JCAttributeCollection();
			attributs.Add(PlanAttributes.Status, PlanStatusEnum.Command);
			attributs.Add(PlanAttributes.MatterId, matterId);
			attributs.Add(PlanAttributes.ProductId, ProductId);
			attributs.Add(PlanAttributes.BuyMode, PlanBuyModeEnum.Buy);
			var planCol = new PlanCollection();
			planCol.Load(attributs);
			var items = new ProductItemCollection();
			attributs = new JCAttributeCollection();
			attributs.Add(ProductItemAttributes.ProductId, ProductId);
			items.Load(attributs);
			var result = new ProductItemCollection();
			foreach (var plan in planCol.OrderBy(x => x.BillingDate.GetValueOrDefault()))
			{
				foreach (var pi in plan.PlanItems.Where(x => x.IsActive))
				{
					var item = items.FirstOrDefault(x => x.Id == pi.ProductItemId);
					if (item != null)
					{
						var serv = item.ProductItemPrices.FirstOrDefault(x => x.PriceEnumType == ProductItemPriceType.Service);
						// A repeat of an item that disallows quantities is skipped only when its
						// service price is active. Without an active service price, the same item
						// can be added once per plan.
						if (!item.QuantityAllowed && result.Any(x => x.Id == pi.ProductItemId) && serv is { IsActive: true }) continue;
						var buy = item.ProductItemPrices.FirstOrDefault(x => x.PriceEnumType == ProductItemPriceType.Buy);
						if (buy is { IsActive: true } && pi is { QuantityBuy: > 0 })
						{
							// The returned objects are the plan items' ProductItemRef instances,
							// changed in place: ExtraContext holds the source plan, Tag the bought
							// quantity, and quantity items get it appended to the description,
							// e.g. "Name (3)".
							pi.ProductItemRef.ExtraContext = plan;
							pi.ProductItemRef.Tag = pi.QuantityBuy;
							if (item.QuantityAllowed) pi.ProductItemRef.Description.Value = item.Description.Value + " (" + pi.QuantityBuy + ")";
							result.Add(pi.ProductItemRef);
						}
					}
				}
			}
			return result;
		}

		public static PlanCollection GetCombinedPlans(int matterId, int basePlanId = 0)
		{
			var planItems = new ProductItemCollection();
			planItems.Load();
			var exclusions = new List<int>();
			// Ids are walked in ascending order, so a child is excluded only when its parent has a
			// lower id and was already excluded by base code or by its own parent.
			foreach (var di in planItems.OrderBy(x => x.Id))
			{
				if (di.BaseCode == "juev-A") exclusions.Add(di.Id);
				else if (di.BaseCode == "OBVATO-A") exclusions.Add(di.Id);
				else if (di.ParentId != 0 && exclusions.Contains(di.ParentId)) exclusions.Add(di.Id);
			}
			var attributs = new JCAttributeCollection();
			attributs.Add(PlanAttributes.Status, PlanStatusEnum.Command);
			attributs.Add(PlanAttributes.MatterId, matterId);
			var planCol = new PlanCollection();
			planCol.Load(attributs);
			var combinedPlans = new PlanCollection();
			foreach (var p in planCol.OrderBy(x => x.BillingDate.GetValueOrDefault()))
			{
				// The window end is the earliest of End, CancellationDate and this fixed default.
				// The begin is clipped to today, so plans that began earlier share a window
				// starting today.
				var end = new DateTime(2099, 1, 1);
				if (p.End.HasValue && p.End.Value < end) end = p.End.Value;
				if (p.CancellationDate.HasValue && p.CancellationDate.Value < end) end = p.CancellationDate.Value;
				var begin = p.Begin!.Value;
				if (begin < DateTime.Today) begin = DateTime.Today;
				// Plans are grouped by product, buy mode and exact window. The group is created
				// before the date and basePlanId checks, so combined plans with no items can be
				// returned.
				var cplan = combinedPlans.FirstOrDefault(x => x.ProductId == p.ProductId && x.BuyMode == p.BuyMode && x.End!.Value == end && x.Begin!.Value == begin);
				if (cplan == null)
				{
					cplan = new() { ProductRef = p.ProductRef!, End = end, Begin = begin, BuyMode = p.BuyMode };
					combinedPlans.Add(cplan);
				}
				// basePlanId 0 takes every plan. Otherwise only the plan itself or a plan whose
				// ModifyPlanId points to it contributes items. Plans whose window ended before
				// today add nothing.
				if (end >= DateTime.Today && (basePlanId == 0 || basePlanId == p.Id || basePlanId == p.ModifyPlanId))
				{
					foreach (var pi in p.PlanItems
						         .Where(x => x.IsActive && x.Quantity != 0 && !exclusions.Contains(x.ProductItemRef!.Id)))
					{
						var serv = pi.ProductItemRef!.ProductItemPrices.FirstOrDefault(x =>
							x.PriceEnumType == ProductItemPriceType.Service);
						var rent = pi.ProductItemRef.ProductItemPrices.FirstOrDefault(x =>
							x.PriceEnumType == ProductItemPriceType.RentMontly);
						if ((serv is { IsActive: true }) || rent is { IsActive: true })
						{
							// Matching items are summed per product item. For example, two plans
							// in the same group holding 2 and 3 of one item give one combined item
							// with quantity 5.
							if (pi.ProductItemRef is { GroupWithId: 0 } or { QuantityAllowed: true })
							{
								var cpi = cplan.PlanItems.FirstOrDefault(x => x.ProductItemId == pi.ProductItemId);
								if (cpi == null)
								{
									cpi = new() { PlanRef = cplan, ProductItemRef = pi.ProductItemRef };
									cplan.PlanItems.Add(cpi);
								}
								cpi.Quantity += pi.Quantity;
							}
						}
					}
				}
			}
			return combinedPlans;
		}

		public static PlanCollection InvoiceToDate(DateTime? max = null, Context? context = null)
		{
			// The default horizon is 35 days after today.
			if (max == null) max = DateTime.Today.AddDays(35);
			var attributs = new JCAttributeCollection();
			attributs.Add(PlanAttributes.Status, PlanStatusEnum.Command);
			attributs.Add(PlanAttributes.BuyMode, PlanBuyModeEnum.Rent);
			var planCol = new PlanCollection(context);
			planCol.Load(attributs);
			var result = new PlanCollection(context);
			foreach (var p in planCol)
			{
				// The next invoice falls on BillingDate for a plan never invoiced, otherwise one
				// month after the last invoice. For example, a last invoice on the 10th gives the
				// 10th of the next month.
				var invoiceDate = p.LastInvoiceDate == null ? p.BillingDate!.Value : p.LastInvoiceDate.Value.AddMonths(1);
				DateTime end = max.Value;
				if (p.CancellationDate.HasValue && p.CancellationDate.Value < end) end = p.CancellationDate.Value;
				if (p.End.HasValue && p.End.Value < end) end = p.End.Value;
				// The comparison is strict, so an invoice falling exactly on the horizon,
				// cancellation or end date is not returned.
				if (invoiceDate < end)
				{
					// The plan object is changed but not saved here. Tag is reset to false on each
					// returned plan.
					p.LastInvoiceDate = invoiceDate;
					p.Tag = false;
					result.Add(p);
				}
			}

			return result;
		}

		public static PriceList? GetPriceListForDate(int ProductId, DateTime date)
		{
			var attributs = new JCAttributeCollection();
			attributs.Add(PriceListAttributes.ProductId, ProductId);
			var planCol = new PriceListCollection();
			planCol.Load(attributs);
			// With descending order, null start dates sort last. The first list starting on or
			// before the date and not yet ended wins. Lists without a start serve only as
			// fallbacks. Returns null when none fits.
			foreach (var p in planCol.OrderByDescending(x => x.StartDate))
				if (!p.StartDate.HasValue)
				{
					if (!p.EndDate.HasValue) return p;
					if (p.EndDate.Value >= date) return p;
				}
				else if (p.StartDate.Value <= date)
				{
					if (!p.EndDate.HasValue) return p;
					if (p.EndDate.Value >= date) return p;
				}
			return null;
		}

		public static bool ExtendPlans(int matterId, string productCode, DateTime date)
		{
			var prod = new Product();
			// A non-zero result from Load means no usable product, and the method returns false
			// without touching any plan.
			if (prod.Load(new Criterion(CRMEntity.Product, ProductAttributes.BaseCode, productCode)) != 0) return false;
			var attributs = new JCAttributeCollection();
			attributs.Add(PlanAttributes.Status, PlanStatusEnum.Command);
			attributs.Add(PlanAttributes.MatterId, matterId);
			attributs.Add(PlanAttributes.ProductId, prod.Id);
			attributs.Add(PlanAttributes.Archived, false);
			var planCol = new PlanCollection();
			planCol.Load(attributs);
			foreach (var p in planCol)
				if (p.End.HasValue && p.End.Value.Year < 2099)
				{
					// Whole days from the current end to the target date. Only a positive gap
					// extends the plan, so plans already ending on or after the date stay as they
					// are.
					var days = (date - p.End.Value).Days;
					if (days > 0) ExtendPlans(p, days);
				}
			return true;
		}

		public static void ExtendPlans(Plan plan, int extendDays)
		{
			// The same guards apply when this overload is called directly, and each extended plan
			// is saved on its own.
			if (plan.End.HasValue && plan.End.Value.Year < 2099 && extendDays > 0)
			{
				plan.End = plan.End.Value.AddDays(extendDays);
				plan.Save();
			}
		}

		public static void CreateCommandIntervention(Plan plan, DateTime date)
		{
			var activityCol = new ActivityCollection(plan.Context);
			activityCol.Tracker.Start();
			plan.SyncPrices();
			// A rent plan that has been invoiced before bills only its monthly rent. A first rent
			// invoice also bills buy charges, and buy plans bill buy plus service charges.
			var isMonth = plan.BuyMode == PlanBuyModeEnum.Rent && plan.LastInvoiceDate != null;
			if (!isMonth)
				foreach (var pi in plan.PlanItems.Where(x => x.IsActive && x.QuantityBuy != 0))
					if (pi.BuyTotal.HasValue && Math.Abs(pi.BuyTotal.Value) > double.Epsilon)
					{
						// First requires each billed item to have a Buy price entry, and the
						// Service and RentMontly lookups below have the same requirement. Items
						// whose price has no intervention are skipped.
						var def = pi.ProductItemRef!.ProductItemPrices.First(x => x.PriceEnumType == ProductItemPriceType.Buy).InterventionRef;
						if (def != null)
							CreateActivity(activityCol, def, pi.QuantityBuy, Convert.ToDecimal(pi.BuyPrice.Value),
								Convert.ToDecimal(pi.BuyTotal.Value), date, plan);
					}
			if (!isMonth)
				if (plan.BuyMode == PlanBuyModeEnum.Buy)
					foreach (var pi in plan.PlanItems.Where(x => x.IsActive && x.Quantity != 0))
					{
						var def = pi.ProductItemRef!.ProductItemPrices
							.First(x => x.PriceEnumType == ProductItemPriceType.Service).InterventionRef;
						if (def != null)
							CreateActivity(activityCol, def, pi.Quantity, Convert.ToDecimal(pi.ServicePrice.Value), Convert.ToDecimal(pi.ServiceTotal.Value * plan.ServiceRatio), date,
								plan);
					}
			if (plan.BuyMode == PlanBuyModeEnum.Rent)
				foreach (var pi in plan.PlanItems.Where(x => x.IsActive && x.Quantity != 0))
					if (pi.RentTotal.HasValue && Math.Abs(pi.RentTotal.Value) > double.Epsilon)
					{
						var def = pi.ProductItemRef!.ProductItemPrices.First(x => x.PriceEnumType == ProductItemPriceType.RentMontly).InterventionRef;
						if (def != null)
							CreateActivity(activityCol, def, pi.Quantity, Convert.ToDecimal(pi.RentPrice.Value), Convert.ToDecimal(pi.RentTotal.Value), date, plan);
					}
			// The invoice date is recorded and the plan saved only when the activities save with
			// Ok. A failed save leaves LastInvoiceDate unchanged.
			if (activityCol.Save() == Status.Ok)
			{
				plan.LastInvoiceDate = date;
				plan.Save();
			}
		}

		private static Activity CreateActivity(ActivityCollection list, ActivityDefinition code, int quantity,
			decimal price, decimal total, DateTime date, Plan plan)
		{
			Activity act = null;
			if (code != null)
			{
				// Activities are merged per definition. A second item with the same definition
				// reuses the activity, so totals of 100 then 50 give Amount 150, while Quantity
				// and UnitPrice keep the last call's values.
				act = list.FirstOrDefault(x => x.DefinitionId == code.Id);
				if (act == null)
				{
					act = new(0, plan.Context);
					list.Add(act);
					act.Definition = code;
					// French is used when the matter has no language or its code is "fr", English
					// otherwise.
					if (plan.MatterRef.Language == null || plan.MatterRef.Language.Code == "fr")
						act.Description = code.Description.Values["fr"];
					else act.Description = code.Description.Values["en"];
				}
			}
			else
			{
				// An activity built without a definition is not added to the list, so the
				// collection save does not include it.
				act = new(0, plan.Context);
				act.Definition = null;
				act.Description = "";
			}
			act.Matter = plan.MatterRef;
			total = act.Amount.GetValueOrDefault() + total;
			act.Quantity = quantity;
			act.UnitPrice = price;
			act.Amount = total;
			act.StartTime = date;
			act.EndTime = date;
			act.IsFixedFee = true;
			var status = BTActivity.GetDefaultStatusClassification(plan.Context, ActivityStatusIds.Done);
			if (status != null) act.ActivityStateId = status.Id;
			// An assignee is added only once per activity, taken from the employee of the first
			// fee with this code. When no such fee exists, the activity stays unassigned.
			if (!act.Assignees.Any())
			{
				var feeCol = new FeeCollection(plan.Context);
				feeCol.Load(new Criterion(BusinessEntity.Fee, FeeAttributes.Code, "C-V0"));
				if (feeCol.Any())
				{
					var ass = new ActivityAssignee(plan.Context);
					ass.Activity = act;
					ass.Actor = feeCol.First().Employee.Actor;
					act.Assignees.Add(ass);
				}
			}
			return act;
		}
	}
}
