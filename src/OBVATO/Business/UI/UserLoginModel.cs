using System.Windows;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Properties;
using OBVATO.Licensing.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// View model for a user login, with its role links and a password command; it supplies no
    /// default control.
    /// </summary>
    class UserLoginModel : JCBusinessObjectModel<UserLogin>
    {
        #region Field

        private RoleLinkCollectionModel m_RoleLinkCollectionModel;
        private ICommand m_ChangePasswordCommand;
        
        #endregion

        #region Constructor
        public UserLoginModel(UserLogin userlogin, JCContainerManager containerManager = null) : base(userlogin.Context, userlogin) { }
        #endregion

        #region Protected methods

        protected override void AttachData()
        {
            base.AttachData();
        }

        protected override void ExecuteCancel(object parameter)
        {
            base.ExecuteCancel(parameter);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return null;
        }

        #endregion

        #region Public properties
        /// <summary>
        /// View model de la liste de rôles liés à un utilisateur 
        /// </summary>
        public RoleLinkCollectionModel RoleLinkCollectionModel
        {
            get
            {
                // Built lazily over Data.RoleLinks; the false argument is passed on to the
                // collection model's constructor.
                if (this.m_RoleLinkCollectionModel == null)
                    this.m_RoleLinkCollectionModel = new RoleLinkCollectionModel(Data.RoleLinks, false);
                return m_RoleLinkCollectionModel;
            }
            set
            {
                if (this.m_RoleLinkCollectionModel != value)
                {
                    this.m_RoleLinkCollectionModel = value;
                    this.NotifyPropertyChanged("RoleLinkCollectionModel");
                }
            }
        }

        #endregion
       
        #region Public commands

        public ICommand ChangePasswordCommand
        {
            get
            {
                if (m_ChangePasswordCommand == null)
                    m_ChangePasswordCommand = new NamedRelayCommand("", ExecuteChangePasswordCommand, CanExecuteChangePasswordCommand);
                return this.m_ChangePasswordCommand;
            }
        }

        /// <summary>
        /// Avant tout, il faut que l’employé existe pour pouvoir mettre un mot de passe à son compte utilisateur.
        /// 
        /// Quand on met un mot de passe, on doit voir la boîte de dialogue suivante (basée sur la fiche d’utilisateur).
        /// -Si la personne est déjà membre, on n’a pas à entrer le mot de passe (pas de « Mot de passe actuel » pour les membres).
        /// -Dans le cas d’une personne qui n’a pas de mot de passe, elle peut en avoir un nouveau, mais on ne lui fait pas ressaisir le mot de passe (pas de « Confirmation »).
        /// </summary>
        private void ExecuteChangePasswordCommand(object parameter)
        {
            // A login not yet saved gets created; an existing one follows the same own-user versus
            // other-user rule as the employee card.
            if (Data.IsNew)
            {
                //Ajoute le login
                var createLoginModel = new JCCreateLoginModel();
                createLoginModel.UpdateUser(Data);
            }
            else
            {
                if (Data.Id == Context.CurrentLoginId)
                {
                    //Uniquement la personne peut modifier son propre mot de passe
                    var changePasswordModel = new JCChangePasswordModel(Data);
                    changePasswordModel.ChangePassword();
                }
                else
                {
                    var createLoginModel = new JCCreateLoginModel();
                    createLoginModel.UpdateUser(Data);
                }
            }
        }

        private bool CanExecuteChangePasswordCommand(object parameter)
        {
            return true;
        }
        #endregion
    }
}
