using OBVATO.Business.UI.ValriRio;
using OBVATO.Business.UI.FinanceEdit;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;
using System.Collections.ObjectModel;
using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DAO;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// JCEditableView pour les modèles de transactions de type check
    /// </summary>
    public class CheckPrintTemplateEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        /// <summary>
        /// Created lazily by the CSRHandler getter on first read, so it is never null when read
        /// through the property unless a caller assigns null.
        /// </summary>
        private ICSRHandler m_CSRHandler;

        private System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        private System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        /// <param name="template">Le modèle de chèque</param>
        /// <param name="context">le contexte</param>
        /// <param name="containerManager">gestionnaire de conteneur transmis</param>
        public CheckPrintTemplateEditView(CheckPrintTemplateModel template, Context context = null, JCContainerManager containerManager = null)
            : base(template, context, containerManager)
        {
            // Tag identifying this view; the column tags and stored view settings are keyed on
            // strings like this, so renaming it changes which saved state is found.
            ModelUniqueTag = "CheckPrintTemplateEditView";
        }

        /// <summary>
        /// Fonction qui affiche la vue
        /// </summary>
        /// <returns>true si l'utilisateur a engagé les modifications, false sinon</returns>
        public bool ShowDialog()
        {
            // Lets the container close the hosting window itself when the edit ends, so the modal
            // call below returns once save or cancel completes.
            ContainerManager.CanCloseParentWindow = true;

            JCEmptyWindow win = new JCEmptyWindow();

            win.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["TransactionTemplateIcon"] as Style;

            // Blocks until the modal window closes; the result reports whether the user committed
            // the changes.
            bool bRetour = ContainerManager.ShowModal(win, FinanceStrings.CheckPrTemplateModalTitle, ControlView, this);

            // Detaching after the dialog closes drops the cached template and resets the localized
            // name and description lists, so the next opening of any template starts clean.
            this.DetachModel();

            return bRetour;
        }

        /// <summary>
        /// Indique si le mode de modification est activé
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                // Read-only whenever the user lacks modify access on resource -1340; this flag
                // gates Cancel, Save and Save-and-create below, so a read-only user can only close
                // the view.
                return (!Singleton<PermissionManager>.Instance.HasAccess(-1340, 2, Context));
            }
        }

        /// <summary>
        /// Gère les communications avec ValriRio
        /// </summary>
        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    // Built with this view's Context so ValriRio requests run in the same context
                    // as the template being edited.
                    m_CSRHandler = new CSRHandler(Context);
                }
                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;

                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        /// <summary>
        /// Fonction qui attache le modèle
        /// </summary>
        protected override void AttachModel()
        {
            base.AttachModel();

            // Passing null raises change for every property so all bindings, including
            // TemplateModel and IsModeConsultationOnly, re-read once the model is attached.
            NotifyPropertyChanged(null);
        }

        /// <summary>
        /// Remet la vue à l'état initial
        /// </summary>
        protected override void DetachModel()
        {
            base.DetachModel();

            // Clears the cached cast so TemplateModel re-reads Model after another model is
            // attached instead of returning the old template.
            m_Template = null;

            // Resets the localizable name and description lists the editor works on, so values
            // edited in this dialog do not carry into the next one.
            Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_name", Context);
            Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_description", Context);

        }

        /// <summary>
        /// Fonction qui retourne la vue par défaut
        /// </summary>
        /// <returns></returns>
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement retVal = new CheckPrintTemplateEditControl();

            retVal.DataContext = this;
            return retVal;
        }

        /// <summary>
        /// Fonction qui retourne si la commande Annuler est activable
        /// </summary>
        /// <param name="parameter">inutilisé</param>
        /// <returns>true si la commande annuler est activée, false s'il le mode consultation</returns>
        protected override bool CanExecuteCancelCommand(object parameter)
        {
            return base.CanExecuteCancelCommand(parameter) && !IsModeConsultationOnly;
        }

        /// <summary>
        /// Fonction qui retourne si la commande Supprimer est activable
        /// </summary>
        /// <param name="parameter">inutilisé</param>
        /// <returns>true si la commande supprimer est disponible, false sinon</returns>
        protected override bool CanExecuteDeleteCommand(object parameter)
        {
            // Delete needs the separate remove permission on -1340, not only the modify access
            // that drives the consultation mode.
            return base.CanExecuteDeleteCommand(parameter) && Singleton<PermissionManager>.Instance.HasAccess(-1340, 4, Context);
        }

        /// <summary>
        /// Fonction qui retourne si la commande Enregistrer et créer est activable
        /// </summary>
        /// <param name="parameter">inutilisé</param>
        /// <returns>true si la commande est disponible, false sinon</returns>
        protected override bool CanExecuteSaveAndCreateCommand(object parameter)
        {
            return base.CanExecuteSaveAndCreateCommand(parameter) && !IsModeConsultationOnly;
        }

        /// <summary>
        /// Fonction qui retourne si la commande Enregistrer est activable
        /// </summary>
        /// <param name="parameter">inutilisé</param>
        /// <returns>true si la commande est disponible, false sinon</returns>
        protected override bool CanExecuteSaveCommand(object parameter)
        {
            return base.CanExecuteSaveCommand(parameter) && !IsModeConsultationOnly;
        }

        private CheckPrintTemplateModel m_Template;
        /// <summary>
        /// Le modèle de chèque considéré
        /// </summary>
        public CheckPrintTemplateModel TemplateModel
        {
            get
            {
                if (m_Template == null)
                {
                    // Cached on first read; stays null if Model is not a CheckPrintTemplateModel,
                    // in which case the cast is retried on every read.
                    m_Template = Model as CheckPrintTemplateModel;
                }

                return m_Template;
            }
        }

        /// <summary>
        /// Liste des éléments de la barre d'outils du haut
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        /// <summary>
        /// Liste des éléments de la barre d'outils du bas
        /// </summary>
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_RightToolbarItems;
            }
        }
    }
}
