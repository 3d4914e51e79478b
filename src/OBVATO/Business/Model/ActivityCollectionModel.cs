/*
 * ActivityCollectionItemModel wraps one Activity for editing in a list, passing its fields through
 * with change notifications. It keeps the matter number, matter language, definition code and the
 * definition's two tax flags in fields, filled when data is attached or when MatterId or
 * DefinitionId changes. ActivityCollectionModel builds one such item per activity of an
 * ActivityCollection, maps each item back to its activity and totals the amounts. BOActivityModel
 * is a read-only wrapper giving the description, the start time and whether the activity has
 * notes. Both wrappers read their Activity lazily from Data and drop it on detach, so the next
 * read after new data is attached picks up the new object.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace OBVATO.Business.Model
{
    public class ActivityCollectionItemModel : BusinessObjectModel
    {
        /// <summary>
        /// Matter number and language are held here rather than read through the activity;
        /// AttachData and the MatterId setter fill them, and their own setters can change them
        /// apart from the matter.
        /// </summary>
        private string m_MatterNumber;
        private string m_MatterLanguage;
        /// <summary>
        /// Cached tax flags of the definition; null means not computed yet. They are cleared when
        /// DefinitionId changes and in AttachData.
        /// </summary>
        private bool? m_defIsTPSTaxable;
        private bool? m_defIsTVQTaxable;

        /// <summary>
        /// Definition code, cached like the matter number: filled by AttachData and the
        /// DefinitionId setter.
        /// </summary>
        private string m_DefinitionCode;
        private string m_Description;
        /// <summary>
        /// Lazy copy of Data as an Activity, cleared by DetachData.
        /// </summary>
        private Activity m_Activity;

        public ActivityCollectionItemModel(OBVATO.Core.DataObjects.Activity activity) : base (activity)
        {

        }


        /// <summary>
        /// Allow to get the MatterId from the wrapped activity and to change it
        /// </summary>
        public int MatterId
        {
            get { return Activity.MatterId; }
            set
            {
                // Only a real change writes and notifies. When Activity.Matter is null after the
                // change, the cached number and language keep their previous values.
                if (Activity.MatterId != value)
                {
                    Activity.MatterId = value;
                    if (Activity.Matter != null)
                    {
                        m_MatterNumber = Activity.Matter.Number;
                        m_MatterLanguage = Activity.Matter.Language != null ? Activity.Matter.Language.Code : null;
                    }
                    // MatterNumber and MatterLanguage are announced too, because the block above
                    // may have changed them.
                    this.NotifyPropertyChanged("MatterId");
                    this.NotifyPropertyChanged("MatterNumber");
                    this.NotifyPropertyChanged("MatterLanguage");

                }
            }
        }
        public string MatterNumber
        {
            get
            {
                return m_MatterNumber;
            }
            set
            {
                if (m_MatterNumber != value)
                {
                    m_MatterNumber = value;
                    this.NotifyPropertyChanged("MatterNumber");
                }
            }
        }
        public string MatterLanguage
        {
            get
            {
                return m_MatterLanguage;
            }
            set
            {
                if (m_MatterLanguage != value)
                {
                    m_MatterLanguage = value;
                    this.NotifyPropertyChanged("MatterLanguage");
                }
            }
        }

        public string MatterDescription
        {
            get
            {
                // Empty string, not null, when the activity has no matter.
                return  Activity.Matter != null ? Activity.Matter.Description : string.Empty;
            }
        }

        /// <summary>
        /// Allow to get the client name of the matter  linked to the activity
        /// </summary>
        public string ClientActorName
        {
            get
            {
                if (Activity.Matter == null)
                    return string.Empty;

                // With no client or supplier on the matter the name is empty.
                Intervenor intervenor = Activity.Matter.GetClientOrSupplier();
                if (intervenor != null)
                {
                    return intervenor.Actor.DisplayName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Allow to set and get the StartTime
        /// </summary>
        public DateTime StartTime
        {
            get { return Activity.StartTime; }
            set
            {
                if (Activity.StartTime != value)
                {
                    Activity.StartTime = value;
                    this.NotifyPropertyChanged("StartTime");
                }
            }
        }

        /// <summary>
        /// Allow to set and get the EndTime
        /// </summary>
        public DateTime? EndTime
        {
            get { return Activity.EndTime; }
            set
            {
                if (Activity.EndTime != value)
                {
                    Activity.EndTime = value;
                    this.NotifyPropertyChanged("EndTime");
                }
            }
        }

        /// <summary>
        /// Allow to get the DefinitionId from the wrapped activity and to change it
        /// </summary>
        public int DefinitionId
        {
            get { return Activity.DefinitionId; }
            set
            {
                // A new definition clears both tax caches, so the next read of DefIsTPSTaxable or
                // DefIsTVQTaxable recomputes them for it; the code is cached only when Definition
                // is loaded.
                if (Activity.DefinitionId != value)
                {
                    Activity.DefinitionId = value;
                    m_defIsTPSTaxable = null;
                    m_defIsTVQTaxable = null;
                    if (Activity.Definition != null)
                    {
                        m_DefinitionCode = Activity.Definition.Code;
                    }
                    this.NotifyPropertyChanged("DefinitionId");
                    this.NotifyPropertyChanged("CodeNameAndDescription");
                    this.NotifyPropertyChanged("DefinitionCode");
                    // Description is announced only after the sync, so a binding reads the
                    // description as the sync left it.
                    BTActivity.SyncActivityDefinition(Activity);
                    this.NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Allow to get if the activity definition is TPS taxable 
        /// </summary>
        public bool DefIsTPSTaxable
        {
            get
            {
                // The result is cached on first read and reset when DefinitionId changes or data
                // is attached.
                if (m_defIsTPSTaxable == null)
                {
                    m_defIsTPSTaxable = BTTax.IsTaxGroupTPSTaxable(Activity.Definition);
                }
                return m_defIsTPSTaxable ?? false;
            }           
            
        }


        /// <summary>
        /// Allow to get if the activity definition is TVQ taxable 
        /// </summary>
        public bool DefIsTVQTaxable
        {
            get
            {
                
                // Same scheme as DefIsTPSTaxable: computed once per definition, then served from
                // the field.
                if (m_defIsTVQTaxable == null)
                {
                    m_defIsTVQTaxable = BTTax.IsTaxGroupTVQTaxable(Activity.Definition);
                }
                return m_defIsTVQTaxable ?? false;
            }
        }

        /// <summary>
        /// Allow to get the tax group of the definition  
        /// </summary>
        public ClassificationItem DefTaxGroup
        {
            get
            {
                // Like the other definition members this checks for a null Definition.
                return Activity.Definition != null ? Activity.Definition.TaxGroupType : null;
            }
        }



        /// <summary>
        /// Allow to get the content to be displayed in the activity grid
        /// </summary>
        public string CodeNameAndDescription
        {
            get
            {
                if (Activity.Definition == null)
                    return string.Empty;

                // Example: code "ab" with description "Fees" shows "AB - Fees".
                return Activity.Definition.Code.ToUpper() + " - " + Activity.Definition.Description;
                
            }

        }


        /// <summary>
        /// Allow to set and get the definition code
        /// </summary>
        public string DefinitionCode
        {
            get
            {
                return m_DefinitionCode;
            }
            set
            {
                if (m_DefinitionCode != value)
                {
                    m_DefinitionCode = value;
                    this.NotifyPropertyChanged("DefinitionCode");
                }
            }
        }

        /// <summary>
        /// Allow to change the description of the wrapped activity 
        /// </summary>
        public string Description
        {
            get
            {
                return Activity.Description;
            }
            set
            {
                if (Activity.Description != value)
                {
                    Activity.Description = value;
                    this.NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Allow to amount of the wrapped activity
        /// </summary>
        public decimal? Amount
        {
            get
            {
                return Activity.Amount;
            }
            set
            {
                if (Activity.Amount != value)
                {
                    Activity.Amount = value;
                    NotifyPropertyChanged("Amount");
                }
            }
        }

        public Activity GetActivity()
        {
            return Activity;
        }

        /// <summary>
        /// Picks the assignee with the lowest Id. With create true and no assignee, a new one is
        /// linked to the activity and added to its Assignees, so later reads find it.
        /// </summary>
        private ActivityAssignee GetFirstAssignee(bool create)
        {
            ActivityAssignee assignee = Activity.Assignees
                .OrderBy(x => x.Id).FirstOrDefault();

            if (assignee == null && create)
            {
                assignee = new ActivityAssignee(this.Context);
                assignee.Activity = Activity;
                Activity.Assignees.Add(assignee);
            }

            return assignee;
        }

        public int? ActorId
        {
            get
            {
                ActivityAssignee assignee = GetFirstAssignee(false);
                return assignee == null ? (int?)null : assignee.ActorId;
            }
            set
            {
                // The new value is compared with the current getter result. Null or 0 means no
                // actor: no assignee is created and the first one, if any, is removed. Example:
                // with no assignees, setting 5 creates one with ActorId 5; setting 0 afterwards
                // removes it. Only the first assignee is ever changed or removed.
                if (ActorId != value)
                {
                    ActivityAssignee assignee = GetFirstAssignee(value.GetValueOrDefault() != 0);
                    if (assignee != null)
                    {
                        if (value.GetValueOrDefault() != 0)
                            assignee.ActorId = value.GetValueOrDefault();
                        else
                            Activity.Assignees.Remove(assignee);
                    }
                    NotifyPropertyChanged("ActorId");
                    NotifyPropertyChanged("ActorName");
                }
            }
        }

        public string ActorName
        {
            get
            {
                ActivityAssignee assignee = GetFirstAssignee(false);
                // Empty when there is no assignee or its actor is not loaded.
                return (assignee != null && assignee.Actor != null) ? assignee.Actor.DisplayName : "";
            }
        }

        protected override void AttachData()
        {
            // The base runs first, then the caches are refilled from the new activity; each is
            // refilled only when its matter or definition is loaded.
            base.AttachData();
            if (Data != null && Activity.Matter != null)
            {
                m_MatterNumber = Activity.Matter.Number;
                m_MatterLanguage = Activity.Matter.Language != null ? Activity.Matter.Language.Code : null;
            }
            if (Data != null &&  Activity.Definition != null)
                m_DefinitionCode = Activity.Definition.Code;
            m_defIsTPSTaxable = null;
            m_defIsTVQTaxable = null;
            // A null property name tells listeners that every property may have changed.
            this.NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Clearing the copy makes the Activity getter read Data again; without it the model
            // would keep serving the previous activity.
            m_Activity = null;
        }

       /// <summary>
       /// Activity content underlaying the model.
       /// We forbid setting the activity directly because the model need to be amended according to the new activy content.
       /// So use the Data propertyo
       /// </summary>
        internal Activity Activity
        {
            get
            {
                // If Data is not an Activity the field stays null and the cast is retried on each
                // read.
                if (m_Activity == null)
                {
                    m_Activity = Data as Activity;
                }

                return m_Activity;
            }
        }
    }

    public class ActivityCollectionModel : BusinessObjectCollectionModel<ActivityCollectionItemModel, Activity>
    {
        
        public ActivityCollectionModel(ActivityCollection activities) : base (activities)
        {
            InitializeCollection();
        }

        protected override ActivityCollectionItemModel CreateItem(Activity sourceItem)
        {
            return new ActivityCollectionItemModel(sourceItem);
        }

        /// <summary>
        /// The activity an item wraps, read through its Activity property.
        /// </summary>
        protected override OBVATO.Core.DataObjects.Activity GetSourceItem(ActivityCollectionItemModel item)
        {
            return item.Activity;
        }

        public override string Name
        {
            get { return "Activities"; }
        }

        /// <summary>
        /// Does nothing: items are given no parent link here.
        /// </summary>
        protected override void SetCollectionParent(ActivityCollectionItemModel item)
        {
        }

        public override string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            return base.GetCollectionErrorMsg(separator, errorLevel);
        }

        public decimal TotalAmount
        {
            get
            {
                // Null amounts count as zero: 10, null and 2.5 give 12.5; an empty collection
                // gives 0.
                return this.Sum(x => x.Amount ?? 0);
            }
        }
    }

    public class BOActivityModel : BusinessObjectModel
    {
        private Activity m_Activity;

        public BOActivityModel(OBVATO.Core.DataObjects.Activity activity) : base (activity)
        {
            
        }

        public string Description
        {
            get { return Activity.Description; }
        }

        public DateTime StartTime
        {
            get { return Activity.StartTime; }
                
        }

        public bool ContainNotes
        {
            get
            {
                // True as soon as the activity has at least one note.
                return Activity.Notes.Count > 0;
            }
        }

        protected override void AttachData()
        {
            base.AttachData();
            // Every property reads through the activity, so all are announced as changed.
            this.NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Cleared so the Activity getter reads the next attached Data instead of the old
            // activity.
            m_Activity = null;
        }

        /// <summary>
        /// Activity content underlaying the model.
        /// We forbid setting the activity directly because the model need to be amended according to the new activy content.
        /// So use the Data propertyo
        /// </summary>
        internal Activity Activity
        {
            get
            {
                if (m_Activity == null)
                {
                    m_Activity = Data as Activity;
                }

                return m_Activity;
            }
        }
    }
}
