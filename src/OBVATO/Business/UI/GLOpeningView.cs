/*
 * Edits a general-ledger opening transaction in a modal window, showing the GLOpeningControl that
 * GetDefaultControl builds with this view as its DataContext. Postings are shown through a
 * GLOpeningPostingsView over the model's Postings, created on first read. AttachModel announces
 * that view, and DetachModel detaches and drops it so it is rebuilt for the next model. Saving
 * validates the model, runs Model.Save inside a storage transaction, reports any non-Ok status and
 * can then close the window. Read-only mode is worked out once from the model's CanEdit and a
 * permission check, then cached.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Entities;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Windows;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class GLOpeningView : BusinessObjectEditView
    {
        /// <summary>
        /// Cached result of IsModeConsultationOnly: null until the first read, then kept for the
        /// life of this view and never recomputed.
        /// </summary>
        private bool? m_IsModeConsultationOnly;

		private GLOpeningPostingsView m_PostingCollectionView;

		public GLOpeningView(GLOpeningModel transaction, Context context = null, JCContainerManager containerManager = null) 
            : base(transaction,context,containerManager )
        {
			ModelUniqueTag = "GLOpeningEditView";
		}
         
        public bool ShowDialog()
        {
            // The icon style is looked up by key in the core resource dictionary; the as-cast
            // gives null instead of throwing if that entry is not a Style.
            JCEmptyWindow w = new JCEmptyWindow { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ComptabiliteIcon"] as Style, Width=800, Height=800 };

            var result = ContainerManager.ShowModal(w, BUIStrings.LedgerTransaction, ControlView, this);

            return result;
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    // Read-only when the model refuses edits or the user lacks access level 2 on
                    // the opening-balance feature; for example, CanEdit true but no access still
                    // gives true.
                    m_IsModeConsultationOnly = !Transaction.CanEdit || !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerTransactionTypeGLOpeningBalance, 2,Context);
				}
                return m_IsModeConsultationOnly.Value;
            }
        }
		public GLOpeningPostingsView PostingCollectionView
		{
			get
			{
				if (m_PostingCollectionView == null)
				{
					m_PostingCollectionView = new GLOpeningPostingsView(Transaction.Postings, Transaction, Context);
				}

				return m_PostingCollectionView;
			}
		}

		protected override void AttachModel()
		{
			base.AttachModel();
			// Makes bindings re-read PostingCollectionView once a model is attached.
			NotifyPropertyChanged("PostingCollectionView");
		}
		protected override void DetachModel()
		{
			base.DetachModel();

			if (m_PostingCollectionView != null)
			{
				m_PostingCollectionView.DetachCollection();
				// Cleared so the next read of PostingCollectionView builds a new view over the
				// current model's Postings instead of reusing the detached one.
				m_PostingCollectionView = null;
			}
		}
		protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement c = new GLOpeningControl(); 
            c.DataContext = this;

            return c;
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            // Re-raises IsDirty on this view so bindings to the view's own IsDirty update, then
            // lets the base handle the change as usual.
            if (propertyName == nameof(IsDirty))
            {
                NotifyPropertyChanged(nameof(IsDirty));
            }

            base.OnDataPropertyChanged(propertyName);
        }


        protected override bool ExecuteSaveCommand(object parameter)
        {

            bool closeWindow = false;

            // A bool parameter of true asks for the window to close after a successful save; null,
            // false or any non-bool parameter leaves it open.
            if (parameter != null && parameter is bool)
            {
                closeWindow = (bool)parameter;
            }

            Status state = Status.Ok;

            if (Model.IsValid())
            {
                // Model.Save runs inside the storage transaction, and the status the lambda
                // returns becomes the new state.
                state = Context.Storage.Transaction(() => {

                    if (state == Status.Ok)
                    {
                        state = Model.Save();
                    }

                    return state;

                },true,false);

            }
            else
            {
                // Failed validation skips storage entirely and is reported below as InvalidData.
                state = Status.InvalidData;
            }

           
            // Any non-Ok status, whether from validation or from Save, shows the error, keeps the
            // window open and returns false.
            if (state!=Status.Ok)
            {
                ShowSaveErrorMsg(state);
                return false;
            }


            if (closeWindow && ContainerManager.CanCloseContainer())
            {
                // The flag is set before CloseContainer, so it is already in effect while the
                // container closes.
                m_SupressDirtyNotification = true;
                ContainerManager.CloseContainer(true);
            }

            return true;

        }

        protected override bool CanExecuteSaveCommand(object parameter) 
        {
            return base.CanExecuteSaveCommand(parameter);
        }


        /// <summary>
        /// Typed access to Model; null when the model is not a GLOpeningModel.
        /// </summary>
        protected GLOpeningModel Transaction
        {
            get
            {
                return Model as GLOpeningModel;
            }
        }

    }
}
