/*
 * Edits one employee record in a modal window and exposes child views for colleagues, profiles, ID
 * numbers and classifications that the employee control binds to. Those child views are built
 * lazily from the EmployeeModel and re-pointed when the model swaps a collection. DetachModel
 * tears them down and clears the cached employee, so the getters rebuild them from whichever model
 * is attached next. Saving first warns about validation errors, then may create a login through
 * JCCreateLoginModel before the base save runs. PermissionManager checks decide read-only mode,
 * access changes and deletion, and the right toolbar holds the save and delete items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using System.Windows.Data;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Properties;
using OBVATO.Licensing.UI;
using OBVATO.Utilities;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Carte d'un employé dans la liste d'employés
    /// </summary>
    class EmployeeCardEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        #region Fields

        private bool? m_IsMultiBureau;
        private JCIdCollectionModel m_IdCollectionModel;
        private JCEmployeeSummaryControl m_PreviewControl;
        private ICommand m_EditActorCommand;
        private ICommand m_EditBureauCommand;
        private ICommand m_ChangePasswordCommand;
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        /// <summary>
        /// Cached cast of Model. DetachModel resets it so that a newly attached model is picked up
        /// on the next read.
        /// </summary>
        private EmployeeModel m_Employee;
        private InfoBureauCollection m_Bureaux;
        private ColleagueCollectionView m_Colleagues;
        private ClassificationItemLinkCollectionView m_ClassificationItemLinks;
        private RoleLinkCollectionView m_Profiles;
        /// <summary>
        /// Holds the answer to the profile-management check, computed once on the first read of
        /// IsModeConsultationOnly, so later permission changes are not seen by this view.
        /// </summary>
        private bool? m_IsModeConsultationOnly;
        #endregion

        #region Constructors

        public EmployeeCardEditView(EmployeeModel employee, Context context = null, JCContainerManager containerManager =  null) : base(employee, context, containerManager)
        {
            this.ModelUniqueTag = "JCEmployeeModel";
        }

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Sets the title from whether the model is new, builds an empty window whose status bar
        /// follows Model.TrackingInfo, and returns whatever the container manager's modal display
        /// returns.
        /// </summary>
        public bool ShowDialog()
        {
            if (this.Model.IsNew)
            {
                this.Title = "Nouvel employé";
            }
            else
            {
                this.Title = Employee.ActorDisplayName;
            }

            // Set before the control is shown, so the office tab is visible in this dialog.
            this.DisplayInfoBureau = true;
            var frmEmployee = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["SmallPersonIcon"] as Style
            };
            // The status bar is bound through the Model path rather than given a value, so it
            // refreshes whenever TrackingInfo raises a change, including after a save.
            Binding binding = new Binding();
            binding.Source = this;
            binding.Path = new PropertyPath("Model.TrackingInfo");
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(frmEmployee, JCCoreWindow.JCStatusBarProperty, binding);
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(frmEmployee, this.Title, this.ControlView, this);
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                // True means the user lacks access level 2 on AdminManageProfilFeature. The result
                // is cached on the first read.
                if (!this.m_IsModeConsultationOnly.HasValue)
                    this.m_IsModeConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.AdminManageProfilFeature, 2, this.Context);
                return this.m_IsModeConsultationOnly.Value;
            }
        }

        /// <summary>
        /// Liste de bureaux
        /// </summary>
        public InfoBureauCollection Bureaux
        {
            get
            {
                // Loaded once and queried only for the Id and Identifiant attributes, so other
                // office fields are not filled by this list.
                if (this.m_Bureaux == null)
                {
                    this.m_Bureaux = new InfoBureauCollection(Context);
                    this.m_Bureaux.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
                }

                return this.m_Bureaux;
            }
        }

        /// <summary>
        /// Collection de relations de collègues
        /// </summary>
        public ColleagueCollectionView Colleagues
        {
            get
            {
                // With a null Employee this returns the last cached view, or null before any was
                // built. If the employee's Colleagues collection was replaced, the existing view
                // is re-pointed instead of rebuilt, so bindings keep the same view object.
                if (this.Employee != null)
                {
                    if (this.m_Colleagues == null)
                        this.m_Colleagues = new ColleagueCollectionView(this.Employee.Colleagues, this.Context);
                    else if (this.m_Colleagues.Collection != this.Employee.Colleagues)
                        this.m_Colleagues.Collection = Employee.Colleagues;
                }
                return this.m_Colleagues;
            }
        }

        /// <summary>
        /// Indique si la base de données contient plus d'un bureau
        /// </summary>
        public bool IsMultiBureau
        {
            get
            {
                // Queried once per view. A later change in the number of offices is not reflected.
                if (!this.m_IsMultiBureau.HasValue)
                    this.m_IsMultiBureau = BTInfoBureau.IsMultiBureau(this.Context);
                return this.m_IsMultiBureau.Value;
            }
        }

        /// <summary>
        /// Indique si on affiche l'onglet du bureau où la personne travaille
        /// </summary>
        public bool DisplayInfoBureau { get; set; }

        /// <summary>
        /// Collection des profiles de l'employé
        /// </summary>
        public RoleLinkCollectionView Profiles
        {
            get
            {
                // Same pattern as Colleagues: built on first read, re-pointed when
                // Employee.Profiles is a different collection, and left untouched when Employee is
                // null.
                if (Employee != null)
                {
                    if (this.m_Profiles == null)
                        this.m_Profiles = new RoleLinkCollectionView(Employee.Profiles, this.Context);
                    else if (m_Profiles.Collection != Employee.Profiles)
                        this.m_Profiles.Collection = Employee.Profiles;
                }
                return this.m_Profiles;
            }
        }

        /// <summary>
        /// View model des IDs de l'employé
        /// </summary>
        public JCIdCollectionModel IdCollectionModel
        {
            get
            {
                if (Employee != null)
                {
                    // Built on first read and re-pointed when Employee.IdNumbers is replaced.
                    // Unlike the other child views, it takes no Context.
                    if (this.m_IdCollectionModel == null)
                        this.m_IdCollectionModel = new JCIdCollectionModel(Employee.IdNumbers);
                    else if (this.m_IdCollectionModel.Collection != Employee.IdNumbers)
                        this.m_IdCollectionModel.Collection = Employee.IdNumbers;
                }
                return this.m_IdCollectionModel;
            }
        }

        /// <summary>
        /// Collection des Classifications de l'employé
        /// </summary>
        public ClassificationItemLinkCollectionView ClassificationItemLinks
        {
            get
            {
                if (Employee != null)
                {
                    // Same lazy build and re-point pattern, using Employee.Classifications.
                    if (this.m_ClassificationItemLinks == null)
                        this.m_ClassificationItemLinks = new ClassificationItemLinkCollectionView(Employee.Classifications, this.Context);
                    else if (this.m_ClassificationItemLinks.Collection != Employee.Classifications)
                        this.m_ClassificationItemLinks.Collection = Employee.Classifications;
                }
                return this.m_ClassificationItemLinks;
            }
        }
        
        /// <summary>
        /// Indique si l'utilisateur peut changer les accès de l'employé
        /// </summary>
        public bool CanChangeAccess
        {
            get
            {
                // Evaluated on every read, unlike the cached IsModeConsultationOnly, although both
                // rest on the same level 2 check.
                return Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.AdminManageProfilFeature, 2, this.Context);
            }
        }
        /// <summary>
        /// Model de l'employé
        /// </summary>
        public EmployeeModel Employee
        {
            get
            {
                // If Model is not an EmployeeModel, the cast yields null and nothing is cached, so
                // the cast is retried on each read.
                if (this.m_Employee == null)
                    m_Employee = this.Model as EmployeeModel;
                return m_Employee;
            }
        }

        #endregion

        #region Public Override methods

        protected override void AttachModel()
        {
            base.AttachModel();
            // Passing null raises a change for every property, so bindings reread the child views,
            // which now rebuild for the newly attached model.
            this.NotifyPropertyChanged(null);
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            // Each child view is detached from its collection before its field is nulled. The next
            // getter call then builds a fresh view over the new model's collections.
            m_Employee = null;
            if(this.m_ClassificationItemLinks != null)
            {
                this.m_ClassificationItemLinks.DetachCollection();
                this.m_ClassificationItemLinks = null;
            }
            if (this.m_IdCollectionModel != null)
            {
                this.m_IdCollectionModel.DetachCollection();
                this.m_IdCollectionModel = null;
            }
            if(this.m_Profiles != null)
            {
                this.m_Profiles.DetachCollection();
                m_Profiles = null;
            }
            if(this.m_Colleagues != null)
            {
                this.m_Colleagues.DetachCollection();
                m_Colleagues = null;
            }
        }

        /// <summary>
        /// Dialog control of the View
        /// </summary>
        public FrameworkElement PreviewControl 
        { 
            get
            {
                // Created once and shares this view as DataContext, so it shows the same employee
                // data as the main control.
                if (m_PreviewControl == null)
                    m_PreviewControl = new JCEmployeeSummaryControl() { DataContext = this };
                return m_PreviewControl;
            }
        }
        /// <summary>
        /// Dialog's default control
        /// </summary>
        /// <returns></returns>
        protected override FrameworkElement GetDefaultControl()
        {
           // A new control is created on each call, each bound to this view.
           return new JCEmployeeControl() { DataContext = this };            
        }

        /// <summary>
        /// Display warning message if Employe is not valid on save button click
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool ExecuteSaveCommand(object parameter)
        {
            // The yes/no warning only appears when the employee is not valid; a valid employee
            // skips it and goes on to the login step and the base save.
            if (!this.Employee.IsValid())
            {
                // An empty error message skips the prompt and the save continues. Otherwise any
                // answer but Yes cancels the save and returns false.
                string errorMsg = Employee.GetErrorMsg();
                if (!string.IsNullOrEmpty(errorMsg) && JCMsgBox.ShowYesNo(errorMsg, MessageBoxYesNoAction.AnswerIsYes, "", System.Windows.MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return false;
            }

            bool result = true;
            // Only employees with access control and no password yet get the login creation step.
            // Example: a valid employee with HasAccessControl true and HasPasswordSet false runs
            // UpdateUser, and the base save happens only if UpdateUser returns true.
            if (Employee.HasAccessControl)
            {
                var userLogin = Employee.UserLogin;
                // Validity is checked again, so an invalid employee saved after answering Yes
                // skips login creation but still reaches the base save.
                if (this.Employee.IsValid() && !Employee.HasPasswordSet)
                {
                    result = new JCCreateLoginModel().UpdateUser(userLogin);
                }

            }
            if (result)
                result = base.ExecuteSaveCommand(parameter);

            return result;
        }

        /// <summary>
        /// Can execute delete command
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool CanExecuteDeleteCommand(object parameter)
        {
            // Deletion needs the base condition plus access level 4 on both the profile-management
            // and the employee-management features. If any one of the three fails, the delete
            // command is disabled.
            return base.CanExecuteDeleteCommand(parameter) && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.AdminManageProfilFeature, 4, this.Context) &&
                                                              Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.AdminGestionEmployeeFeature, 4, this.Context);        
        }

        #endregion

        #region Public Commands

        public ICommand EditActorCommand
        {
            get
            {
                // Created once and reused. It has no can-execute condition, so the null and zero
                // checks happen inside the handler.
                if (this.m_EditActorCommand == null)
                    this.m_EditActorCommand = new RelayCommand((x) => { ExecuteEditActorCommand(); });
                return this.m_EditActorCommand;
            }
        }

        /// <summary>
        /// Launches the actor edit window
        /// </summary>
        private void ExecuteEditActorCommand()
        {
            // Skips a null employee or an ActorId of 0.
            if (this.Employee != null && Employee.ActorId != 0)
            {
                ActorHelper.EditActor(Employee.ActorId, this.Context);
            }
        }
        /// <summary>
        /// Launches the info bureau edit window
        /// </summary>
        public ICommand EditBureauCommand
        {
            get
            {
                if (this.m_EditBureauCommand == null)
                    this.m_EditBureauCommand = new RelayCommand((x) => { ExecuteEditBureauCommand(); });
                return this.m_EditBureauCommand;
            }
        }

        private void ExecuteEditBureauCommand()
        {
            // An InfoBureauId of 0 opens nothing, and so does a null result from the creator.
            if (Employee.InfoBureauId != 0)
            {
                var infoBureau = Singleton<InfoBureauCreator>.Instance.Create(Employee.InfoBureauId, this.Context);
                if (infoBureau != null)
                {
                    var newContainer = new JCInfoBureauEditView(new InfoBureauModel(infoBureau), this.Context);
                    newContainer.ShowDialog();
                    // Model is set to null once the modal dialog returns, ending the office view's
                    // use of that model.
                    newContainer.Model = null;
                }
            }
        }

        public ICommand ChangePasswordCommand
        {
            get
            {
                // Disabled in read-only mode. Because IsModeConsultationOnly is cached, this state
                // stays fixed for the life of the view.
                if (m_ChangePasswordCommand == null)
                    m_ChangePasswordCommand = new RelayCommand((x) => { ExecuteChangePasswordCommand(); }, (x) => { return !IsModeConsultationOnly; });
                return this.m_ChangePasswordCommand;
            }
        }

        /// <summary>
        /// Avant tout, il faut que l’employé existe pour pouvoir mettre un mot de passe à son compte utilisateur.
        /// 
        /// Quand on met un mot de passe, on doit voir la boîte de dialogue suivante (basée sur la fiche d’utilisateur).
        /// 
        /// -Si la personne est déjà membre, on n’a pas à entrer le mot de passe (pas de « Mot de passe actuel » pour les membres).
        /// -Dans le cas d’une personne qui n’a pas de mot de passe, elle peut en avoir un nouveau, mais on ne lui fait pas ressaisir le mot de passe (pas de « Confirmation » pour les non membres).
        /// </summary>
        private void ExecuteChangePasswordCommand()
        {
            // Does nothing without access control. An employee without a password, or whose login
            // is not the current user's, goes through JCCreateLoginModel and takes its NewLogin.
            // Only the current user's own login uses the change-password dialog.
            if (Employee.HasAccessControl)
            {
                var userLogin = Employee.UserLogin;

                if (!Employee.HasPasswordSet) // LES CAS D'UTILISATEUR SANS MDP 
                {
                    var changeCreateUserPassword = new JCCreateLoginModel();
                    changeCreateUserPassword.UpdateUser(userLogin);
                    // Employee.UserLogin is set to NewLogin whatever UpdateUser returned.
                    Employee.UserLogin = changeCreateUserPassword.NewLogin;                 
                }
                else // LES CAS D'UTILISATEUR AVEC MDP 
                {
                    if (userLogin.Id == this.Context.CurrentLoginId)
                    {
                        //Uniquement la personne peut modifier son propre mot de passe
                        var changePasswordModel = new JCChangePasswordModel(userLogin);
                        changePasswordModel.ChangePassword();
                    }
                    else
                    {
                        JCCreateLoginModel changeCreateUserPassword = new JCCreateLoginModel();
                        changeCreateUserPassword.UpdateUser(userLogin);
                        Employee.UserLogin = changeCreateUserPassword.NewLogin;
                    }
                }
            }
        }
        #endregion

        #region IJCToolbarMenu Membres

        public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get 
            {
                // Starts empty. This view adds no left-side items.
                if (m_LeftToolbarItems == null)
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                return m_LeftToolbarItems;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get 
            {
                // Built once, with save first and delete second. That order is the order the
                // toolbar shows them in.
                if (m_RightToolbarItems == null)
                {
                    this.m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    this.m_RightToolbarItems.Add(this.GetSaveToolbarItemModel());
                    this.m_RightToolbarItems.Add(this.GetDeleteToolbarItemModel());
                }
                return m_RightToolbarItems;
            }
        }

        #endregion
    }
}
