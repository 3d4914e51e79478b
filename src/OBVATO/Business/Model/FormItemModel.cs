/*
 * Wraps a FormItem data object for editing and exposes its own fields and its MetaData bag as
 * properties that raise change notifications. Each setter compares the old and new value, creates
 * a FormItemMetaData the first time a metadata value is written, stores the value and raises
 * NotifyPropertyChanged with the property name. Lookup lists for actors, roles, classification
 * definitions and folders are queried from Context on first read and then cached in fields; the
 * actor and role id setters clear their cache so the next read queries again. Multiple-choice
 * texts are edited as copies and written back into MetaData only when Save runs, and DetachData
 * drops those copies. Whether the item is used in forms is worked out once and then kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Editing model for one FormItem; the item is reached through the FormItem property, which
    /// casts the base class's Data.
    /// </summary>
    public class FormItemModel : BusinessObjectModel
    {
        /// <summary>
        /// Lookup caches: null means not built yet, while an empty list means built with nothing
        /// found, so the query is not run again.
        /// </summary>
        private List<Tuple<int, string>> m_AvailableActors;
        private List<Tuple<int, string>> m_AvailableRoles;
        private List<Tuple<int, string>> m_AvailableClassificationDefs;
        private List<Tuple<int, string>> m_AvailableJaltetroFolder;
        /// <summary>
        /// Working copies of the metadata's multiple-choice texts; edits to them reach MetaData
        /// only through UpdateMultipleChoicesText during Save.
        /// </summary>
        private List<LocalizableString> m_MultipleChoicesText;
        private List<Tuple<string, string>> m_AvailableChoices;
        /// <summary>
        /// Copy of the metadata button label handed out by the getter; the setter writes the new
        /// label's Values into MetaData at once.
        /// </summary>
        private LocalizableString m_ButtonLabel;
        private GuideCollectionModel m_Guides;
        private RoleObjectLinkCollectionModel m_RoleObjectLinks;
        private FormItemConditionCollectionModel m_Conditions;
        /// <summary>
        /// Nullable so that null means not computed yet; DetachData does not clear it.
        /// </summary>
        private bool? m_IsUsedInForms;

        public FormItemModel(FormItem formItem) : base(formItem)
        {}

        public bool IsUsedInForms
        {
            get
            {
                // Computed on first read only, so links added or removed later are not seen by
                // this model.
                if (m_IsUsedInForms == null)
                {
                    var juris = JurisMandatModule.GetJurisMandatModule(Context);
                    // When the JurisMandatModule exists and is in dev mode, the item counts as
                    // unused and no query runs.
                    if (juris == null || !juris.IsDevMode)
                    {
                        var col = new FormItemLinkCollection(Context);
                        // Counts FormItemLink rows whose FormItemId equals this Id; the Id > 0
                        // test short-circuits the query for unsaved items. Example: Id 0 gives
                        // false with no query, Id 17 with two links gives true.
                        m_IsUsedInForms = Id > 0 && col.QueryCount(
                            new Criterion(BusinessEntity.FormItem, FormItemLinkAttributes.FormItemId, Id)) > 0;
                    }
                    else
                    {
                        m_IsUsedInForms = false;
                    }
                }
                return m_IsUsedInForms.Value;
            }
        }

        public string Name
        {
            get { return FormItem.Name; }
            set
            {
                // Notifies only on a real change, so writing back the same string does not refresh
                // bindings; string != compares by value.
                if (FormItem.Name != value)
                {
                    FormItem.Name = value; NotifyPropertyChanged("Name");
                }
            }
        }

        public LocalizableString Label
        {
            get
            {
                // Reading the label creates an empty localizable string under "form_item" when
                // none exists, so the getter never returns null but does change FormItem.Label.
                if (FormItem.Label == null)
                    FormItem.Label = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("form_item", string.Empty, null, Context, false);

                return FormItem.Label;
            }
            set
            {
                // Compared by reference: another instance holding the same text still counts as a
                // change and raises the notification.
                if (!ReferenceEquals(FormItem.Label, value))
                {
                    FormItem.Label = value; NotifyPropertyChanged("Label");
                }
            }
        }

        public FormItemTypes ItemType
        {
            get { return FormItem.ItemType; }
            set
            {
                if (FormItem.ItemType != value)
                {
                    FormItem.ItemType = value; NotifyPropertyChanged("ItemType");
                }
            }
        }

		public string Extensions
		{
			get { return FormItem.MetaData?.Extensions; }
			set
			{
				// The ?. comparison makes writing null when MetaData is missing a no-change, so no
				// empty FormItemMetaData is created for it.
				if (FormItem.MetaData?.Extensions != value)
				{
					if(FormItem.MetaData == null)
					{
						FormItem.MetaData = new FormItemMetaData();
					}
					FormItem.MetaData.Extensions = value;
					NotifyPropertyChanged("Extensions");
				}
			}
		}

		public string Code
        {
            get { return FormItem.Code; }
            set
            {
                if (FormItem.Code != value)
                {
                    FormItem.Code = value; NotifyPropertyChanged("Code");
                }
            }
        }

        public string ServiceClassName
        {
            get { return FormItem.ServiceClassName; }
            set
            {
                if (FormItem.ServiceClassName != value)
                {
                    FormItem.ServiceClassName = value; NotifyPropertyChanged("ServiceClassName");
                }
            }
        }

        public List<Tuple<int, string>> AvailableActors
        {
            get
            {
                if (m_AvailableActors == null)
                {
                    m_AvailableActors = new List<Tuple<int, string>>();
                    var metadata = FormItem.MetaData;
                    var actorIds = metadata?.AvailableActorIds;
                    // A null or empty id list gives an empty cached list without any query.
                    if (actorIds != null && actorIds.Count > 0)
                    {
                        var col = new IndexedActorCollection(Context);
                        // Fetches only the Id and Name columns for actors whose Id is in the
                        // stored list, then sorts them by name for display.
                        col.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name }, new Criterion(IndexedDataEntity.IndexedActor, StandardAttributes.Id, actorIds.ToArray(), Criterion.Operators.In));
                        foreach (var actor in col.Cast<IndexedActor>().OrderBy(x => x.Name))
                        {
                            m_AvailableActors.Add(new Tuple<int, string>(actor.Id, actor.Name));
                        }
                    }
                }
                return m_AvailableActors;
            }
        }

        public List<Tuple<int, string>> AvailableRoles
        {
            get
            {
                if (m_AvailableRoles == null)
                {
                    m_AvailableRoles = new List<Tuple<int, string>>();
                    var metadata = FormItem.MetaData;
                    var roleIds = metadata?.AvailableRoleIds;
                    if (roleIds != null && roleIds.Count > 0)
                    {
                        var col = new ClassificationItemCollection(Context);
                        // Roles are ClassificationItem rows filtered by the stored ids and
                        // labelled with their PathValue.
                        col.Query(new Enum[] { StandardAttributes.Id, ClassificationItemAttributes.PathValue }, new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, roleIds.ToArray(), Criterion.Operators.In));
                        // Sorted by PathValue, so items of the same branch appear together.
                        foreach (var item in col.OrderBy(x => x.PathValue))
                        {
                            m_AvailableRoles.Add(new Tuple<int, string>(item.Id, item.PathValue));
                        }
                    }
                }
                return m_AvailableRoles;
            }
        }

        public List<int> AvailableActorIds
        {
            get
            {
                return FormItem.MetaData?.AvailableActorIds;
            }
            set
            {
                // Compared by reference: passing back the same list instance after changing its
                // contents raises nothing and keeps the cached AvailableActors; assign a new list
                // to refresh them.
                if (!ReferenceEquals(AvailableActorIds, value))
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.AvailableActorIds = value;
                    // Clearing the cache makes the next read of AvailableActors query names for
                    // the new ids; both names are notified so bindings on either refresh.
                    m_AvailableActors = null;
                    NotifyPropertyChanged("AvailableActorIds");
                    NotifyPropertyChanged("AvailableActors");
                }
            }
        }

        public List<int> AvailableRoleIds
        {
            get
            {
                return FormItem.MetaData?.AvailableRoleIds;
            }
            set
            {
                // Same reference rule as AvailableActorIds: only a new list instance clears the
                // cached roles.
                if (!ReferenceEquals(AvailableRoleIds, value))
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.AvailableRoleIds = value;
                    m_AvailableRoles = null;
                    NotifyPropertyChanged("AvailableRoleIds");
                    NotifyPropertyChanged("AvailableRoles");
                }
            }
        }

        public bool AllowMultiSelection
        {
            get
            {
                // The == true comparison maps both a missing MetaData and a stored false to false.
                return FormItem.MetaData?.AllowMultiSelection == true;
            }
            set
            {
                // Compares against the getter, so setting false when no MetaData exists is no
                // change and creates no metadata.
                if (AllowMultiSelection != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.AllowMultiSelection = value;
                    NotifyPropertyChanged("AllowMultiSelection");
                }
            }
        }

        public List<FilterParams> FilterParams
        {
            get
            {
                var metaData = FormItem.MetaData;
                // Without MetaData a new empty list is returned each time, so items added to it
                // are not stored; assign through the setter instead.
                return metaData != null ? metaData.FilterParams : new List<FilterParams>();
            }
            set
            {
                // When MetaData is missing the getter returns a fresh list, so any assigned value
                // differs by reference and is stored.
                if (!ReferenceEquals(FilterParams, value))
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.FilterParams = value;
                    NotifyPropertyChanged("FilterParams");
                }
            }
        }

        public bool AllowTime
        {
            get
            {
                return FormItem.MetaData?.AllowTime == true;
            }
            set
            {
                if (AllowTime != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.AllowTime = value;
                    NotifyPropertyChanged("AllowTime");
                }
            }
        }

        public MultiChoiceType MultipleChoicesType
        {
            get
            {
                // ?? 0 yields the enum's zero value when there is no MetaData.
                return FormItem.MetaData?.MultipleChoicesType ?? 0;
            }
            set
            {
                if (MultipleChoicesType != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.MultipleChoicesType = value;
                    NotifyPropertyChanged("MultipleChoicesType");
                }
            }
        }

        public bool DisplayAsDropDown
        {
            get
            {
                return FormItem.MetaData?.DisplayAsDropDown == true;
            }
            set
            {
                if (DisplayAsDropDown != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.DisplayAsDropDown = value;
                    NotifyPropertyChanged("DisplayAsDropDown");
                }
            }
        }

        public List<Tuple<int, string>> AvailableClassificationDefs
        {
            get
            {
                if (m_AvailableClassificationDefs == null)
                {
                    m_AvailableClassificationDefs = new List<Tuple<int, string>>();

                    var col = new ClassificationDefCollection(Context);
                    // Queries every classification definition, with no criterion, and caches them;
                    // the list does not depend on this item's metadata and is never cleared.
                    col.Query(new Enum[] { StandardAttributes.Id, ClassificationDefAttributes.Name });
                    // Sorted by the Value of the localizable Name, the same text shown in each
                    // tuple.
                    foreach (var classifDef in col.OrderBy(x => x.Name.Value))
                    {
                        m_AvailableClassificationDefs.Add(new Tuple<int, string>(classifDef.Id, classifDef.Name.Value));
                    }
                }
                return m_AvailableClassificationDefs;
            }
        }

        public int ClassificationDefId
        {
            get
            {
                return FormItem.MetaData?.ClassificationDefId ?? 0;
            }
            set
            {
                // Compares against the getter, which reports 0 without MetaData, so writing 0 then
                // creates no metadata.
                if (ClassificationDefId != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.ClassificationDefId = value;
                    NotifyPropertyChanged("ClassificationDefId");
                }
            }
        }

        public int ActivityDefinitionId
        {
            get
            {
                return FormItem.MetaData?.ActivityDefinitionId ?? 0;
            }
            set
            {
                if (ActivityDefinitionId != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.ActivityDefinitionId = value;
                    NotifyPropertyChanged("ActivityDefinitionId");
                }
            }
        }

        public int ActivityStatusId
        {
            get
            {
                return FormItem.MetaData?.ActivityStatusId ?? 0;
            }
            set
            {
                if (ActivityStatusId != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.ActivityStatusId = value;
                    NotifyPropertyChanged("ActivityStatusId");
                }
            }
        }

        public int AppointmentTakenActivityStatusId
        {
            get
            {
                return FormItem.MetaData?.AppointmentTakenActivityStatusId ?? 0;
            }
            set
            {
                if (AppointmentTakenActivityStatusId != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.AppointmentTakenActivityStatusId = value;
                    NotifyPropertyChanged("AppointmentTakenActivityStatusId");
                }
            }
        }
        public List<Tuple<int, string>> AvailableJaltetroFolder
        {
            get
            {
                if (m_AvailableJaltetroFolder == null)
                {
                    m_AvailableJaltetroFolder = new List<Tuple<int, string>>();
                    // Folders come from BTJaltetroFolder for the class id of Matter and keep the
                    // order they are returned in, labelled by PathValue.
                    var folders = BTJaltetroFolder.GetAvailableFolders(Context, ClassIds.Get(typeof(Matter)));
                    foreach (var folder in folders)
                    {
                        m_AvailableJaltetroFolder.Add(new Tuple<int, string>(folder.Id, folder.PathValue));
                    }
                }
                return m_AvailableJaltetroFolder;
            }
        }

        public int? JaltetroFolderId
        {
            get
            {
                var metaData = FormItem.MetaData;
                // Three outcomes: 0 when MetaData is missing, otherwise the stored value, which
                // may be null.
                return metaData != null ? metaData.JaltetroFolderId : 0;
            }
            set
            {
                // Nullable comparison: 0 and null differ, so setting null when MetaData is missing
                // counts as a change and creates metadata.
                if (JaltetroFolderId != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.JaltetroFolderId = value;
                    NotifyPropertyChanged("JaltetroFolderId");
                }
            }
        }

        public ActorChoiceType ActorChoiceType
        {
            get
            {
                // Falls back to ActorChoiceType.None when there is no MetaData.
                return FormItem.MetaData?.ActorChoiceType ?? ActorChoiceType.None;
            }
            set
            {
                if (ActorChoiceType != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.ActorChoiceType = value;
                    NotifyPropertyChanged("ActorChoiceType");
                }
            }
        }

        public List<LocalizableString> MultipleChoicesText
        {
            get
            {
                if (m_MultipleChoicesText == null)
                {
					var metaData = FormItem.MetaData;
					if (metaData != null && metaData.MultipleChoicesText != null)
					{
						// Each stored text is copied through SetValuesFrom into a new
						// LocalizableString, so edits to the returned items stay out of MetaData
						// until Save copies them back.
						m_MultipleChoicesText = metaData.MultipleChoicesText.Select(x =>
						{
							var localizableString = new LocalizableString();
							localizableString.SetValuesFrom(x);
							return localizableString;
						}).ToList();
					}
                    else
                    {
                        // With no stored texts an empty list is cached; entries added to it are
                        // saved by UpdateMultipleChoicesText.
                        m_MultipleChoicesText = new List<LocalizableString>();
                    }
                }
                return m_MultipleChoicesText;
            }
        }

        public List<Tuple<string, string>> AvailableChoices
        {
            get
            {
                if (m_AvailableChoices == null)
                {
                    // Built once by BTForm from the MetaData as it is at first read; later changes
                    // to the choice settings do not rebuild this list.
                    m_AvailableChoices = BTForm.GetAvailableChoices(FormItem.MetaData, Context);
                }

                return m_AvailableChoices;
            }
        }

        public bool Repeatable
        {
            get
            {
                // Missing MetaData reads as not repeatable.
                return FormItem.MetaData?.Repeatable == true;
            }
            set
            {
                if (Repeatable != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.Repeatable = value;
                    NotifyPropertyChanged("Repeatable");
                }
            }
        }

        public bool FixedCount
        {
            get
            {
                return FormItem.MetaData?.FixedCount == true;
            }
            set
            {
                if (FixedCount != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.FixedCount = value;
                    NotifyPropertyChanged("FixedCount");
                }
            }
        }

        public int MaxCount
        {
            get
            {
                // Missing MetaData reads as a MaxCount of 0.
                return FormItem.MetaData?.MaxCount ?? 0;
            }
            set
            {
                if (MaxCount != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.MaxCount = value;
                    NotifyPropertyChanged("MaxCount");
                }
            }
        }

        public LocalizableString ButtonLabel
        {
            get
            {
                if (m_ButtonLabel == null)
                {
                    // The getter always returns an instance, empty when MetaData has no stored
                    // label.
                    m_ButtonLabel = new LocalizableString();
                    var metaData = FormItem.MetaData;
                    if (metaData != null && metaData.ButtonLabel != null)
                    {
                        m_ButtonLabel.SetValuesFrom(metaData.ButtonLabel);
                    }
                }
                return m_ButtonLabel;
            }
            set
            {
                if (!ReferenceEquals(m_ButtonLabel, value))
                {
                    // Assigning null clears the cached copy but leaves MetaData.ButtonLabel as it
                    // was, so the next read builds a fresh copy from the stored label.
                    m_ButtonLabel = value;
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    var metaData = FormItem.MetaData;
                    if (metaData != null && m_ButtonLabel != null)
					{
                        metaData.ButtonLabel = m_ButtonLabel.Values;
                    }
                    NotifyPropertyChanged("ButtonLabel");
                }
            }
        }

        public GuideCollectionModel Guides
        {
            get
            {
                if (m_Guides == null)
                {
                    // The collection models wrap FormItem's collections once and are reused on
                    // later reads.
                    m_Guides = new GuideCollectionModel(FormItem.Guides);
                }
                return m_Guides;
            }
        }

        public RoleObjectLinkCollectionModel RoleObjectLinks
        {
            get
            {
                if (m_RoleObjectLinks == null)
                {
                    m_RoleObjectLinks = new RoleObjectLinkCollectionModel(FormItem.RoleObjectLinks);
                }
                return m_RoleObjectLinks;
            }
        }

        public FormItemConditionCollectionModel Conditions
        {
            get
            {
                if (m_Conditions == null)
                {
                    m_Conditions = new FormItemConditionCollectionModel(FormItem.Conditions);
                }
                return m_Conditions;
            }
        }

        public int TimetableTemplateId
        {
            get
            {
                return FormItem.MetaData?.TimetableTemplateId ?? 0;
            }
            set
            {
                if (TimetableTemplateId != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.TimetableTemplateId = value;
                    NotifyPropertyChanged("TimetableTemplateId");
                }
            }
        }

        public string TimetableTemplateName
        {
            get
            {
                // The template is looked up on every read through TimetableTemplateCreator; id 0
                // or a template not found gives an empty string.
                if (TimetableTemplateId != 0)
                {
                    var timetableTemplate = Singleton<TimetableTemplateCreator>.Instance.Create(TimetableTemplateId, Context);
                    return timetableTemplate != null ? timetableTemplate.Name.Value : string.Empty;
                }
                else
                    return string.Empty;
            }
        }

        public bool HideSelectedFilters
        {
            get
            {
                return FormItem.MetaData?.HideSelectedFilters == true;
            }
            set
            {
                if (HideSelectedFilters != value)
                {
                    if (FormItem.MetaData == null)
                    {
                        FormItem.MetaData = new FormItemMetaData();
                    }
                    FormItem.MetaData.HideSelectedFilters = value;
                    NotifyPropertyChanged("HideSelectedFilters");
                }
            }
        }

        internal FormItem FormItem
        {
            // The as cast yields null when Data is not a FormItem.
            get { return Data as FormItem; }
        }

        public override Status Save()
        {
            // Guarantees a MetaData object so UpdateMultipleChoicesText always has somewhere to
            // write.
            if (FormItem.MetaData == null)
            {
                FormItem.MetaData = new FormItemMetaData();
            }
            // Must run before base.Save so the edited choice texts are part of what gets saved.
            UpdateMultipleChoicesText();
            return base.Save();
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Drops the working copies so the next read rebuilds them from the current MetaData;
            // the other caches are kept.
            m_MultipleChoicesText = null;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
        }

        private void ValidateIsUsedInForms(ValidationResult result)
        {
            // Reports the in-use error only when the item is already linked to forms and its Id
            // attribute has changed.
            if (IsUsedInForms && FormItem.HasAttributeChanged(StandardAttributes.Id))
            {
                result.ErrorMessage = CoreStrings.ErrorFormItemInUse;
            }
        }

        private void UpdateMultipleChoicesText()
        {
            var metaData = FormItem.MetaData;
            if (metaData != null)
            {
                // Reading MultipleChoicesText here builds copies from MetaData if they were never
                // read, so saving an untouched item writes the same texts back; the stored list is
                // replaced by each copy's Values.
                metaData.MultipleChoicesText = MultipleChoicesText.Select(x => x.Values).ToList();
            }
        }
    }
}
