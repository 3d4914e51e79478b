/*
 * Builds an editable list of default assignees, with one row for type id 0 and one per activity
 * definition type. Initialization finds the matching DefaultActivityAssignee in the source
 * collection for each row and adds any missing one there. Each row model forwards edits to its
 * DefaultActivityAssignee and raises change notifications. It lazily loads and caches the related
 * classification item and actor, and drops each cache when the id behind it changes.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace OBVATO.Business.Model
{
	#region Item
	public class DefaultActivityAssigneeCollectionItemModel : ValidableObjectModel
	{
		private Actor m_Actor;
		public Context Context { get; set; }
		public DefaultActivityAssignee DefaultActivityAssignee { get; set; }
		private ClassificationItem m_ActivityDefType;

		public DefaultActivityAssigneeCollectionItemModel(DefaultActivityAssignee defaultActivityAssignee, Context context)
		{
			DefaultActivityAssignee = defaultActivityAssignee;
			Context = context;
		}

		public int ActivityDefTypeId
		{
			get
			{
				return DefaultActivityAssignee.ActivityDefTypeId;
			}
			set
			{
				if (DefaultActivityAssignee.ActivityDefTypeId != value)
				{
					DefaultActivityAssignee.ActivityDefTypeId = value;
					// Clearing the cache makes ActivityDefType reload for the new id on its next
					// read.
					m_ActivityDefType = null;
					NotifyPropertyChanged("ActivityDefTypeId");
					NotifyPropertyChanged("ActivityDefTypeValue");
				}
			}
		}

		public string ActivityDefTypeValue
		{
			get { return ActivityDefType != null ? ActivityDefType.PathValue : CoreStrings.EmptyFilterItemName; }
		}

		internal ClassificationItem ActivityDefType
		{
			get
			{
				// Id 0 stands for no type; the result then stays null and ActivityDefTypeValue
				// shows the empty-filter text.
				if (m_ActivityDefType == null && ActivityDefTypeId != 0)
				{
					m_ActivityDefType = Singleton<ClassificationItemCreator>.Instance.Create(ActivityDefTypeId, Context);
				}
				return m_ActivityDefType;
			}
			set
			{
				if (m_ActivityDefType != value)
				{
					m_ActivityDefType = value;
					// Writes the id straight to the source rather than through ActivityDefTypeId,
					// whose setter would clear the cache just assigned; null maps to id 0.
					DefaultActivityAssignee.ActivityDefTypeId = m_ActivityDefType != null ? m_ActivityDefType.Id : 0;
					NotifyPropertyChanged("ActivityDefType");
					NotifyPropertyChanged("ActivityDefTypeId");
					NotifyPropertyChanged("ActivityDefTypeValue");
				}
			}
		}
		public AssigneeType AssigneeType
		{
			get
			{
				return DefaultActivityAssignee.AssigneeType;
			}
			set
			{
				if (DefaultActivityAssignee.AssigneeType != value)
				{
					DefaultActivityAssignee.AssigneeType = value;
					NotifyPropertyChanged("AssigneeType");
				}
			}
		}

		public int IntervenorRoleId
		{
			get
			{
				return DefaultActivityAssignee.IntervenorRoleId;
			}
			set
			{
				if (DefaultActivityAssignee.IntervenorRoleId != value)
				{
					DefaultActivityAssignee.IntervenorRoleId = value;
					NotifyPropertyChanged("IntervenorRoleId");
				}
			}
		}

		public string ActorName
		{
			get
			{
				// Loaded once per id; the ActorId setter clears m_Actor so a new id reloads it,
				// and id 0 yields an empty name.
				if (m_Actor == null && ActorId != 0)
				{
					m_Actor = Singleton<ActorCreator>.Instance.Create(ActorId, Context);
				}
				return m_Actor != null ? m_Actor.DisplayName : string.Empty;
			}
		}

		public int ActorId
		{
			get
			{
				return DefaultActivityAssignee.ActorId;
			}
			set
			{
				if (DefaultActivityAssignee.ActorId != value)
				{
					DefaultActivityAssignee.ActorId = value;
					m_Actor = null;
					NotifyPropertyChanged("ActorId");
					NotifyPropertyChanged("ActorName");
				}
			}
		}
	}
	#endregion

	#region Collection
	public class DefaultActivityAssigneeCollectionModel : BusinessObjectCollectionModel<DefaultActivityAssigneeCollectionItemModel, DefaultActivityAssignee>
	{
		#region Constructor
		public DefaultActivityAssigneeCollectionModel(ObservableCollection<DefaultActivityAssignee> sourceCollection, Context context)
			: base(sourceCollection)
		{
			// Context must be set before InitializeCollection, because CreateItem hands it to
			// every row.
			Context = context;
			InitializeCollection();
		}
		#endregion

		#region Methodes
		protected override void DoInitializeCollection()
		{
			DefaultActivityAssigneeCollectionItemModel item = null;

			// The type-0 row is always first, created in the source collection if absent.
			DefaultActivityAssignee defaultActivityAssignee = m_SourceCollection.FirstOrDefault(x => x.ActivityDefTypeId == 0);
			if (defaultActivityAssignee == null)
			{
				defaultActivityAssignee = new DefaultActivityAssignee();
				m_SourceCollection.Add(defaultActivityAssignee);
			}
			item = CreateItem(defaultActivityAssignee);
			if (item != null) this.Add(item);

			// If the type classification or its item list is missing, only the type-0 row is
			// present.
			ClassificationDef activityDefType = Core.BusinessTools.BTClassification.GetClassificationDef(Context, ClassificationSystemIds.ActivityDefTypes, false);
			if (activityDefType == null) { return; }

			List<ClassificationItem> names = activityDefType.Items.GetRecursiveList();
			if (names == null) { return; }

			// Items from the whole classification tree are visited, except those with SystemId 8.
			foreach (ClassificationItem item2 in names.Where(x => x.SystemId != 8))
			{
				item = null;
				defaultActivityAssignee = m_SourceCollection.FirstOrDefault(x => x.ActivityDefTypeId == item2.Id);
				if (defaultActivityAssignee == null)
				{
					defaultActivityAssignee = new DefaultActivityAssignee();
					m_SourceCollection.Add(defaultActivityAssignee);
				}
				item = CreateItem(defaultActivityAssignee);
				if (item != null)
				{
					// Assigning the classification item writes its id into the source entry, which
					// is how a newly added entry gets its type.
					item.ActivityDefType = item2;
					this.Add(item);
				}
			}
		}
		#endregion

		#region class DefaultActivityAssigneeCollectionItemModel
		protected override DefaultActivityAssigneeCollectionItemModel CreateItem(DefaultActivityAssignee sourceItem)
		{
			return new DefaultActivityAssigneeCollectionItemModel(sourceItem, Context);
		}

		protected override DefaultActivityAssignee GetSourceItem(DefaultActivityAssigneeCollectionItemModel item)
		{
			return item.DefaultActivityAssignee;
		}
		#endregion

		public override string Name
		{
			get { return string.Empty; }
		}

		public Context Context { get; set; }
	}
	#endregion
}
