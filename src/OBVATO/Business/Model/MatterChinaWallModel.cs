/*
 * Edits a matter's restriction state and its list of authorized people. Matter.AuthorizedPeople is
 * split into three separate collection models: system-defined entries, user-defined authorizations
 * and user-defined exclusions. ChinaAuthorisationManageByExclusion decides which user list Save
 * writes back. Save rebuilds the matter's user-defined entries from that list and then sets the
 * wall, removes it or just saves the matter, comparing the restriction state captured in
 * AttachData with the current one. DetachData clears all lazy caches so they rebuild from the next
 * attached matter.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Utility;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class MatterChinaWallModel : BusinessObjectModel
    {
        #region Fields

        private AuthorizedPersonCollectionModel m_AuthorizedPersonCollectionModel;
        private AuthorizedPersonCollectionModel m_AuthorizedByUserCollectionModel;
        private AuthorizedPersonCollectionModel m_ExcludedByUserCollectionModel;
        /// <summary>
        /// Not stored on the matter. AttachData sets it to true when any user-defined exclusion
        /// exists, and Save uses it to choose which user list to persist.
        /// </summary>
        private bool m_ChinaAuthorisationManageByExclusion;
        private NoteModel m_NoteModel;
        private Matter m_Matter;
        private BaseMetaData m_MetaData;
        private List<BOActivityModel> m_ChinaWallActivities;
        /// <summary>
        /// IsRestricted as it was when the data was attached. Save compares it with the current
        /// value to detect a transition.
        /// </summary>
        private bool m_WasRestricted;

        #endregion Fields

        #region Constructor

        public MatterChinaWallModel(Matter matter)
            : base(matter)
        {
        }

        #endregion Constructor

        #region Properties

        #region Overrides for validation

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Registered under the mode property's name, so an empty exclusion list is reported
            // against the mode switch.
            ValidationManager.Register("ChinaAuthorisationManageByExclusion", ValidatePersonsExclusion);
        }

        protected void ValidatePersonsExclusion(ValidationResult result)
        {
            // Only exclusion mode requires a non-empty list. Authorization mode accepts an empty
            // user list.
            if (ChinaAuthorisationManageByExclusion && !ExcludedByUserCollectionModel.Any())
            {
                result.ErrorMessage = ModelStrings.ChinaWallExcludePersonEmpty;
            }
        }

        #endregion Overrides for validation

        #region Overrides

        public override Status Save()
        {
            if (Data != null)
            {
                Status status = Status.Undefined;

                // Only user-defined entries are removed, and system-defined ones stay. ToList
                // copies them first so the removal loop does not change the collection it is
                // enumerating.
                var todelete = Matter.AuthorizedPeople.Where(x => x.IsUserDefined).ToList();
                foreach (var matterActor in todelete)
                {
                    Matter.AuthorizedPeople.Remove(matterActor);
                }

                // Only the active mode's list is written back, and edits in the other list are
                // dropped. For example, exclusion mode with 2 excluded and 3 authorized items
                // saves just 2 exclusion entries.
                if (ChinaAuthorisationManageByExclusion)
                {
                    foreach (var model in ExcludedByUserCollectionModel)
                    {
                        // New entries are built from each item's ActorId; the item's own data
                        // object is not reused.
                        Matter.AuthorizedPeople.Add(new AuthorizedMatterActor(Context) { IsUserDefined = true, IsExclusion = true, ActorId = model.ActorId });
                    }
                }
                else
                {
                    foreach (var model in AuthorizedByUserCollectionModel)
                    {
                        Matter.AuthorizedPeople.Add(new AuthorizedMatterActor(Context) { IsUserDefined = true, IsExclusion = false, ActorId = model.ActorId });
                    }
                }

                //On appel l'activity uniquement si il n'etait pas restricted et qu'on veut le restricted
                if (!m_WasRestricted && IsRestricted)
                {
                    // The note entered in NoteModel goes with the transition.
                    status = BTMatter.SetChinaWall(Matter, NoteModel.Note);
                }
                else if (m_WasRestricted && !IsRestricted)
                {
                    //Remove
                    status = BTMatter.RemoveChinaWall(Matter, NoteModel.Note);
                }
                else
                {
                    // With no change in restriction, the rebuilt AuthorizedPeople is persisted by
                    // a plain matter save.
                    status = Matter.Save();
                }

                return status;
            }

            // A model with no attached data cannot be saved.
            return Status.Error;
        }

        #endregion Overrides

        #region Public Methods

        public Matter GetMatter()
        {
            return Matter;
        }

        #endregion Public Methods

        #region Matter Data

        public string Number
        {
            get
            {
                return Matter.Number;
            }
            set
            {
                if (Matter.Number != value)
                {
                    Matter.Number = value;
                    NotifyPropertyChanged("Number");
                }
            }
        }

        public string Description
        {
            get
            {
                return Matter.Description;
            }
            set
            {
                if (Matter.Description != value)
                {
                    Matter.Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        public AuthorizedPersonCollectionModel AuthorizedPersonCollectionModel
        {
            get
            {
                // Holds only the non-user-defined entries, in a separate collection, so edits to
                // it do not touch Matter.AuthorizedPeople directly.
                if (m_AuthorizedPersonCollectionModel == null)
                {
                    AuthorizedMatterActorCollection collection = new AuthorizedMatterActorCollection(Context);
                    collection.AddRange(Matter.AuthorizedPeople.Where(x => !x.IsUserDefined));
                    // Cleared after loading so the copied entries start with no recorded changes.
                    collection.Tracker.Clear();

                    m_AuthorizedPersonCollectionModel = new AuthorizedPersonCollectionModel(collection);
                }
                return m_AuthorizedPersonCollectionModel;
            }
        }

        public AuthorizedPersonCollectionModel AuthorizedByUserCollectionModel
        {
            get
            {
                if (m_AuthorizedByUserCollectionModel == null)
                {
                    AuthorizedMatterActorCollection collection = new AuthorizedMatterActorCollection(Context);
                    collection.AddRange(Matter.AuthorizedPeople.Where(x => x.IsUserDefined && !x.IsExclusion));
                    collection.Tracker.Clear();

                    m_AuthorizedByUserCollectionModel = new AuthorizedPersonCollectionModel(collection);
                    // The user lists are detached copies, so any change to them marks the matter
                    // dirty by hand; Save later copies them into the matter. The system-defined
                    // list has no such hook.
                    collection.CollectionChanged += (x, y) =>
                        {
                            Data.Tracker.IsDirty = true;
                            NotifyPropertyChanged("IsDirty");
                        };
                }
                return m_AuthorizedByUserCollectionModel;
            }
        }

        public AuthorizedPersonCollectionModel ExcludedByUserCollectionModel
        {
            get
            {
                if (m_ExcludedByUserCollectionModel == null)
                {
                    AuthorizedMatterActorCollection collection = new AuthorizedMatterActorCollection(Context);
                    collection.AddRange(Matter.AuthorizedPeople.Where(x => x.IsUserDefined && x.IsExclusion));
                    collection.Tracker.Clear();

                    m_ExcludedByUserCollectionModel = new AuthorizedPersonCollectionModel(collection);
                    collection.CollectionChanged += (x, y) =>
                        {
                            Data.Tracker.IsDirty = true;
                            NotifyPropertyChanged("IsDirty");
                        };
                }
                return m_ExcludedByUserCollectionModel;
            }
        }

        public bool ChinaAuthorisationManageByExclusion
        {
            get
            {
                return m_ChinaAuthorisationManageByExclusion;
            }
            set
            {
                if (m_ChinaAuthorisationManageByExclusion != value)
                {
                    m_ChinaAuthorisationManageByExclusion = value;
                    NotifyPropertyChanged("ChinaAuthorisationManageByExclusion");
                }
            }
        }

        /// <summary>
        /// Returns the actor ids of active employees who are not already in the system-defined
        /// list. For example, if that list holds actors 5 and 9, those two ids are left out. The
        /// user-defined lists are not checked.
        /// </summary>
        public IEnumerable<int> GetAuthorisationAllowedActor()
        {
            Criteria employeecriteria = new Criteria();
            employeecriteria.Add(new Criterion(BusinessEntity.Employee, LifetimeAttributes.IsActive, null, Criterion.Operators.Equal, null), Criteria.LogicalOperartors.And);
            employeecriteria.Add(new Criterion(BusinessEntity.Employee, EmployeeAttributes.ActorId, AuthorizedPersonCollectionModel.Select(x => x.ActorId).ToArray(), Criterion.Operators.NoIn, null), Criteria.LogicalOperartors.And);
            EmployeeCollection employees = new EmployeeCollection(Context);
            return employees.GetIds(EmployeeAttributes.ActorId, employeecriteria, true);
        }

        #endregion Matter Data

        #region Restriction information

        public NoteModel NoteModel
        {
            get
            {
                if (m_NoteModel == null)
                {
                    // A blank note in the current context. Save passes its Note to SetChinaWall or
                    // RemoveChinaWall.
                    m_NoteModel = new NoteModel(new Note(Context));
                }
                return m_NoteModel;
            }
        }

        public List<BOActivityModel> ChinaWallActivities
        {
            get
            {
                if (m_ChinaWallActivities == null)
                {
                    // Loaded once for the attached matter and kept until DetachData clears it.
                    m_ChinaWallActivities = BTMatter.GetChinaWallActivities(Matter.Id, Context).Select<Activity, BOActivityModel>(x => new BOActivityModel(x)).ToList();
                }
                return m_ChinaWallActivities;
            }
        }

        public bool IsRestricted
        {
            get
            {
                return Matter.IsRestricted;
            }
            set
            {
                if (Matter.IsRestricted != value)
                {
                    Matter.IsRestricted = value;
                    NotifyPropertyChanged("IsRestricted");
                }
            }
        }

        /// <summary>
        /// Returns the snapshot taken at attach time, not the matter's current value.
        /// </summary>
        public bool WasRestricteed
        {
            get
            {
                return m_WasRestricted;
            }
        }

        #endregion Restriction information

        #endregion Properties

        #region Protected Properties

        protected Matter Matter
        {
            get
            {
                if (m_Matter == null)
                {
                    m_Matter = Data as Matter;
                }
                return m_Matter;
            }
        }

        protected BaseMetaData MetaData
        {
            get
            {
                // Stays null while the matter has no type metadata, and the lookup is retried on
                // each read until it succeeds.
                if (m_MetaData == null && Matter.MatterTypeMetaData != null)
                {
                    m_MetaData = Matter.MatterTypeMetaData.MetaDataObject;
                }
                return m_MetaData;
            }
        }

        #endregion Protected Properties

        #region Protected Methods

        protected override void AttachData()
        {
            base.AttachData();
            // Both values are captured before the property-change notice, so listeners read a
            // consistent state.
            m_WasRestricted = Matter.IsRestricted;
            m_ChinaAuthorisationManageByExclusion = Matter.AuthorizedPeople.Any(x => x.IsUserDefined && x.IsExclusion);
            // A null property name tells INotifyPropertyChanged listeners that every property may
            // have changed.
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            // The lazy properties rebuild from the next attached matter. The restriction snapshot
            // and mode flag are not reset here because AttachData sets them again.
            m_AuthorizedPersonCollectionModel = null;
            m_AuthorizedByUserCollectionModel = null;
            m_ExcludedByUserCollectionModel = null;
            m_NoteModel = null;
            m_ChinaWallActivities = null;
            m_Matter = null;
            m_MetaData = null;
        }

        protected override void PreloadData()
        {
            var matter = Matter;
            // Loads the actors of all authorized entries in one call, with the listed attributes,
            // and assigns them back. This way each entry's Actor is already set when the item
            // models read names.
            ActorCollection authorizedActors = matter.AuthorizedPeople.LoadRelatedActors(new Enum[] { StandardAttributes.Name, ActorAttributes.TypeId, LifetimeAttributes.IsActive, PhysicalActorAttributes.IsActive, PhysicalActorAttributes.IsDeceased, MoralActorAttributes.IsActive, MoralActorAttributes.IsDissolved });
            matter.AuthorizedPeople.AssignActors(authorizedActors);
        }
        #endregion Protected Methods
    }
}
