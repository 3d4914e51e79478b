/*
 * Edit view for a StenographyModel that supplies a WPF control bound to itself, lazily creates its
 * CSR handler and toolbar collections, and raises caller-supplied callbacks after save and cancel.
 * Detaching the model drops the handler so that the next read of CSRHandler builds a new one, and
 * it resets the "stenography_definition" localized strings for the Context. Save and cancel both
 * defer to the base view before notifying listeners.
 */
using System;
using System.Collections.ObjectModel;
using OBVATO.Core.UI;
using OBVATO.Business.Model;
using OBVATO.Utilities;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class StenographyView : BusinessObjectEditView, IJCToolbarMenu
    {
        #region Attributes

        private ICSRHandler m_CSRHandler;

        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;

        #endregion Attributes

        #region Properties

        public EventHandler OnSave { get; set; }
        public EventHandler OnCancel { get; set; }

        public ICSRHandler CSRHandler
        {
            get
            {
                // Built on first read with the view's Context and false; DetachModel clears it, so
                // it is rebuilt after the model changes.
                if (m_CSRHandler == null)
                {
                    m_CSRHandler = new ValriRio.JDocSelectFieldHandler(Context, false);
                }
                return m_CSRHandler;
            }
            set
            {
                // Assigning the same instance raises no change notification.
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        /// <summary>
        /// Re-evaluated against the permission manager on every read, so a permission change shows
        /// without rebuilding the view.
        /// </summary>
        public bool IsModeConsultationOnly => !Singleton<PermissionManager>.Instance.HasAccess(-214, 2, Context);

        #endregion Properties

        #region Constructors

        public StenographyView(StenographyModel steno, Context context = null, JCContainerManager containerManager = null) : base(steno, context, containerManager)
        {

        }

        #endregion Constructors

        #region methods

        protected override void AttachModel()
        {
            base.AttachModel();
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            m_CSRHandler = null;
            Singleton<LocalizableStringManager>.Instance.ResetStringList("stenography_definition", Context);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement controlToReturn = new JCStenographyControl();
            controlToReturn.DataContext = this;
            return controlToReturn;
        }

        protected override void ExecuteCancelCommand(object parameter)
        {
            // The model is detached before reloading so bindings do not see the reload.
            DetachModel();
            // A model whose Id is zero or negative is not reloaded and stays detached when
            // OnCancel fires.
            if (Model.Id > 0)
            {
                Model.Load();
                AttachModel();
            }

            OnCancel?.Invoke(this, null);
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            bool okToReturn = base.ExecuteSaveCommand(parameter);
            // OnSave fires even when the base save returns false, so handlers must not assume
            // success.
            OnSave?.Invoke(this, null);
            return okToReturn;
        }

        /// <summary>
        /// Created empty on first access, and nothing here adds items, so callers fill both toolbar
        /// collections.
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
        
        #endregion methods
    }
}
