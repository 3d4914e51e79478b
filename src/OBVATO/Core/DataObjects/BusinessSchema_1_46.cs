/*
 * Defines the business schema step that follows BusinessSchema_1_45 and, when migrated, rebuilds
 * the configuration of the dashboard tiles. If no dashboard items exist, it first inserts them by
 * running an SQL script from a resource, then reloads the items. Each item then gets French and
 * English names and descriptions and, for most system ids, a rebuilt set of allowed data params,
 * filter system id, selection and blacklist. After the items save succeeds, the user links to
 * those items are loaded, attached to the saved items and given matching per-link filter or report
 * params. The links are then saved. The items must be saved first, because a failed item save
 * returns before any link is touched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;

namespace OBVATO.Core.DataObjects
{
	public sealed class BusinessSchema_1_46 : Schema
	{
		public const string c_name = "business";
		private Logger m_logger;

		/// <summary>
		/// Same schema name as the other business steps; registers BusinessSchema_1_45 as the
		/// parent step.
		/// </summary>
		public BusinessSchema_1_46() : base(BusinessSchema_1_46.c_name) { AddParent("BusinessSchema_1_45"); }

		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DABusinessSchema_1_46(storage);
		}

		/// <summary>
		/// Returns Success if there are still no dashboard items after seeding, returns the item
		/// save status if it fails, and otherwise returns the link save status.
		/// </summary>
		protected override Status Migrate(DbStorage storage, IJCProgress progress)
		{
			Status returnStatus = Status.Success;
			Context context = new Context();
			context.Storage = storage;
			context.CurrentUserCode = "jcupdate";
			context.Mode = ContextMode.Migration;

			// Loaded once and reused by the three activity tiles to blacklist the canceled and
			// done states.
			List<ClassificationItem> listActivityStates = BTActivity.GetActivityStates(context);
			// Searches the whole matter-types classification tree, nested items included, for the
			// first item whose SystemId is 18. The result may be null, in which case the "types"
			// blacklists below use id 0.
			ClassificationItem matterTypes = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, false).Items.GetRecursiveList().FirstOrDefault(x => x.SystemId == 18);

			DashboardItemCollection dashboardItems = new DashboardItemCollection(context);
			dashboardItems.Load();
			// Seeding only happens on an empty table, so running this on a database that already
			// has tiles inserts nothing.
			if (dashboardItems.Count == 0)
			{
				// The resource text is appended to a fresh query builder, and its command text is
				// what gets executed.
				QueryBuilder qb = storage.CreateQueryBuilder() + BusinessSchemaRes_1_46.CreationTuilesDashboardSystems;
				string sql = qb.CommandText;

				// An empty script skips execution; the items stay empty and the method ends with
				// Success.
				if (!string.IsNullOrEmpty(sql))
				{
					// The using block disposes the command even if ExecuteNonQuery throws.
					using (DbCommand cmd = storage.CreateCommand())
					{
						cmd.CommandType = CommandType.Text;
						cmd.CommandText = sql;
						cmd.ExecuteNonQuery();
					}
				}
			}

			// Reloaded from scratch because the first load ran before the raw SQL insert, so it
			// cannot contain the seeded rows.
			dashboardItems = new DashboardItemCollection(context);
			dashboardItems.Load();
			if (dashboardItems.Count != 0)
			{
				// Maps each matter classification item id to its classification definition id, for
				// grouping the NumberOfMatters selections by definition. An item id that is
				// missing from this map is skipped in the GroupBy below.
				List<ClassificationDef> classDefs = BTClassification.GetClassificationDef(context, typeof(Matter));
				// Assigning by indexer means a repeated item id keeps the last definition seen
				// instead of throwing.
				Dictionary<int, int> classDefDictionary = new Dictionary<int, int>();

				foreach (ClassificationDef def in classDefs)
				{
					foreach (ClassificationItem item in def.Items.GetRecursiveList())
					{
						classDefDictionary[item.Id] = item.ClassificationDefId;
					}
				}


				foreach (DashboardItem dashboardItem in dashboardItems)
				{
					// Missing params objects are created first so every case below can write into
					// dataParams without null checks.
					if (dashboardItem.ItemParams == null)
					{
						dashboardItem.ItemParams = new DashboardItemParams();
					}

					if (dashboardItem.ItemParams.DataParams == null)
					{
						dashboardItem.ItemParams.DataParams = new DashboardDataParams();
					}

					// A reference to the object held by the item, so the writes below change the
					// item directly.
					var dataParams = dashboardItem.ItemParams.DataParams;

					var itemDesc = new Dictionary<string, string>();

					var itemDtoNames = new Dictionary<string, string>();

					// System ids without a case here, such as MessageBoard and Data, keep their
					// name, description and data params, apart from the empty objects created
					// above.
					switch (dashboardItem.SystemId)
					{
						case DashboardItemSystemIds.ActiveMatters:
						{
							itemDtoNames.Add("fr", "Dossiers actifs sans activités");
							itemDtoNames.Add("en", "Active matters without activities");
							itemDesc.Add("fr", @"Graphique qui affiche un nombre entier représentant le nombre de dossiers actifs qui n'ont aucune activité active inscrite au dossier. " + Environment.NewLine
							                   + Environment.NewLine + "Au clic, le rapport des dossiers sans activités se génère selon les paramètres sélectionnés.");
							itemDesc.Add("en", "Graph that displays a number corresponding to the number of active matters without active activities. " + Environment.NewLine
							                   + Environment.NewLine + "When clicking, the report \"Matter list without activities\" is opened.");
							// Only ReportParams is listed as allowed for this tile; FilterParams
							// is not touched.
							dataParams.AllowedDataParams = new[] { "ReportParams" };
							dataParams.ReportParams = new b<int>(37);
							break;
						}
						case DashboardItemSystemIds.ActivitiesOfTheDay:
						{
							itemDtoNames.Add("fr", "Activités de la journée");
							itemDtoNames.Add("en", "Activities of the day");
							itemDesc.Add("fr", @"Graphique circulaire qui affiche, en vert, le nombre d'activités actives en date du jour et en rouge, le nombre d'activités actives en retard pour les paramètres sélectionnés. " + Environment.NewLine
							                   + Environment.NewLine + "Au clic, la fenêtre des activités s'affiche pré-filtrée sur les activités actives correspondantes aux paramètres du graphique jusqu'à la date du jour.");
							itemDesc.Add("en", "Pie chart that displays, in green, the number of activities active today and in red, the number of activities still active from past days according to the selected parameters. " + Environment.NewLine
							                   + Environment.NewLine + "When clicking, the activities window is opened pre-filtered on the active activities and the chart parameters up to today's date.");

							dataParams.AllowedDataParams = new[] { "FilterParams" };
							// An existing FilterParams is reused so its other settings survive;
							// only SystemId, BlackList and, in some cases, Selection are
							// overwritten.
							dataParams.FilterParams = dataParams.FilterParams ?? new FilterParams();
							dataParams.FilterParams.SystemId = FilterSystemIds.Activity;

							// The blacklist is replaced as a whole. It holds the
							// start_time_activity key with no items and the state key listing the
							// ids of the canceled and done states. For example, if those states
							// have ids 4 and 5, the state entry holds items 4 and 5.
							dataParams.FilterParams.BlackList = new[]
							{
								new FilterSelectionParams
								{
									Key = "start_time_activity"
								},
								new FilterSelectionParams()
								{
									Key = "state",
									FilterItems = listActivityStates
										.Where(x => x.SystemId == ActivityStatusIds.Canceled || x.SystemId == ActivityStatusIds.Done)
										.Select(x => new FilterSelectionItemParams() { Id = x.Id })
										.ToArray()
								}
							};
							break;
						}
						case DashboardItemSystemIds.OverdueActivities:
						{
							itemDtoNames.Add("fr", "Activités en retard");
							itemDtoNames.Add("en", "Overdue activities");
							itemDesc.Add("fr", @"Graphique circulaire qui affiche le nombre d'activités en retard, soit les activités actives qui ont une date de fin antérieure à la date du jour et à l'heure du moment. "
							                 + @"Si un seul code d'activités est défini dans les paramètres de la tuile, le graphique affiche un nombre unique. " + Environment.NewLine
							                 + Environment.NewLine + "Au clic, la fenêtre des activités s'affiche pré-filtrée sur les activités actives correspondantes aux paramètres du graphique jusqu'à la date du jour.");
							itemDesc.Add("en", "Pie chart that displays the number of overdue activities, which corresponds to the active activities that have an end date earlier thatn the current date and time. "
							               + "If only one activity code is defined in the tile settings, the graph displays a number. " + Environment.NewLine
							               + Environment.NewLine + "When clicking, the activities window is opened pre-filtered on the active activities and the chart parameteres up to today's date.");

							dataParams.AllowedDataParams = new[] { "FilterParams" };
							dataParams.FilterParams = dataParams.FilterParams ?? new FilterParams();
							dataParams.FilterParams.SystemId = FilterSystemIds.Activity;

							// Selection is only rebuilt when activity definitions are set; with a
							// null or empty ActivityDefIds, the previous Selection stays. For
							// example, ActivityDefIds {3, 8} gives one "definitions" entry with
							// items 3 and 8.
							if (dataParams.ActivityDefIds != null && dataParams.ActivityDefIds.Length > 0)
							{
								dataParams.FilterParams.Selection = new[]
								{
									new FilterSelectionParams()
									{
										Key = "definitions",
										FilterItems = dataParams.ActivityDefIds.Select(x => new FilterSelectionItemParams() { Id = x }).ToArray()
									}
								};
							}

							dataParams.FilterParams.BlackList = new[]
							{
								new FilterSelectionParams
								{
									Key = "start_time_activity"
								},
								new FilterSelectionParams()
								{
									Key = "state",
									FilterItems = listActivityStates
										.Where(x => x.SystemId == ActivityStatusIds.Canceled || x.SystemId == ActivityStatusIds.Done)
										.Select(x => new FilterSelectionItemParams() { Id = x.Id })
										.ToArray()
								}
							};
							break;
						}
						// This tile only gets its name and description; its data params are left
						// as they were.
						case DashboardItemSystemIds.IssueOfMatters:
						{
							itemDtoNames.Add("fr", "Issue des dossiers");
							itemDtoNames.Add("en", "Issue of matters");
							itemDesc.Add("fr", @"Graphique à barres qui analyse les causes de fermeture des dossiers. Chaque code de fermeture utilisé affiche le nombre de dossiers ayant été fermés pour cette cause en colonne. Le graphique peut être restreint à une classification de dossier spécifique. " + Environment.NewLine
							                   + Environment.NewLine + "Au clic sur une colonne, le graphique affiche le nombre de dossiers fermés selon leur classification.");
							itemDesc.Add("en", @"Bar graph that analyzes the matters' closing reasons. Each column of the graph corresponds to the number of matter closed for a closing code. The graph can analyze the data for a chosen matter classification. " + Environment.NewLine
							                + Environment.NewLine + "When clicking on a column, the graph changes to display the number of matters closed for the closing code per classification.");
							break;
						}
						case DashboardItemSystemIds.NumberOfMatters:
						{
							itemDtoNames.Add("fr", "Nombre de dossiers");
							itemDtoNames.Add("en", "Number of matters");
							itemDesc.Add("fr", @"Graphique qui affiche un nombre entier représentant le nombre de dossiers enregistrés correspondant aux paramètres sélectionnés. " + Environment.NewLine
							                   + Environment.NewLine + "Au clic, la fenêtre des dossiers s'affiche pré-filtrée sur les paramètres du graphique.");
							itemDesc.Add("en", "Graph that displays a number corresponding to the number of matters corresponding to the selected parameters. " + Environment.NewLine
							              + Environment.NewLine + "When clicking, the matters window is opened pre-filtered on the chart parameters.");

							dataParams.AllowedDataParams = new[] { "FilterParams" };
							dataParams.FilterParams = dataParams.FilterParams ?? new FilterParams();
							dataParams.FilterParams.SystemId = FilterSystemIds.Matter;

							// Blacklists the matter type found earlier, or id 0 when it was not
							// found.
							dataParams.FilterParams.BlackList = new[]
							{
								new FilterSelectionParams
								{
									Key = "types",
									FilterItems = new[]
									{
										new FilterSelectionItemParams{ Id = matterTypes?.Id ?? 0 }
									}
								}
							};

							// Selection is rebuilt only when at least one of matter type,
							// classification items or responsible actor is set; otherwise the
							// existing Selection is kept.
							if (dataParams.MatterTypeId != 0 || (dataParams.MatterClassificationItemIds != null && dataParams.MatterClassificationItemIds.Length > 0) || dataParams.ERDActorId != 0)
							{
								List<FilterSelectionParams> filterParams = new List<FilterSelectionParams>();

								if (dataParams.MatterTypeId != 0)
								{
									filterParams.Add(new FilterSelectionParams
									{
										Key = "types",
										FilterItems = new[]
										{
											new FilterSelectionItemParams{ Id = dataParams.MatterTypeId }
										}
									});
								}

								if (dataParams.MatterClassificationItemIds != null && dataParams.MatterClassificationItemIds.Length > 0)
								{
									//On grpup par classDef pour supporter la sélection d'autre item de la mm classDef

									IEnumerable<IGrouping<int, int>> groupedByClassDef = dataParams.MatterClassificationItemIds.Where(x => classDefDictionary.ContainsKey(x)).GroupBy(x => classDefDictionary[x]);

									foreach (IGrouping<int, int> group in groupedByClassDef)
									{
										filterParams.Add(new FilterSelectionParams
										{
											Key = $"classdef{group.Key}",
											FilterItems = group.Select(x => new FilterSelectionItemParams { Id = x }).ToArray()
										});
									}
								}

								if (dataParams.ERDActorId != 0)
								{
									filterParams.Add(new FilterSelectionParams
									{
										Key = "responsibles",
										FilterItems = new[]
										{
											new FilterSelectionItemParams{ Id = dataParams.ERDActorId }
										}
									});
								}

								dataParams.FilterParams.Selection = filterParams;
							}

							break;
						}
						case DashboardItemSystemIds.ActiveMattersVariation:
						{
							itemDtoNames.Add("fr", "Dossiers actifs, ouverts et fermés");
							itemDtoNames.Add("en", "Matters active, opened and closed");
							itemDesc.Add("fr", @"Graphique à barres qui affiche le nombre cumulatif de dossiers actifs, ouverts et fermés dans les 7 derniers jours (incluant la date du jour) pour une classification choisie selon les critères sélectionnés. " + Environment.NewLine
							                   + Environment.NewLine + "Au clic sur une colonne, la fenêtre des dossiers s'affiche pré-filtrée sur les paramètres du graphique.");
							itemDesc.Add("en", "Bar graph that displays the number of active, open and closed matters in the last 7 days (including today) for a chosen classification and the selected parameters. " + Environment.NewLine
							               + Environment.NewLine + "When clicking, the matters window is opened pre-filtered on the chart parameters.");

							// This tile also allows MatterClassificationDefId alongside
							// FilterParams.
							dataParams.AllowedDataParams = new[] { "MatterClassificationDefId", "FilterParams" };

							dataParams.FilterParams = dataParams.FilterParams ?? new FilterParams();
							dataParams.FilterParams.SystemId = FilterSystemIds.Matter;

							// Blacklists the three matter date keys without items, plus the same
							// matter type as the NumberOfMatters tile.
							dataParams.FilterParams.BlackList = new[]
							{
								new FilterSelectionParams
								{
									Key = "start_time_matter"
								},
								new FilterSelectionParams
								{
									Key = "start_end_time_matter"
								},
								new FilterSelectionParams
								{
									Key = "end_time_matter"
								},
								new FilterSelectionParams
								{
									Key = "types",
									FilterItems = new[]
									{
										new FilterSelectionItemParams{ Id = matterTypes?.Id ?? 0 }
									}
								}
							};
							break;
						}
						case DashboardItemSystemIds.ActivitiesOfTheWeek:
						{
							itemDtoNames.Add("fr", "Activités de la semaine");
							itemDtoNames.Add("en", "Activities of the week");
							itemDesc.Add("fr", @"Graphique à barres qui affiche le nombre d'activités correspondant aux paramètres sélectionnés par jour de la semaine en cours, du lundi au dimanche. " + Environment.NewLine
							                   + Environment.NewLine + "Au clic, la fenêtre des activités s'affiche pré-filtrée sur les paramètres du graphique et la semaine en cours.");
							itemDesc.Add("en", "Bar graph that displays the number of activities corresponding to the selected parameters per day of the current week, from Monday to Sunday. " + Environment.NewLine
							                   + Environment.NewLine + "When clicking, the activities window is opened pre-filtered on the chart parameters and the current week.");

							dataParams.AllowedDataParams = new[] { "FilterParams" };
							dataParams.FilterParams = dataParams.FilterParams ?? new FilterParams();
							dataParams.FilterParams.SystemId = FilterSystemIds.Activity;

							// A zero ActivityDefTypeId leaves any existing Selection in place.
							if (dataParams.ActivityDefTypeId != 0)
							{
								dataParams.FilterParams.Selection = new[]
								{
									new FilterSelectionParams()
									{
										Key = "activity_def_type",
										FilterItems = new[]
										{
											new FilterSelectionItemParams()
											{
												Id = dataParams.ActivityDefTypeId
											}
										}
									}
								};
							}

							dataParams.FilterParams.BlackList = new[]
							{
								new FilterSelectionParams
								{
									Key = "start_time_activity"
								},
								new FilterSelectionParams()
								{
									Key = "state",
									FilterItems = listActivityStates
										.Where(x => x.SystemId == ActivityStatusIds.Canceled || x.SystemId == ActivityStatusIds.Done)
										.Select(x => new FilterSelectionItemParams() { Id = x.Id })
										.ToArray()
								}
							};
							break;
						}
					}

					// An existing name is updated in place through SetValuesFrom; otherwise a new
					// one is created. Either way it is saved right away under the
					// "dashboard_item_name" key, ahead of the collection save.
					if (itemDtoNames.Count > 0)
					{
						if (dashboardItem.Name == null)
						{
							dashboardItem.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("dashboard_item_name", itemDtoNames, context);
						}
						else
						{
							dashboardItem.Name.SetValuesFrom(itemDtoNames, true);
						}
						dashboardItem.Name.Save(context, "dashboard_item_name");
					}

					// Descriptions follow the same create-or-update-then-save pattern under the
					// "dashboard_item_description" key.
					if (itemDesc.Count > 0)
					{
						if (dashboardItem.Description == null)
						{
							dashboardItem.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("dashboard_item_description", itemDesc, context);
						}
						else
						{
							dashboardItem.Description.SetValuesFrom(itemDesc, true);
						}
						dashboardItem.Description.Save(context, "dashboard_item_description");
					}
					//Update les ItemParams s'ils contiennent des data.
					dashboardItem.NotifyPropertyChanged(nameof(DashboardItem.ItemParams));
				}
				// One save for every item edited in the loop; the links below depend on it
				// succeeding.
				returnStatus = dashboardItems.Save();

				// A failed item save stops the method before any link is loaded or changed.
				if (returnStatus != Status.Success)
				{
					return returnStatus;
				}

				DashboardItemLinkCollection dashboardItemLinks = new DashboardItemLinkCollection(context);
				dashboardItemLinks.Load();
				// Attaches the freshly saved items to the links so each link's Item can be
				// checked; links left with a null Item are skipped in the loop.
				dashboardItemLinks.AssignDashboardItems(dashboardItems);

				foreach (DashboardItemLink dashboardItemLink in dashboardItemLinks)
				{
					if (dashboardItemLink.Item != null)
					{
						// Same null filling as for the items, so the cases below can write into
						// dataParams directly.
						if (dashboardItemLink.ItemLinkParams == null)
						{
							dashboardItemLink.ItemLinkParams = new DashboardItemParams();
						}

						if (dashboardItemLink.ItemLinkParams.DataParams == null)
						{
							dashboardItemLink.ItemLinkParams.DataParams = new DashboardDataParams();
						}

						var dataParams = dashboardItemLink.ItemLinkParams.DataParams;

						// Link params mirror the item-level cases but only set report or filter
						// data. They set no allowed params, no blacklist, and no names or
						// descriptions.
						switch (dashboardItemLink.Item.SystemId)
						{
							case DashboardItemSystemIds.ActiveMatters:
							{
								// Matches the report value given to ActiveMatters items above.
								dataParams.ReportParams = new b<int>(37);
								break;
							}
							case DashboardItemSystemIds.ActivitiesOfTheDay:
							{
								dataParams.FilterParams = dataParams.FilterParams ?? new FilterParams();
								dataParams.FilterParams.SystemId = FilterSystemIds.Activity;

								// Selects activities assigned to the link's user. If no user is
								// created or the user has ActorId 0, the link's Selection is left
								// unchanged.
								UserLogin user = Singleton<UserLoginCreator>.Instance.Create(dashboardItemLink.UserId, context);
								if (user != null && user.ActorId != 0)
								{
									dataParams.FilterParams.Selection = new[]
									{
										new FilterSelectionParams()
										{
											Key = "assignees",
											FilterItems = new[]
											{
												new FilterSelectionItemParams()
												{
													Id = user.ActorId
												}
											}
										}
									};
								}
								break;
							}
							case DashboardItemSystemIds.OverdueActivities:
							{
								dataParams.FilterParams = dataParams.FilterParams ?? new FilterParams();
								dataParams.FilterParams.SystemId = FilterSystemIds.Activity;

								// Same rule as the item-level case: the Selection is replaced only
								// when ActivityDefIds is non-empty.
								if (dataParams.ActivityDefIds != null && dataParams.ActivityDefIds.Length > 0)
								{
									dataParams.FilterParams.Selection = new[]
									{
										new FilterSelectionParams()
										{
											Key = "definitions",
											FilterItems = dataParams.ActivityDefIds.Select(x => new FilterSelectionItemParams() { Id = x }).ToArray()
										}
									};
								}
								break;
							}
							case DashboardItemSystemIds.NumberOfMatters:
							{
								dataParams.FilterParams = dataParams.FilterParams ?? new FilterParams();
								dataParams.FilterParams.SystemId = FilterSystemIds.Matter;

								// Same selection rules as the item-level NumberOfMatters case,
								// using the classDefDictionary built above for the classification
								// groups.
								if (dataParams.MatterTypeId != 0 || (dataParams.MatterClassificationItemIds != null && dataParams.MatterClassificationItemIds.Length > 0) || dataParams.ERDActorId != 0)
								{
									List<FilterSelectionParams> filterParams = new List<FilterSelectionParams>();

									if (dataParams.MatterTypeId != 0)
									{
										filterParams.Add(new FilterSelectionParams
										{
											Key = "types",
											FilterItems = new[]
											{
												new FilterSelectionItemParams{ Id = dataParams.MatterTypeId }
											}
										});
									}

									if (dataParams.MatterClassificationItemIds != null && dataParams.MatterClassificationItemIds.Length > 0)
									{
										//On grpup par classDef pour supporter la sélection d'autre item de la mm classDef

										IEnumerable<IGrouping<int, int>> groupedByClassDef = dataParams.MatterClassificationItemIds.Where(x => classDefDictionary.ContainsKey(x)).GroupBy(x => classDefDictionary[x]);

										foreach (IGrouping<int, int> group in groupedByClassDef)
										{
											filterParams.Add(new FilterSelectionParams
											{
												Key = $"classdef{group.Key}",
												FilterItems = group.Select(x => new FilterSelectionItemParams { Id = x }).ToArray()
											});
										}
									}

									if (dataParams.ERDActorId != 0)
									{
										filterParams.Add(new FilterSelectionParams
										{
											Key = "responsibles",
											FilterItems = new[]
											{
												new FilterSelectionItemParams{ Id = dataParams.ERDActorId }
											}
										});
									}

									dataParams.FilterParams.Selection = filterParams;
								}

								break;
							}
							case DashboardItemSystemIds.ActiveMattersVariation:
							{
								// Only the filter system id is set for this tile's links; the
								// selection and blacklist are left alone.
								dataParams.FilterParams = dataParams.FilterParams ?? new FilterParams();
								dataParams.FilterParams.SystemId = FilterSystemIds.Matter;
								break;
							}
							case DashboardItemSystemIds.ActivitiesOfTheWeek:
							{
								dataParams.FilterParams = dataParams.FilterParams ?? new FilterParams();
								dataParams.FilterParams.SystemId = FilterSystemIds.Activity;

								// A zero ActivityDefTypeId keeps the link's existing Selection.
								if (dataParams.ActivityDefTypeId != 0)
								{
									dataParams.FilterParams.Selection = new[]
									{
										new FilterSelectionParams()
										{
											Key = "activity_def_type",
											FilterItems = new[]
											{
												new FilterSelectionItemParams()
												{
													Id = dataParams.ActivityDefTypeId
												}
											}
										}
									};
								}
								break;
							}
						}
						
						//Update les ItemParams s'ils contiennent des data.
						dashboardItemLink.NotifyPropertyChanged(nameof(DashboardItemLink.ItemLinkParams));
					}
					
				}


				// One save for all links; its status is the method's result.
				returnStatus = dashboardItemLinks.Save();
			}

			return returnStatus;
		}

		private Logger Log => m_logger ?? (m_logger = Logger.GetLogger(typeof(BusinessSchema_1_46).FullName));
	}
}
