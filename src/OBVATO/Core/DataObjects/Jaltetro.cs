/*
 * Builds the filter set for the Jaltetro document report, choosing filters by the View property
 * and the ObjectClassId/ObjectId pair. Initialize takes the default filters, which are the filters
 * GetAllFilters yields for the current View, and adds them before the base initialization.
 * CreateFilter rebuilds a single filter from its key under the same view rules. Each Create method
 * sets a filter's key, group and column alias and, when loadItems is true, fills its choices from
 * queries or permission checks. SyncFilters hands the collection to BTJaltetro before the base
 * sync, and UserIntArrayINFilter adds user items for lock ids it finds in query results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Resources.Strings;
using OBVATO.Core.Reporting;
using System.Collections;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;using OBVATO.Core.Filter;
using OBVATO.Core.ReportData;
using OBVATO.Core.ArteIntf;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.CloudOffice;
using OBVATO.Utilities.Errors;


namespace OBVATO.Core.DataObjects
{
		/// <summary>
		/// Report type that adds only a lazily created logger to JaltetroDocBaseReport.
		/// </summary>
		public class JaltetroDocReport : JaltetroDocBaseReport
		{
			public JaltetroDocReport(Context context)
				: base(context)
			{
			}
			/// <summary>
			/// The logger is created on first read and cached in m_logger, so later reads reuse the
			/// same Logger.
			/// </summary>
			private Logger Log
			{
				get
				{
					if (m_logger == null)
						m_logger = Logger.GetLogger(
							"OBVATO.Core.DataObjects.JaltetroDocReport"
						);
					return m_logger;
				}
			}

			private Logger m_logger;
		}
		/// <summary>
		/// CreateFilter switches on the key constants below; c_JaltetroDocFilterGroup and
		/// c_MsgGroup are group keys set on filters, not filter keys.
		/// </summary>
		public class JaltetroDocReportFilters : FilterCollection
		{
			public const string c_JaltetroFolderFilterKey = "gdefolder";
			public const string c_InfoBureauKey = "infobureau";
			public const string c_ExtensionKey = "extension";
			public const string c_LockedByKey = "lockedby";
			public const string c_JaltetroDocFilterGroup = "gdedoc";
			public const string c_ChatDateKey = "chatstart";
			public const string c_ActivityDateKey = "eventstart";
			public const string c_ObjectClassIdsType = "classIds";
			public const string c_MsgGroup = "gdedocmsg";
			public const string c_MsgAttachKey = "msg_attach";
			public const string c_MsgFromKey = "msg_from";
			public const string c_MsgToKey = "msg_to";
			public const string c_NumberStartDate = "idnumber_startdate";
			public const string c_NumberEndDate = "idnumber_enddate";
			public const string c_Intervenor = "intervenor";
			public const string c_VersionCount = "version_count";
			/// <summary>
			/// Classification filters are limited to definitions linked to these class ids. The
			/// array holds only the JaltetroDoc class id and is shared by every instance.
			/// </summary>
			static JaltetroDocReportFilters()
			{
				m_ObjectClassIds = new[] { ClassIds.Get(typeof(JaltetroDoc)) };
			}

			public JaltetroDocReportFilters(Context context)
				: base(context)
			{
			}

			/// <summary>
			/// ObjectClassId and ObjectId must both be set for the folder filter to exist; with
			/// either one null, CreateJaltetroFolderFilter returns null.
			/// </summary>
			public int? ObjectClassId { get; set; }

			public int? ObjectId { get; set; }

			/// <summary>
			/// A null View is treated as Matter by GetFiltersKey and as All by SyncFilters.
			/// GetAllFilters adds the type filter for null but not the version count filter.
			/// </summary>
			public JaltetroDocViewType? View { get; set; }

			/// <summary>
			/// Defaults are added before base.Initialize so the base step sees them. Because they
			/// depend on View and the object ids, those have to be set before this call to affect
			/// the set.
			/// </summary>
			public override void Initialize(bool loadItems = true)
			{
				IEnumerable<IFilter> defaultFilters = GetDefaultFilters(loadItems);

				if (defaultFilters != null && defaultFilters.Any())
				{
					AddRange(defaultFilters);
				}

				base.Initialize(loadItems);
			}

			/// <summary>
			/// Msg and All views get their own key by appending the view name, for example the base
			/// key followed by "Msg". Matter, null and every other view share the base key.
			/// </summary>
			protected override string GetFiltersKey()
			{
				string filtersKey = base.GetFiltersKey();

				switch (View.GetValueOrDefault(JaltetroDocViewType.Matter))
				{
					case JaltetroDocViewType.Msg:
					case JaltetroDocViewType.All:
						{
							filtersKey += View.ToString();
						}
						break;
				}

				return filtersKey;
			}

			/// <summary>
			/// Each view-specific key returns null outside its view, so callers get no filter
			/// rather than one that does not apply. Keys with no case go to the classification
			/// prefix check and then to the base.
			/// </summary>
			public override IFilter CreateFilter(string key, bool loadItems = true)
			{

				switch (key)
				{
					case c_JaltetroFolderFilterKey:
						{
							return CreateJaltetroFolderFilter(loadItems);
						}

					case c_InfoBureauKey:
						{
							return CreateInfoBureauFilter(loadItems);
						}

					case c_LockedByKey:
						{
							return CreateLockedByFilter(loadItems);
						}

					// Unlike in GetAllFilters, the type filter is built here for any View.
					case c_ObjectClassIdsType:
						{
							return CreateTypeFilter(loadItems);
						}

					case c_ExtensionKey:
						{
							return CreateExtensionFilter(loadItems);
						}

					case c_ActivityDateKey:
						{
							if (View == JaltetroDocViewType.Activity)
								return CreateStartTimeActivityFilter();
							else
								return null;
						}

					case c_ChatDateKey:
						{
							if (View == JaltetroDocViewType.Chat)
								return CreateStartTimeChatFilter();
							else
								return null;
						}
					case c_MsgAttachKey:
						{
							if (View == JaltetroDocViewType.Msg)
								return CreateMsgAttachFilter();
							else
								return null;
						}
					case c_MsgFromKey:
						{
							if (View == JaltetroDocViewType.Msg)
								return CreateMsgFromFilter();
							else
								return null;
						}
					case c_MsgToKey:
						{
							if (View == JaltetroDocViewType.Msg)
								return CreateMsgToFilter();
							else
								return null;
						}

					 // Version count applies to the Matter and All views only, so a null View gets
					 // null here.
					 case c_VersionCount:
						{
							if (View == JaltetroDocViewType.Matter || View == JaltetroDocViewType.All)
								return CreateVersionCountfilter(loadItems);
							else
								return null;
						}
					 case c_NumberStartDate:
						{
							if (View == JaltetroDocViewType.Person)
								return CreateIdNumberStartDateRangeFilter();
							else
								return null;
						}
					 case c_NumberEndDate:
						{
							if (View == JaltetroDocViewType.Person)
								return CreateIdNumberEndDateRangeFilter();
							else
								return null;
						}
					default:
						{
							// Classification keys are the prefix followed by a definition id,
							// which CreateClassificationFilter parses.
							if (key.StartsWith(c_ClassificationFilterPrefix))
							{
								return CreateClassificationFilter(key, loadItems);
							}

							return base.CreateFilter(key, loadItems);
						}
				}
			}

			/// <summary>
			/// Filters are listed in the order they are added. Folder, bureau, extension and lock
			/// come first, each skipped when null, then the view-specific filters, then the
			/// classification filters.
			/// </summary>
			public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
			{
				List<IFilter> filters = new List<IFilter>();

				filters.AddIfNotNull(CreateJaltetroFolderFilter(loadItems));
				filters.AddIfNotNull(CreateInfoBureauFilter(loadItems));
				filters.AddIfNotNull(CreateExtensionFilter(loadItems));
				filters.AddIfNotNull(CreateLockedByFilter(loadItems));
				// The type filter is added only when there is no view or the view is All.
				if (View == JaltetroDocViewType.All || View == null)
				{
					filters.Add(CreateTypeFilter(loadItems));
				}
				if (View == JaltetroDocViewType.Chat)
				{
					filters.Add(CreateStartTimeChatFilter());
				}
				if (View == JaltetroDocViewType.Activity)
				{
					filters.Add(CreateStartTimeActivityFilter());
				}
				if (View == JaltetroDocViewType.Msg)
				{
					filters.Add(CreateMsgAttachFilter());
					filters.Add(CreateMsgFromFilter());
					filters.Add(CreateMsgToFilter());
				}
				if (View == JaltetroDocViewType.Person)
				{
					filters.Add(CreateIdNumberStartDateRangeFilter());
					filters.Add(CreateIdNumberEndDateRangeFilter());
				}
				if (View == JaltetroDocViewType.All || View == JaltetroDocViewType.Matter)
				{
					filters.Add(CreateVersionCountfilter(loadItems));
				}
				IEnumerable<ClassificationFilter> allClassificationsFilter = GetAllClassificationsFilter(loadItems);
				if (allClassificationsFilter != null && allClassificationsFilter.Any())
				{
					filters.AddRange(allClassificationsFilter);
				}

				return filters;
			}

			public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
			{
				return GetAllFilters(loadItems);
			}

			public override void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
			{
				// The BTJaltetro sync runs before the base sync, and a null View is passed to it
				// as All.
				BTJaltetro.SyncJaltetroDocReportFilters(context, View.GetValueOrDefault(JaltetroDocViewType.All), this, searchWords, additionalCriteria, syncWithSearchWordsOnly);

				base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
			}

			/// <summary>
			/// Filters on the matter's bureau id. The items are every InfoBureau id, labelled with
			/// its Identifiant, in query order.
			/// </summary>
			private IFilter CreateInfoBureauFilter(bool loadItems = true)
			{
				IntArrayINFilter filter = new IntArrayINFilter(
									CoreStrings.BureauTitle,
									c_InfoBureauKey,
									IndexedDataEntity.Matter,
									IndexedMatterAttributes.InfoBureauId,
									false, null)
				{
					GroupKey = c_JaltetroDocFilterGroup,
					GroupName = CoreStrings.JaltetroDocFilterGroup,
					AsAlias = JaltetroDocReportAttributes.InfoBureauId

				};

				if (loadItems)
				{
					InfoBureauCollection infoBureaux = new InfoBureauCollection(
						Context);

					infoBureaux.Query(
						new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });

					foreach (InfoBureau infoBureau in infoBureaux)
					{
						filter.Add(new FilterItem(
							 infoBureau.Id,
							 infoBureau.Identifiant,
							 false));
					}
				}

				return filter;
			}

			private IFilter CreateLockedByFilter(bool loadItems = true)
			{
				// Without the lock document registration the filter is not offered at all.
				// GetAllFilters skips the null, and CreateFilter returns it.
				if (!BTJaltetro.LockDocumentIsRegistered(Context))
				{
					return null;
				}

				IntArrayINFilter filter = new UserIntArrayINFilter(
					Context,
					 CoreStrings.LockedByTitle,
					 c_LockedByKey,
					 IndexedJaltetroEntity.Doc,
					 IndexedJaltetroDocAttributes.CheckoutUserId,
					 true,
					 null)
				{
					GroupKey = c_JaltetroDocFilterGroup,
					GroupName = CoreStrings.JaltetroDocFilterGroup,
					AsAlias = JaltetroDocReportAttributes.LockActorId
				};

				if (loadItems)
				{
					// Only the empty item (id -1) is preloaded, already marked as matching. User
					// items are added from results by UserIntArrayINFilter.SetHasMatches.
					filter.Add(
								new EmptyFilterItem
								(
									 -1,
									 CoreStrings.EmptyFilterItemName
								) { HasMatches = true }
								);
				}

				return filter;
			}

			/// <summary>
			/// Items are keyed by the extension string, not by an id. Both the label and the sort
			/// order come from BTJaltetro.GetExtensionLongName.
			/// </summary>
			private IFilter CreateExtensionFilter(bool loadItems = true)
			{
				StringArrayINFilter filter = new StringArrayINFilter(
					"Extension",
					 c_ExtensionKey,
					 JaltetroEntity.FileExtension,
					 JaltetroDocFileExtensionAttributes.DefaultFile,
					true, JaltetroDocFileExtensionAttributes.DefaultFile)
				{
					GroupKey = c_JaltetroDocFilterGroup,
					GroupName = CoreStrings.JaltetroDocFilterGroup,
					TableAlias = "file_extension",
					AsAlias = JaltetroDocReportAttributes.ExtensionDefaultIcon
				};

				if (loadItems)
				{
					JaltetroFileExtensionCollection extensions = new JaltetroFileExtensionCollection(Context);
					extensions.Query(new Enum[] { StandardAttributes.Id, JaltetroDocFileExtensionAttributes.DefaultFile });

					filter.Add(
								new EmptyFilterItem
								(
									 -1,
									 CoreStrings.EmptyFilterItemName
								)
								);
					// Distinct drops DefaultFile values repeated across extension rows, so each
					// extension appears once, after the empty item.
					foreach (string extension in extensions.Select(x => x.DefaultFile).Distinct().OrderBy(x => BTJaltetro.GetExtensionLongName(x)))
					{
						filter.Add(new FilterItem(
							 extension,
							  BTJaltetro.GetExtensionLongName(extension),
							 false));
					}
				}

				return filter;
			}

			private IFilter CreateJaltetroFolderFilter(bool loadItems = true)
			{
				// Without both ids the method returns null, and callers drop or return that null.
				if (ObjectClassId != null && ObjectId != null)
				{
					IntArrayINTreeViewFilter folderFilter = new IntArrayINTreeViewFilter(
						 CoreStrings.JaltetroFolders,
						 c_JaltetroFolderFilterKey,
						 IndexedJaltetroEntity.Doc,
						 IndexedJaltetroDocAttributes.FolderId,
						true, null)
					{
						GroupKey = c_JaltetroDocFilterGroup,
						GroupName = CoreStrings.JaltetroDocFilterGroup,
						AsAlias = JaltetroDocReportAttributes.FolderId
					};

					// The empty folder item is added even when loadItems is false.
					folderFilter.Add(new TreeViewEmptyFilterItem(
					 -1,
					 CoreStrings.EmptyFilterItemName
					));

					if (loadItems)
					{
						JaltetroFolderCollection folders = new JaltetroFolderCollection(Context);

						// A folder belongs to the object when its class is one of the ids
						// ClassIds.GetDerivedClassIds returns for ObjectClassId and its ObjectId
						// matches.
						Criteria folderCriteria = new Criteria();
						folderCriteria.Add(new Criterion(
							 JaltetroEntity.JaltetroFolder,
							 JaltetroFolderAttributes.ObjectClassId,
							 ClassIds.GetDerivedClassIds(ObjectClassId.Value, true),
							 Criterion.Operators.In
							 ),Criteria.LogicalOperartors.And);

						folderCriteria.Add(new Criterion(
							 JaltetroEntity.JaltetroFolder,
							 JaltetroFolderAttributes.ObjectId,
							 ObjectId.Value,
							 Criterion.Operators.Equal
							 ),Criteria.LogicalOperartors.And);

						folders.Query(new Enum[] { StandardAttributes.Id, JaltetroFolderAttributes.Name, HierarchicalAttributes.ParentId }, folderCriteria);

						if (folders.Count > 0)
						{
							// Each queried folder is added at top level in name order, and
							// AddSubFolderFilter then nests its Children beneath it.
							foreach (JaltetroFolder folder in folders.OrderBy(x => x.Name))
							{
								AddSubFolderFilter(folderFilter, folder, null);
							}
						}
					}

					return folderFilter;
				}

				return null;
			}

			/// <summary>
			/// Builds the source filter that lists object class ids. The permission-based ids are
			/// labelled from their class names.
			/// </summary>
			private IFilter CreateTypeFilter(bool loadAllItems)
			{
				IntArrayINFilter sourceFilter = new IntArrayINFilter(
								"Source",
								c_ObjectClassIdsType,
								IndexedJaltetroEntity.Doc,
								IndexedJaltetroDocAttributes.ObjectClassId,
								false, null)
				{
					AsAlias = JaltetroDocReportAttributes.ObjectClassId
				};

				bool hasMatterAccess = PermissionManager.Instance.HasAccess(
					FeatureIds.MainMatterTab, (int)BTFeaturePermission.Actions.Read, this.Context);

				bool hasActivityAccess = PermissionManager.Instance.HasAccess(
					FeatureIds.ActivitiesCRUDFeature, (int)BTFeaturePermission.Actions.Read, this.Context);

				bool hasChatAccess = PermissionManager.Instance.HasAccess(
					FeatureIds.ChatCRUDFeature, (int)BTFeaturePermission.Actions.Read, this.Context);

				bool hasWorkingFileAccess = PermissionManager.Instance.HasAccess(
						FeatureIds.MatterEmployeeFeature,
						(int)BTFeaturePermission.Actions.Read,
						this.Context);

				bool hasCorpoFileAccess = PermissionManager.Instance.HasAccess(
						FeatureIds.MatterCorporateBookFeature,
						(int)BTFeaturePermission.Actions.Read,
						this.Context);

				List<int> objectClassIds = new List<int>();

				// Among the matter classes only three can be kept: EmployeeMatter with
				// working-file access, CorporateBookMatter with corporate-book access, and Matter
				// itself. Other derived classes are left out.
				if (hasMatterAccess)
				{
					int[] matterClassIds = ClassIds.GetDerivedClassIds(typeof(Matter), true);

					foreach (int matterClassId in matterClassIds)
					{
						if (matterClassId == ClassIds.Get(typeof(EmployeeMatter)) & hasWorkingFileAccess)
						{
							objectClassIds.Add(matterClassId);
						}
						else if (matterClassId == ClassIds.Get(typeof(CorporateBookMatter)) & hasCorpoFileAccess)
						{
							objectClassIds.Add(matterClassId);
						}
						else if (matterClassId == ClassIds.Get(typeof(Matter)))
						{
							objectClassIds.Add(matterClassId);
						}
					}
				}

				if (hasActivityAccess)
				{
					objectClassIds.Add(ClassIds.Get(typeof(Activity)));
				}

				if (hasChatAccess)
				{
					objectClassIds.Add(ClassIds.Get(typeof(ChatMessage)));
				}

				// These three items are added with fixed labels whether or not loadAllItems is
				// set, and ahead of the class-name items added below.
				sourceFilter.Add(new FilterItem(203, CoreStrings.ThirdPartyClassTypeName, false));
				sourceFilter.Add(new FilterItem(ClassIds.Get(typeof(ConflictStatus)), CoreStrings.ConflictStatusTxt, false));
				sourceFilter.Add(new FilterItem(ClassIds.Get(typeof(ClientMatter)), CoreStrings.ClientBOClassTypeName, false));
				// These four class ids are listed without any permission check.
				objectClassIds.Add(ClassIds.Get(typeof(GLConciliation)));
				objectClassIds.Add(ClassIds.Get(typeof(GLTransaction)));
				objectClassIds.Add(ClassIds.Get(typeof(IdNumber)));
				objectClassIds.Add(ClassIds.Get(typeof(SupplierTransaction)));

				if (loadAllItems)
				{
					foreach (int objectClassId in objectClassIds)
					{
						// The label is the last dot-separated part of the class name; for example,
						// "A.B.Activity" gives "Activity".
						string[] classIds = ClassIds.GetClassName(objectClassId).Split(new char[] { '.' });
						sourceFilter.Add(new FilterItem(
							objectClassId,
							classIds.Last(),
							false));
					}
				}

				return sourceFilter;
			}

			private IFilter CreateStartTimeActivityFilter()
			{
				return new MultiDateRangeFilter(CoreStrings.ActivityDate, c_ActivityDateKey, IndexedDataEntity.Activity,
																			IndexedActivityAttributes.StartTime, IndexedActivityAttributes.EndTime);
			}

			private IFilter CreateStartTimeChatFilter()
			{
				return new MultiDateRangeFilter(CoreStrings.ChatDate, c_ChatDateKey, IndexedDataEntity.Chat,
																			IndexedChatAttributes.Start, IndexedChatAttributes.End);
			}

			/// <summary>
			/// Item 0 is labelled Yes and item 1 No. The version count filter uses the same
			/// mapping.
			/// </summary>
			private BooleanArrayINFilter CreateMsgAttachFilter(bool loadItems = true)
			{
				BooleanArrayINFilter filter = new BooleanArrayINFilter(
					CoreStrings.TxtPJ,
					c_MsgAttachKey,
					IndexedJaltetroEntity.JaltetroDocMsg,
					IndexedJaltetroDocMsgAttributes.Attachment,
					false, null)
				{
					GroupKey = c_MsgGroup,
					GroupName = CoreStrings.EmailCollectionTitle,
					AsAlias = JaltetroDocReportAttributes.MsgAttachement
				};


				if (loadItems)
				{
					filter.Add(new FilterItem(0, CoreStrings.TxtYes, false));
					filter.Add(new FilterItem(1, CoreStrings.TxtNo, false));
				}

				return filter;
			}

			/// <summary>
			/// The From and To filters differ only in their label, their key and the message
			/// attribute searched (Sender or ToRecipients).
			/// </summary>
			private IFilter CreateMsgFromFilter()
			{
				return new MsgActorFilter(
					CoreStrings.TxtMsgFrom,
					c_MsgFromKey,
					IndexedJaltetroDocMsgAttributes.Sender,
					Context)
				{
					GroupKey = c_MsgGroup,
					GroupName = CoreStrings.EmailCollectionTitle,
				};
			}

			private IFilter CreateMsgToFilter()
			{
				return new MsgActorFilter(
					CoreStrings.TxtMsgTo,
					c_MsgToKey,
					IndexedJaltetroDocMsgAttributes.ToRecipients,
					Context)
				{
					GroupKey = c_MsgGroup,
					GroupName = CoreStrings.EmailCollectionTitle,
				};
			}

			/// <summary>
			/// Recursive. It adds the folder under parent (null for top level), then adds each
			/// child in name order under the folder's own item, so the tree depth follows the
			/// folder hierarchy.
			/// </summary>
			private void AddSubFolderFilter(IntArrayINTreeViewFilter folderFilter, JaltetroFolder folder, TreeViewFilterItem parent)
			{
				TreeViewFilterItem folderItem = new TreeViewFilterItem(
					 folder.Id,
					 folder.Name,
					 false);

				folderFilter.Add(folderItem, parent);

				foreach (JaltetroFolder child in folder.Children.Cast<JaltetroFolder>().OrderBy(x => x.Name))
				{
					AddSubFolderFilter(folderFilter, child, folderItem);
				}
			}

			private static int[] m_ObjectClassIds;


			/// <summary>
			/// Returns null in four cases. The user lacks classification read access, the key
			/// suffix is not an integer, or no definition is found. It is also null when the
			/// definition links to no JaltetroDoc class and is not a minute book section with that
			/// feature enabled.
			/// </summary>
			public ClassificationFilter CreateClassificationFilter(string key, bool loadItems = true)
			{
				PermissionManager perMngr = PermissionManager.Instance;
				if (perMngr.HasAccess(FeatureIds.MatterClassificationsProperty, (int)BTFeaturePermission.Actions.Read, Context))
				{
					int classificationDefId;
					// The text after the prefix is the definition id; for example, the prefix
					// followed by "42" gives 42.
					if (int.TryParse(key.Substring(c_ClassificationFilterPrefix.Length), out classificationDefId))
					{
						ClassificationDef classificationDef = ClassificationDefCreator.Instance.Create(classificationDefId, Context);
						if (classificationDef != null)
						{
							if (!classificationDef.DefLinks.Any(x => m_ObjectClassIds.Contains(x.ObjectClassId)))
							{
								// A definition not linked to JaltetroDoc is kept only as a minute
								// book section, and only while that feature is enabled.
								if (classificationDef.SystemId != ClassificationSystemIds.MinuteBookSection || !BTCorpo.IsMinuteBookFeatureEnabled(Context))
								{
									classificationDef = null;
								}
							}
						}
						if (classificationDef != null)
						{
							// The key is rebuilt from the definition id, and a missing Name gives
							// an empty title.
							ClassificationFilter classificationFilter = new ClassificationFilter(classificationDef.Name != null ? classificationDef.Name.Value : string.Empty, (c_ClassificationFilterPrefix + classificationDef.Id), IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ClassificationItemIds, true, IndexedJaltetroDocAttributes.ClassificationDefIds)
							{
								GroupKey = c_ClassificationFilterPrefix,
								GroupName = CoreStrings.ClassificationsFilterGroup,
								AsAlias = JaltetroDocReportAttributes.ClassificationItems,
								AsAliasOnEmpty = JaltetroDocReportAttributes.ClassificationDefs
							};
							// The empty item id is the negated definition id, for example -42 for
							// definition 42. This keeps the empty items of different definitions
							// apart and is added even without loadItems.
							classificationFilter.Add(new TreeViewEmptyFilterItem(-classificationDef.Id, CoreStrings.EmptyFilterItemName));
							if (loadItems)
							{
								GetOrderedClassifItemFromDef(classificationDef, classificationFilter);
							}
							return classificationFilter;
						}
					}
				}
				return null;
			}

			/// <summary>
			/// Adds the items of the definition to the filter as a tree, in the order the other
			/// classification filters use (alphabetical for a default-rank definition).
			/// </summary>
			private static void GetOrderedClassifItemFromDef(ClassificationDef classificationDef, ClassificationFilter classificationFilter)
			{
				classificationDef.LoadCustomSorted = true;
				classificationDef.LoadAllItems = true;
				// A default-rank definition is sorted by StringValue; otherwise items keep the
				// order Items yields.
				IEnumerable<ClassificationItem> items = classificationDef.IsDefaultRank ? classificationDef.Items.OrderBy(x => x.StringValue) : classificationDef.Items.Cast<ClassificationItem>();
				foreach (ClassificationItem item in items)
				{
					BTFilter.AddClassificationChildFilterItem(classificationFilter, item, null);
				}
			}

			/// <summary>
			/// Without classification read access an empty list is returned, not null.
			/// </summary>
			public IEnumerable<ClassificationFilter> GetAllClassificationsFilter(bool loadItems = false)
			{
				PermissionManager permissionManager = PermissionManager.Instance;
				if (permissionManager.HasAccess(FeatureIds.MatterClassificationsProperty, (int)BTFeaturePermission.Actions.Read, Context))
				{
					return BTFilter.CreateAllClassificationFilters(m_ObjectClassIds, IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ClassificationItemIds, IndexedJaltetroDocAttributes.ClassificationDefIds, Context, loadItems, JaltetroDocReportAttributes.ClassificationItems, JaltetroDocReportAttributes.ClassificationDefs, null, true);
				}
				else
				{
					return new List<ClassificationFilter>();
				}
			}

			/// <summary>
			/// This filter has no entity. It is evaluated on a literal query text built by
			/// DAJaltetroDocReport.BuildHasVersionQuery and aliased to the report's VersionCount
			/// column.
			/// </summary>
			private BooleanArrayINFilter CreateVersionCountfilter(bool loadItems = true)
			{
				QueryBuilder qBuilder = Context.Storage.CreateQueryBuilder();
				DAJaltetroDocReport jaltetroReportDa = new DAJaltetroDocReport(Context.Storage, Context.Culture.TwoLetterISOLanguageName);
				// The trailing ';' is trimmed from the command text so it can sit as an expression
				// inside the report query.
				jaltetroReportDa.BuildHasVersionQuery(qBuilder, null);

				BooleanArrayINFilter filter = new BooleanArrayINFilter(
					 "Versions",
					 c_VersionCount, null, JaltetroDocReportAttributes.VersionCount,
					 false)
				{
					AttributeLitteral = new Litteral(qBuilder.CommandText.TrimEnd(';')),
					AttributeLitteralAlias = jaltetroReportDa.Column(JaltetroDocReportAttributes.VersionCount)
				};
				if (loadItems)
				{
					filter.Add(new FilterItem(0, CoreStrings.TxtYes, false));
					filter.Add(new FilterItem(1, CoreStrings.TxtNo, false));
				}

				return filter;
			}

			/// <summary>
			/// Start and end date ranges on the IdNumber lifetime, offered only in the Person view.
			/// </summary>
			private DateRangeFilter CreateIdNumberStartDateRangeFilter()
			{
				return new DateRangeFilter(
						 CoreStrings.StartDate,
						 c_NumberStartDate,
						 BusinessEntity.IdNumber,
						 LifetimeAttributes.Start);
			}

			private DateRangeFilter CreateIdNumberEndDateRangeFilter()
			{
				return new DateRangeFilter(
						 CoreStrings.EndDate,
						 c_NumberEndDate,
						 BusinessEntity.IdNumber,
						 LifetimeAttributes.End);
			}

			/// <summary>
			/// Lists every indexed actor sorted by name, after the empty item -1, as choices on
			/// matter actor ids.
			/// </summary>
			private IntArrayINFilter CreateIntervenorFilter(bool loadItems = true)
			{
				IntArrayINFilter filter = new IntArrayINFilter(
					 CoreStrings.IntervenorClassTypeName,
					 c_Intervenor,
					 IndexedDataEntity.MatterActor,
					 StandardAttributes.Id,
					 true,
					 null);

				if (loadItems)
				{
					IndexedActorCollection actors = new IndexedActorCollection(
						Context);
					actors.SortDescriptor.Add(
						IndexedDataEntity.Actor,
						IndexedActorAttributes.Name,
						SortOrder.Ascending,
						SortNullOptions.Default);

					actors.Query(new Enum[]
					{
						StandardAttributes.Id,
						IndexedActorAttributes.Name
					});

					filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

					foreach (IndexedActor actor in actors)
					{
						filter.Add(new FilterItem(
							 actor.Id,
							 actor.Name,
							 false));
					}
				}

				return filter;
			}

		}
	/// <summary>
	/// Lock-user filter whose items grow from query results: user ids found in results but not yet
	/// listed are loaded and added before the base match step.
	/// </summary>
	internal class UserIntArrayINFilter : IntArrayINFilter
	{
		public UserIntArrayINFilter(Context context, string name, string key, Enum entity, Enum attribute, bool allowEmptyItem, Enum attributeOnEmpty = null)
			: base(name, key, entity, attribute, allowEmptyItem, attributeOnEmpty)
		{
			m_Context = context;
		}

		public Context m_Context { get; set; }

		public override void SetHasMatches(List<JCAttributeCollection> results)
		{
			// Results are read under AsAlias when it is set, and under Attribute otherwise.
			Enum attribute = AsAlias != null ? AsAlias : Attribute;

			Dictionary<int, bool> itemMatch = Items.ToDictionary(x => x.Id, x => false);
			int?[] itemIds = null;

			// Only the first result row is read, and only when its value is a string array.
			// Anything else leaves itemIds null and skips the user lookup.
			if (results.Any())
			{
				var test = results.First()[attribute];
				if(test is string[])
					itemIds = results.First()[attribute].CastTo<string[]>().ParseToNullableIntArray();
			}

			if (m_Context != null && itemIds != null)
			{
				if (itemIds.Any(x => x.HasValue))
				{
					// Null, zero and negative ids (such as the empty item -1) are skipped, as are
					// ids already among Items. For example, values "-1" and "7" with items {-1}
					// load only user 7.
					IEnumerable<int?> usersToSearch = itemIds.Where(x => x.GetValueOrDefault() > 0 && !Items.Any(y => y.Id == x));

					if (usersToSearch.Any())
					{
						UserLoginCollection users = new UserLoginCollection(m_Context);

						users.Load(new Criterion(CoreLoginEntity.UserLogin, StandardAttributes.Id, usersToSearch.ToArray(), Criterion.Operators.In));

						foreach (UserLogin user in users)
						{
							// The label is the actor's display name, or the user name when the
							// user has no actor.
							Add(new FilterItem(user.Id, user.Actor != null ? user.Actor.DisplayName : user.UserName, false));
						}
					}
				}
			}

			// The base runs after the additions, so the newly added user items are included in its
			// pass.
			base.SetHasMatches(results);
		}
	}
}
