/*
 * Provides the editing view for employee matters on top of the general matter editor. It exposes
 * lazily built collection views over the model's colleagues, fees and stenography entries, the
 * model's default activity assignees, and two role lists read from classification definitions.
 * Each collection accessor creates its view on first use and rebinds it when the model holds a
 * different collection instance. Change events from these collections mark the model's tracker
 * dirty and refresh every binding. DetachModel drops the cached views and the cast model so the
 * next access rebuilds them against the newly attached model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Works on the base Model cast to EmployeeMatterModel; the collection accessors below assume
    /// that cast succeeds.
    /// </summary>
    public class EmployeeMatterEditView : MatterEditView
    {
        /// <summary>
        /// Holds the model's own collection rather than a wrapping view, so it is compared by
        /// reference on each access.
        /// </summary>
        private DefaultActivityAssigneeCollectionModel m_DefaultActivityAssignees;
        /// <summary>
        /// The role lists are loaded once per view instance and DetachModel does not clear them.
        /// </summary>
        private List<ClassificationItem> m_IntervenorRoles;
        private List<ClassificationItem> m_ColleguesRoles;
        private ColleagueCollectionView m_Colleagues;
        private TarifCollectionView m_Tarifs;
        private StenographyCollectionView m_Stenographys;
        /// <summary>
        /// Cached result of casting Model; DetachModel resets it to null so the next access casts
        /// the new model again.
        /// </summary>
        private EmployeeMatterModel m_EmployeeMatterModel;

        /// <summary>
        /// The context and container manager are optional and are passed to the base editor
        /// unchanged.
        /// </summary>
        public EmployeeMatterEditView(EmployeeMatterModel matterModel, Context context = null, JCContainerManager containerManager = null) : base(matterModel, context, containerManager)
        {
        }

        public ColleagueCollectionView Colleagues
        {
            get
            {
                if (m_Colleagues == null)
                {
                    // The view shares the view's Context, and both of its events route to handlers
                    // that set the dirty flag.
                    m_Colleagues = new ColleagueCollectionView(this.EmployeeMatterModel.Colleagues, this.Context);
                    m_Colleagues.CollectionPropertyChanged += m_EmployeeModel_PropertyChanged;
                    m_Colleagues.CollectionItemModified += m_Stenographys_CollectionItemModified;
                }
                else if (m_Colleagues.Collection != this.EmployeeMatterModel.Colleagues)
                {
                    // Handlers are removed before rebinding and then added back, so a rebinding
                    // never leaves a second subscription on the same view.
                    m_Colleagues.CollectionPropertyChanged -= m_EmployeeModel_PropertyChanged;
                    m_Colleagues.CollectionItemModified -= m_Stenographys_CollectionItemModified;
                    m_Colleagues.Collection = this.EmployeeMatterModel.Colleagues;
                    m_Colleagues.CollectionPropertyChanged += m_EmployeeModel_PropertyChanged;
                    m_Colleagues.CollectionItemModified += m_Stenographys_CollectionItemModified;
                }

                return m_Colleagues;
            }
        }

        public TarifCollectionView Tarifs
        {
            get
            {
                if (m_Tarifs == null)
                {
                    // Wraps the model's EmployeeFees collection, following the same
                    // create-or-rebind pattern as Colleagues.
                    m_Tarifs = new TarifCollectionView(this.EmployeeMatterModel.EmployeeFees, this.Context);
                    m_Tarifs.CollectionPropertyChanged += m_EmployeeModel_PropertyChanged;
                    m_Tarifs.CollectionItemModified += m_Stenographys_CollectionItemModified;
                }
                else if (m_Tarifs.Collection != this.EmployeeMatterModel.EmployeeFees)
                {
                    m_Tarifs.CollectionPropertyChanged -= m_EmployeeModel_PropertyChanged;
                    m_Tarifs.CollectionItemModified -= m_Stenographys_CollectionItemModified;
                    m_Tarifs.Collection = this.EmployeeMatterModel.EmployeeFees;
                    m_Tarifs.CollectionPropertyChanged += m_EmployeeModel_PropertyChanged;
                    m_Tarifs.CollectionItemModified += m_Stenographys_CollectionItemModified;
                }

                return m_Tarifs;
            }
        }

        public StenographyCollectionView Stenographys
        {
            get
            {
                if (m_Stenographys == null)
                {
                    // Unlike the other views, this one also receives the model's EmployeeActorId
                    // when it is created; a rebinding swaps only the collection.
                    m_Stenographys = new StenographyCollectionView(this.EmployeeMatterModel.Stenographys, this.EmployeeMatterModel.EmployeeActorId, this.Context);
                    m_Stenographys.CollectionPropertyChanged += m_EmployeeModel_PropertyChanged;
                    m_Stenographys.CollectionItemModified += m_Stenographys_CollectionItemModified;
                }
                else if (m_Stenographys.Collection != this.EmployeeMatterModel.Stenographys)
                {
                    m_Stenographys.CollectionPropertyChanged -= m_EmployeeModel_PropertyChanged;
                    m_Stenographys.CollectionItemModified -= m_Stenographys_CollectionItemModified;
                    m_Stenographys.Collection = this.EmployeeMatterModel.Stenographys;
                    m_Stenographys.CollectionPropertyChanged += m_EmployeeModel_PropertyChanged;
                    m_Stenographys.CollectionItemModified += m_Stenographys_CollectionItemModified;
                }

                return m_Stenographys;
            }
        }

        public DefaultActivityAssigneeCollectionModel DefaultActivityAssignees
        {
            get
            {
                if (m_DefaultActivityAssignees == null)
                {
                    // Only item modifications are observed here; this collection type is given no
                    // property-changed handler.
                    m_DefaultActivityAssignees = this.EmployeeMatterModel.DefaultActivityAssignees;
                    m_DefaultActivityAssignees.CollectionItemModified += m_Stenographys_CollectionItemModified;
                }
                else if (m_DefaultActivityAssignees != this.EmployeeMatterModel.DefaultActivityAssignees)
                {
                    m_DefaultActivityAssignees.CollectionItemModified -= m_Stenographys_CollectionItemModified;
                    m_DefaultActivityAssignees = this.EmployeeMatterModel.DefaultActivityAssignees;
                    m_DefaultActivityAssignees.CollectionItemModified += m_Stenographys_CollectionItemModified;
                }

                return m_DefaultActivityAssignees;
            }
        }

        public List<ClassificationItem> IntervenorRoles
        {
            get
            {
                // Built on first read; later reads return the same list even if the classification
                // data changes.
                if (m_IntervenorRoles == null)
                {
                    List<ClassificationItem> vItemSet = new List<ClassificationItem>();

                    ClassificationDef vClassificationDef = new ClassificationDef(this.Context);
                    // Loads the classification definition whose system id is the intervenor role
                    // system, using the equivalence codes entity.
                    vClassificationDef.Load(new Criterion(ListEntity.EquivalenceCodes, ClassificationDefAttributes.SystemId, ClassificationSystemIds.IntervenorRole));

                    // When the definition has no items the list stays empty, but it is still
                    // cached, so the load is not retried.
                    if (vClassificationDef.Items.Count > 0)
                    {
                        // Flattens the item hierarchy, keeps only selectable items and sorts them
                        // by PathValue; for example, path values B and A.1 come out as A.1 then B.
                        vItemSet.AddRange(from x in vClassificationDef.Items.GetFlatDictionaryItems() select x.Value into x where x.IsSelectable select x into x orderby x.PathValue select x);
                    }

                    m_IntervenorRoles = vItemSet;
                }

                return m_IntervenorRoles;
            }
        }
 
        public List<ClassificationItem> ColleguesRoles
        {
            get
            {
                if (m_ColleguesRoles == null)
                {
                    List<ClassificationItem> vItemSet = new List<ClassificationItem>();

                    ClassificationDef vClassificationDef = new ClassificationDef(this.Context);
                    // Same loading and filtering as IntervenorRoles, but for the colleague role
                    // classification system.
                    vClassificationDef.Load(new Criterion(ListEntity.EquivalenceCodes, ClassificationDefAttributes.SystemId, ClassificationSystemIds.ColleagueRole));

                    if (vClassificationDef.Items.Count > 0)
                    {
                        vItemSet.AddRange(from x in vClassificationDef.Items.GetFlatDictionaryItems() select x.Value into x where x.IsSelectable select x into x orderby x.PathValue select x);
                    }

                    m_ColleguesRoles = vItemSet;
                }

                return m_ColleguesRoles;
            }
        }

        protected override void AttachModel()
        {
            base.AttachModel();
            // Passing null as the property name asks listeners to re-read all properties, so
            // bindings pick up the newly attached model.
            this.NotifyPropertyChanged(null);
        }

        private void m_EmployeeModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change inside the colleague, fee or stenography views marks the whole
            // matter as unsaved.
            this.EmployeeMatterModel.Data.Tracker.IsDirty = true;
            this.NotifyPropertyChanged(null);
        }

        private void m_Stenographys_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            // Shared by all four collections for item edits; besides the dirty flag it raises the
            // same refresh of all properties.
            this.EmployeeMatterModel.Data.Tracker.IsDirty = true;
            this.NotifyPropertyChanged(null);
        }

        protected override void DetachModel()
        {
            // Each cached view is detached and nulled so the getters above build fresh ones for
            // the next model.
            base.DetachModel();

            if (m_Colleagues != null)
            {
                m_Colleagues.DetachCollection();
                m_Colleagues = null;
            }

            if (m_Tarifs != null)
            {
                m_Tarifs.CollectionPropertyChanged -= m_EmployeeModel_PropertyChanged;
                m_Tarifs.CollectionItemModified -= m_Stenographys_CollectionItemModified;
                // Handlers are removed before detaching so this view no longer writes to the old
                // model's tracker.
                m_Tarifs.DetachCollection();
                m_Tarifs = null;
            }

            if (m_Stenographys != null)
            {
                m_Stenographys.CollectionPropertyChanged -= m_EmployeeModel_PropertyChanged;
                m_Stenographys.CollectionItemModified -= m_Stenographys_CollectionItemModified;
                m_Stenographys.DetachCollection();
                m_Stenographys = null;
            }

            if (m_DefaultActivityAssignees != null)
            {
                m_DefaultActivityAssignees.CollectionItemModified -= m_Stenographys_CollectionItemModified;
                // Only the subscription is removed; the collection belongs to the model and is not
                // detached here.
                m_DefaultActivityAssignees = null;
            }

            m_EmployeeMatterModel = null;
        }

        protected EmployeeMatterModel EmployeeMatterModel
        {
            get
            {
                if (m_EmployeeMatterModel == null)
                {
                    // The as cast yields null when Model is not an EmployeeMatterModel, and the
                    // null result is not cached, so the cast is retried on the next read.
                    m_EmployeeMatterModel = this.Model as EmployeeMatterModel;
                }

                return m_EmployeeMatterModel;
            }
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            // The base save reports success; only on success is the cancel command run.
            bool vSaved = base.ExecuteSaveCommand(parameter);

            // After Save close & open same mnatter for appereance refresh 
            if (vSaved)
            {
                this.ExecuteCancelCommand(parameter);
            }
            // The base result is returned unchanged whether or not the cancel step ran.
            return vSaved;
        }
    }
}
