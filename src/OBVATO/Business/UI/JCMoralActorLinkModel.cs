/*
 * Links a business object edited by an owner model to a company, a moral actor, chosen by typing
 * its name. Setting Name clears the link on an empty string, otherwise creates or renames an
 * unsaved company and then swaps in a similar existing company if one is found. Editing either
 * saves a new owner first or opens the company in an actor edit dialog. A property change relay
 * keeps Name bindings in step with Data.
 */
using OBVATO.Core.UI;
using System.ComponentModel;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.SOQUIJ.CRM;
using OBVATO.ESCCRAC.UI;
using OBVATO.Core.Conflict;
using OBVATO.Core.WebApi;
using OBVATO.Core.GoogleCalender;
using OBVATO.Core.Incorporation;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class JCMoralActorLinkModel<T> : JCBusinessObjectModel<OBVATO.Core.DataObjects.MoralActor>
        where T : OBVATO.Core.DataObjects.BusinessObject
    {
        /// <summary>
        /// The owner model is used only by ExecuteEdit, to check whether the owner is still unsaved
        /// and to save it.
        /// </summary>
        protected JCBusinessObjectModel<T> m_ModelOwner;

        public JCMoralActorLinkModel(OBVATO.Core.DataObjects.MoralActor moralActor, JCBusinessObjectModel<T> modelOwner, JCContainerManager containerManager = null)
            : base(moralActor == null ? null : moralActor.Context, moralActor, true, containerManager)
        {
            PropertyChanged += new PropertyChangedEventHandler(JCCompanyModel_PropertyChanged);
            m_ModelOwner = modelOwner;
        }

        private void JCCompanyModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Name is derived from Data, so a change to Data or to its name is reported again as a
            // change to Name.
            if (e.PropertyName == "Data" || e.PropertyName == "Data.Name")
            {
                NotifyPropertyChanged("Name");
            }
        }

        public string Name
        {
            get
            {
                return this.Data == null ? string.Empty : this.Data.Name;
            }
            set
            {
                // Only the empty string clears the link; a null value is not equal to string.Empty
                // and goes through the branches below.
                if (value == string.Empty)
                {
                    this.Data = null;
                    return;
                }
                // With no company yet, typing a name creates a new unsaved moral actor with that
                // name.
                if (this.Data == null)
                {
                    this.Data = new OBVATO.Core.DataObjects.MoralActor(this.Context, OBVATO.Core.DataObjects.ActorType.Moral) { Name = value };
                    // In this class ExecuteCreateNew does nothing and returns false.
                    this.ExecuteCreateNew(null);
                    this.LookForExistingActors();
                }
                else if (this.Data.IsNew)
                {
                    this.Data.Name = value;
                    this.LookForExistingActors();
                }
                else if (this.Data.Name != value)
                {
                    this.Data = new OBVATO.Core.DataObjects.MoralActor(this.Context, OBVATO.Core.DataObjects.ActorType.Moral) { Name = value };
                    this.ExecuteCreateNew(null);
                    this.LookForExistingActors();
                }
            }
        }

        protected override void ExecuteEdit(object parameter)
        {
            // A new owner has no saved record yet, so the user is asked to save it first; any
            // answer other than Yes cancels the edit.
            if (m_ModelOwner.Data != null && m_ModelOwner.Data.IsNew)
            {
                if (JCMsgBox.ShowYesNo(UIStrings.TxtSaveActorBeforeEditingCompany) != System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }
                // CanCloseParentWindow is false only during the save, so that saving the owner
                // does not close the window; the company dialog is not opened in this branch.
                m_ModelOwner.ContainerManager.CanCloseParentWindow = false;
                m_ModelOwner.SaveCommand.Execute(null);
                m_ModelOwner.ContainerManager.CanCloseParentWindow = true;
            }
            else
            {
                // For a saved owner, the linked company opens in a modal actor edit dialog, and
                // Data is cleared afterwards to release the actor.
                JCEditActorModel model = new JCEditActorModel(this.Data, true, null, false);
                model.ShowDialog();
                model.Data = null;
            }
        }

        #region Private methods

        /// <summary>
        /// Look for similar actor in BD, propose to user to select an existing instead of this new one
        /// </summary>
        protected virtual void LookForExistingActors()
        {
            // A match that is not a moral actor is ignored, since the as cast gives null; when a
            // match is found, it replaces the new company in Data.
            MoralActor existingActor = ActorHelper.LookForSimilarActor(this.Context, this.Data, null) as MoralActor;
            if ( existingActor != null)
            {
                this.Data = existingActor;
            }
        }

        #endregion Private methods

        protected override bool ExecuteCreateNew(object parameter)
        {
            return false;
        }
    }
}
