/*
 * Provides the view model for editing a matter, wrapping a Matter as Data. A MatterModel and the
 * child views for intervenors, reference persons, child matters and notes are built lazily from
 * Data on first read. DetachData detaches and clears them so the next read rebuilds them for the
 * new data, and AttachData raises change notifications so bindings re-read them. ShowDialog picks
 * the title and icon from the matter's state and shows the view modally through the container
 * manager. Save and Cancel are enabled only while Data is dirty, and a closed matter, one with an
 * end date, is made read-only.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// JCEditMatterModel is the ViewModel for the MatterEditControl. 
    /// It contains the command the control may call and the data the control may bind to.
    /// </summary>
    /// <seealso cref="T:OBVATO.Core.UI.JCBusinessObjectModel" />
    public class JCEditMatterModel : JCBusinessObjectModel<Matter>, IJCToolbarMenu
    {
        #region field

        private bool m_IsReadOnly = false;
        /// <summary>
        /// When true, the corporate-book actor section is hidden whatever the matter type.
        /// </summary>
        private bool m_FromIncorporationContext;

        /// <summary>
        /// Loaded on the first read of Bureaux and kept for the life of the model.
        /// </summary>
        InfoBureauCollection m_Bureaux;

        IntervenorCollectionView m_IntervenorCollectionView;

        /// <summary>
        /// Built from Data on demand; the intervenor and reference-person views and several
        /// summaries read from it. DetachData disposes it.
        /// </summary>
        MatterModel m_MatterModel;

        ReferencePersonCollectionView m_ReferencePersonCollectionView;

        JCChildMatterCollectionModel m_ChildMatterCollectionModel;

        private JCNoteCollectionModel m_NoteCollectionModel;

        #endregion field

        public JCEditMatterModel(Matter matter, Context context, JCContainerManager ContainerManager = null) : base(context, matter, true, ContainerManager)
        {
            
        }

        #region method
        public bool ShowDialog()
        {
            
            // An existing matter gets the edit title. A new matter with a type gets the type name
            // appended, for example "Nouveau Dossier - " plus the type's text. A new matter
            // without a type leaves Title as it was.
            if (!Data.IsNew)
            {
                Title = "Édition du dossier";
            }
            else if(Data.IsNew && !Data.MatterTypeIsNull)
            {
                Title = "Nouveau Dossier - " + (Data.MatterTypeRef.Value)?.ToString();
            }
           
            // The default matter icon is used unless the type is corporate book or incorporation,
            // which use the ManageMatterTypeIcon style.
            System.Windows.Style managerpict = Singleton<JCCoreResource>.Instance.Dictionary["MatterIcon"] as System.Windows.Style;
            if (Data.MatterTypeSystemId == MatterTypeSystemIds.CorporateBook || Data.MatterTypeSystemId == MatterTypeSystemIds.Incorporation)
            {
                managerpict = Singleton<JCCoreResource>.Instance.Dictionary["ManageMatterTypeIcon"] as System.Windows.Style;
            }

            var window = new JCEmptyWindow()
            {
                JCIconPath = managerpict,
                SizeToContent = System.Windows.SizeToContent.Height
            };
            // The result of ShowModal is returned unchanged to the caller.
            return this.ContainerManager.ShowModal(window, Title, ControlView, this);
        }
        #endregion method

        #region properties
         
        public bool IsReadOnly
        {
            get
            {
                return m_IsReadOnly;
            }
            set
            {
                // Notification is raised on every assignment, even when the value does not change.
                m_IsReadOnly = value;
                NotifyPropertyChanged("IsReadOnly");
            }
        }

        public bool CorporateBookActorVisibility
        {
            get
            {
                // The incorporation context takes precedence: the section is hidden even for a
                // corporate-book matter.
                if (FromIncorporationContext)
                {
                    return false;
                }
                else if (this.Data != null && this.Data.MatterTypeSystemId == MatterTypeSystemIds.CorporateBook)
                {
                    return true;
                }
                return false;
            }
        }

        public bool FromIncorporationContext
        {
            get
            {
                return m_FromIncorporationContext;
            }
            set
            {
                m_FromIncorporationContext = value;
                // Only CorporateBookActorVisibility is notified, because it is the member shown
                // here that depends on this flag.
                NotifyPropertyChanged("CorporateBookActorVisibility");
            }
        }

        public InfoBureauCollection Bureaux
        {
            get
            {
                if (m_Bureaux == null)
                {
                    m_Bureaux = new InfoBureauCollection(Context);
                    // Only the default attributes and the identifier are queried for each bureau.
                    m_Bureaux.Query(new System.Enum[] { StandardAttributes.Default, InfoBureauAttributes.Identifiant});
                }
                return m_Bureaux;
            }
        }

        public bool ShowBureaux
        {
            get
            {
                // The bureau choice appears only when more than one bureau exists; reading this
                // property triggers the first load.
                return Bureaux.Count > 1;
            }
        }

        /// <summary>
        /// Gets the intervenor collection model.
        /// </summary>
        /// <value>
        /// The intervenor collection model.
        /// </value>

        public IntervenorCollectionView IntervenorCollectionView
        {

            get
            {
                if (m_IntervenorCollectionView == null)
                {
                    // The view takes the intervenor collection and type id from MatterModel and is
                    // flagged as legal from it, so it follows whichever MatterModel is current
                    // when first read.
                    m_IntervenorCollectionView = new IntervenorCollectionView(this.MatterModel.IntervenorCollectionModel, this.MatterModel.TypeSystemId, this.Context)
                    {
                        IsLegalMatter = this.MatterModel.IsLegalMatter
                    };
                }
                return m_IntervenorCollectionView;
            }
        }


        /// <summary>
        /// Gets the matter model.
        /// </summary>
        /// <value>
        /// The matter model.
        /// </value>
        private MatterModel MatterModel
        {
            get
            {
                if (m_MatterModel == null)
                {
                    // After DetachData clears this field, the next read builds a new model around
                    // whatever Data is then attached.
                    m_MatterModel = new MatterModel(Data); 
                }
                return m_MatterModel;
            }

        }

        /// <summary>
        /// Gets the reference person collection model.
        /// </summary>
        /// <value>
        /// The reference person collection model.
        /// </value>
        public ReferencePersonCollectionView ReferencePersonCollectionView
        {
            get
            {
                if (m_ReferencePersonCollectionView == null)
                {
                    m_ReferencePersonCollectionView = new ReferencePersonCollectionView(this.MatterModel.ReferencePersonCollectionModel, Context, null);
                }
                return m_ReferencePersonCollectionView;
            }

        }


        /// <summary>
        /// Delegates to MatterModel on each read, so it reflects the current model without caching
        /// here.
        /// </summary>
        public List<Intervenor> ReferencePersonGroupedByActor
        {
            get
            {
                return this.MatterModel.ReferencePersonGroupedByActor;
            }
        }


        /// <summary>
        /// Gets the child matter collection model.
        /// </summary>
        /// <value>
        /// The child matter collection model.
        /// </value>
        public JCChildMatterCollectionModel ChildMatterCollectionModel
        {
            get
            {
                if (m_ChildMatterCollectionModel == null)
                {

                    // Subscribing here means any change to the child list, such as an add, remove
                    // or replace, marks the matter dirty, which enables Save and Cancel.
                    m_ChildMatterCollectionModel = new JCChildMatterCollectionModel(Data.Childs, Context);
                    m_ChildMatterCollectionModel.CollectionChanged += m_ChildMatterCollectionModel_CollectionChanged;
                }
                return m_ChildMatterCollectionModel;

            }
            set
            {
                m_ChildMatterCollectionModel = value;
                NotifyPropertyChanged("ChildMatterCollectionModel");
            }
        }

        void m_ChildMatterCollectionModel_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Setting Data.IsDirty is what CanExecuteSave and CanExecuteCancel test.
            Data.IsDirty = true;
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
        }

        /// <summary>
        /// Gets the note collection model.
        /// </summary>
        /// <value>
        /// The note collection model.
        /// </value>
        public JCNoteCollectionModel NoteCollectionModel
        {
            get
            {

                // Without Data, the existing field is returned untouched.
                if (Data != null)
                {
                    if (m_NoteCollectionModel == null)
                    {
                        m_NoteCollectionModel = new JCNoteCollectionModel(Data.Notes, false, Context);
                        // The handler is bound to the Data present at creation; it is not rebuilt
                        // when only the notes collection is swapped below.
                        m_NoteCollectionModel.CSRHandler = new ValriRio.CSRHandler(Context, Data);
                    }
                    else if (!object.ReferenceEquals(m_NoteCollectionModel.Collection, Data.Notes))
                    {
                        // If Data now holds a different notes collection instance, the existing
                        // model is pointed at it rather than rebuilt.
                        m_NoteCollectionModel.Collection = Data.Notes;
                    }
                }
                return m_NoteCollectionModel;
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;

        public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                // Both toolbar lists start empty on first read; nothing in this model adds items
                // to them.
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem>();
                }
                return m_RightToolbarItems;
            }
        }
        public override string GetDataErrorMsg(int errorLevel = 0)
        {
            // An empty string means valid. Otherwise the MatterModel message for the requested
            // error level is returned.
            if (!this.MatterModel.IsValid())
            {
                return this.MatterModel.GetErrorMsg(errorLevel);
            }

            return string.Empty;
        }


        public Intervenor ERD
        {
            get
            {
                // Returns the first intervenor holding the matter-responsible role, or null when
                // there is none; ERC and Supplier follow the same pattern with their roles.
                return BTMatter.GetIntervenorFromMatterBySystemId(this.Data, new[] { IntervenorRoleSystemIds.MatterResponsible }).FirstOrDefault();
            }
        }

        public Intervenor ERC
        {
            get
            {
                return BTMatter.GetIntervenorFromMatterBySystemId(this.Data, new[] { IntervenorRoleSystemIds.ClientResponsible }).FirstOrDefault();
            }
        }

        public Intervenor Client
        {
            get
            {

                return BTIntervenor.GetClient(Data);
            }
        }

        public Intervenor Supplier
        {
            get
            {
                return BTMatter.GetIntervenorFromMatterBySystemId(this.Data, new[] { IntervenorRoleSystemIds.Supplier }).FirstOrDefault();
            }
        }


        public List<IntervenorCollectionItemModel> ReferencePersonSummaryCollection
        {
            get
            {
                // Client and supplier roles are excluded, and the list is rebuilt on every read.
                return this.MatterModel.ReferencePersonCollectionModel.Where(x => x.Role.SystemId != IntervenorRoleSystemIds.Client && x.Role.SystemId != IntervenorRoleSystemIds.Supplier).ToList();
            }
        }


        public string ClosedDate
        {
            get
            {
                if (Data.End.HasValue)
                {
                    // The date is formatted with the current culture's short date pattern; an open
                    // matter yields null.
                    return "Fermé le : " + Data.End.Value.ToShortDateString();
                }
                return null;
            }
        }

        public string ClosedExtraInfo
        {
            get
            {
                if (Data.End.HasValue)
                {
                    return BTMatter.GetClosingDescription(Data);
                }
                return null;
            }
        }
        #endregion

        #region  ICommand
        private System.Windows.Input.ICommand m_OpenItemCommand = null;

        public System.Windows.Input.ICommand OpenItemCommand
        {
            get
            {
                if (m_OpenItemCommand == null)
                {
                    m_OpenItemCommand = new RelayCommand(x => { this.ExecuteOpenItem(x); });
                }

                return m_OpenItemCommand;
            }
        }

        private void ExecuteOpenItem(object parameter)
        {
            // Only Actor parameters open an editor; any other parameter is ignored.
            if (parameter is Actor)
            {
               ActorHelper.EditActor((parameter as Actor).Id, this.Context);
            }
        }
        #endregion

        #region overriden methods

        /// <summary>
        /// Attaches the data.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();
            // These notifications make bindings re-read the lazy members so they are rebuilt for
            // the newly attached Data.
            NotifyPropertyChanged("NoteCollectionModel");      
            NotifyPropertyChanged("IntervenorMatterRelatedCollectionModel");
            NotifyPropertyChanged("ReferencePersonCollectionView");
            NotifyPropertyChanged("ReferencePersonGroupedByActor");
            NotifyPropertyChanged("Client");
            NotifyPropertyChanged("IntervenorCollectionView");
            NotifyPropertyChanged("ChildMatterCollectionModel");
            // A matter with an end date is treated as closed and opened read-only.
            this.IsReadOnly = Data.End.HasValue;
        }

        /// <summary>
        /// Detachs the data.
        /// </summary>
        public override void DetachData()
        {
            // Each view is detached and its field cleared so the next read rebuilds it. The views
            // built from MatterModel are released before MatterModel is disposed.
            base.DetachData();
            if (m_NoteCollectionModel != null)
            {
                m_NoteCollectionModel.DetachCollection();
                m_NoteCollectionModel = null;
            }

            if (m_IntervenorCollectionView!=null)
            {
                m_IntervenorCollectionView.DetachCollection();
                m_IntervenorCollectionView = null;
            }

            if (m_ReferencePersonCollectionView != null)
            {
                m_ReferencePersonCollectionView.DetachCollection();
                m_ReferencePersonCollectionView = null;
            }

            if (m_ChildMatterCollectionModel != null)
            {
                m_ChildMatterCollectionModel.DetachCollection();
                m_ChildMatterCollectionModel = null;
            }

            if(m_MatterModel!=null)
            {
                m_MatterModel.Dispose();
            }
            m_MatterModel = null;
        }

        /// <summary>
        /// Gets the default control.
        /// </summary>
        /// <returns></returns>
        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            // A new control is created on each call, with this model as its DataContext.
            MatterEditControl defaultControl = new MatterEditControl();
            defaultControl.DataContext = this;

            return defaultControl;
        }


        JCMatterPreviewControl m_PreviewControl;

        /// <summary>
        /// Gets the preview control.
        /// </summary>
        /// <value>
        /// The preview control.
        /// </value>
        public virtual System.Windows.FrameworkElement PreviewControl
        {
            get
            {
                if (this.Data != null)
                {
                    // The preview control is created once and reused, and its DataContext is
                    // reassigned on every read; without Data the property yields null.
                    if (m_PreviewControl == null)
                    {
                        m_PreviewControl = new JCMatterPreviewControl();
                    }
                    m_PreviewControl.DataContext = this;

                    return m_PreviewControl;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Determines whether this instance can execute save.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance can execute save; otherwise, <c>false</c>.
        /// </returns>
        protected override bool CanExecuteSave(object parameter)
        {
            // Both Save and Cancel depend only on the matter's dirty flag, which edits and
            // child-matter changes set.
            return Data != null && Data.IsDirty;
        }
        /// <summary>
        /// Determines whether this instance can execute cancel.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance can execute cancel; otherwise, <c>false</c>.
        /// </returns>
        protected override bool CanExecuteCancel(object parameter)
        {
            return Data != null && Data.IsDirty;
        }

        #endregion
    }
}
