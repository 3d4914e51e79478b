/*
 * Defines the business schema step that follows BusinessSchema_1_40 and, when migrated, rewrites
 * the stored dashboard items. For each item it sets a new French and English name and, for most
 * known system ids, the list of object class ids the item relates to. A single context is built
 * over the storage being migrated, and all items are loaded, edited in memory and saved together.
 * Progress reporting is optional. The save result becomes the step's status.
 */
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Types;
using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
	public sealed class BusinessSchema_1_41 : Schema
	{
		public const string c_name = "business";
		/// <summary>
		/// Backing field for the Log property, which creates the logger on first use and then
		/// reuses it.
		/// </summary>
		private Logger m_logger;

		/// <summary>
		/// Uses the same schema name as the other business steps shown here, and registers
		/// BusinessSchema_1_40 as the parent step this one builds on.
		/// </summary>
		public BusinessSchema_1_41() : base(BusinessSchema_1_41.c_name) { AddParent("BusinessSchema_1_40"); }

		/// <summary>
		/// Supplies the data-access counterpart of this step, bound to the given storage.
		/// </summary>
		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DABusinessSchema_1_41(storage);
		}

		/// <summary>
		/// Returns Success without saving anything when no dashboard items exist; otherwise returns
		/// whatever the collection save reports.
		/// </summary>
		protected override Status Migrate(DbStorage storage, IJCProgress progress)
		{
			Status returnStatus = Status.Success;

			// Every load and save below goes through this context, so it carries the storage being
			// migrated, migration mode and a fixed user code instead of a signed-in user.
			Context context = new Context();
			context.Storage = storage;
			context.CurrentUserCode = "jcupdate";
			context.Mode = ContextMode.Migration;

			// Progress is optional; a null progress simply skips reporting.
			if (progress != null)
			{
				progress.Reset(CoreStrings.StepAppOptimization);
				progress.IncrementValue(null, "Updating dashboard data...");
			}


			DashboardItemCollection dashboardItems = new DashboardItemCollection(context);
			dashboardItems.Load();
			if (dashboardItems.Count > 0)
			{
				foreach (DashboardItem dashboardItem in dashboardItems)
				{
					// Created fresh for each item so names from one item never leak into the next.
					Dictionary<string, string> itemDtoNames = new Dictionary<string, string>();
					// Stays null for system ids without a class list, which leaves the item's
					// existing ObjectClassIds untouched further down.
					int[] classIds = null;

					// A system id not matched here leaves both the name map and classIds empty, so
					// the item is unchanged but is still part of the final save.
					switch (dashboardItem.SystemId)
					{
						// The only case that relates the item to two classes, Matter first and
						// then Activity.
						case DashboardItemSystemIds.ActiveMatters:
							{
								classIds = new[] { ClassIds.Get(typeof(Matter)), ClassIds.Get(typeof(Activity)) };
								itemDtoNames.Add("fr", "Dossiers actifs sans activité");
								itemDtoNames.Add("en", "Active matters without activities");
								break;
							}
						case DashboardItemSystemIds.ActivitiesOfTheDay:
							{
								classIds = new[] { ClassIds.Get(typeof(Activity)) };
								itemDtoNames.Add("fr", "Activités de la journée");
								itemDtoNames.Add("en", "Activities of the day");
								break;
							}
						case DashboardItemSystemIds.OverdueActivities:
							{
								classIds = new[] { ClassIds.Get(typeof(Activity)) };
								itemDtoNames.Add("fr", "Activités en retard par codes");
								itemDtoNames.Add("en", "Delayed activities by codes");
								break;
							}
						case DashboardItemSystemIds.IssueOfMatters:
							{
								classIds = new[] { ClassIds.Get(typeof(Matter)) };
								itemDtoNames.Add("fr", "Issue des dossiers");
								itemDtoNames.Add("en", "Issue of matters");
								break;
							}
						case DashboardItemSystemIds.NumberOfMatters:
							{
								classIds = new[] { ClassIds.Get(typeof(Matter)) };
								itemDtoNames.Add("fr", "Nombre de dossier par type");
								itemDtoNames.Add("en", "Number of matter by type");
								break;
							}
						case DashboardItemSystemIds.ActiveMattersVariation:
							{
								classIds = new[] { ClassIds.Get(typeof(Matter)) };
								itemDtoNames.Add("fr", "Dossiers actifs depuis une semaine par classifications");
								itemDtoNames.Add("en", "Active matters since last week by classifications");
								break;
							}
						// Message board and Data items get a name but no class ids.
						case DashboardItemSystemIds.MessageBoard:
							{
								itemDtoNames.Add("fr", "Message");
								itemDtoNames.Add("en", "Message board");
								break;
							}
						case DashboardItemSystemIds.Data:
							{
								itemDtoNames.Add("fr", "Rapport");
								itemDtoNames.Add("en", "Report");
								break;
							}
						case DashboardItemSystemIds.ActivitiesOfTheWeek:
							{
								classIds = new[] { ClassIds.Get(typeof(Activity)) };
								itemDtoNames.Add("fr", "Activités de la semaine par type de code");
								itemDtoNames.Add("en", "Activities of the week by code type");
								break;
							}
					}

					// The name is always replaced by a newly created localizable string under the
					// "dashboard_item_name" key; any previous Name object is not reused here.
					if (itemDtoNames.Count > 0) {
						dashboardItem.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("dashboard_item_name", itemDtoNames, context);
					}

					if (classIds != null)
					{
						dashboardItem.ObjectClassIds = classIds;
					}
				}

				// One save for the whole collection, after every item has been edited.
				returnStatus = dashboardItems.Save();
			}
			return returnStatus;
		}

		private Logger Log => m_logger ?? (m_logger = Logger.GetLogger(typeof(BusinessSchema_1_41).FullName));
	}
}
