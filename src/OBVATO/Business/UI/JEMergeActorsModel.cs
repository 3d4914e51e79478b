/*
 * Drives a merge dialog for a set of actors: the grid lists each actor's name and addresses, the
 * user picks the one to keep, and saving merges every other listed actor into it. The first actor
 * of the collection supplies the context and is preselected. Saving asks for confirmation and
 * calls the merge. It closes the container with true only on success; errors keep the dialog open.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Customizing;
using OBVATO.Core.UI.Editors;
using OBVATO.DataContracts;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// ViewModel for MergeActorsCollectionControl.
    /// </summary>
    internal class JEMergeActorsModel : JCBusinessObjectCollectionView<Actor>
    {
        #region Fields
        private Actor m_Master;
        private Actor[] m_Slaves;
        #endregion
        #region Constructors
        /// <summary>
        /// The collection must contain at least one Actor, since First throws otherwise; non-Actor
        /// items are skipped when picking it.
        /// </summary>
        public JEMergeActorsModel(IList collection, JCContainerManager containerManager = null) : 
            base(collection, false, ((Actor)(collection.OfType<Actor>().First())).Context,
                containerManager, false)
        {
            Title = BUIStrings.TxtMergeActor;
            ContainerManager.CanCloseParentWindow = true;
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "DisplayName") { Width = 200, IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCArrayColumnDefinition(UIStrings.AddressAddress,"Addresses") { Width = 300, IsReadOnly = true});

            SelectedItem = collection.OfType<Actor>().First();
        }
        #endregion
        #region Properties

        public Actor Master
        {
            get
            {
                return m_Master;
            }
            set
            {
                if (m_Master != value)
                {
                    m_Master = value;
                }
            }
        }

        public Actor[] Slaves
        {
            get
            {
                return m_Slaves;
            }
            set
            {
                if (m_Slaves != value)
                {
                    m_Slaves = value;
                }
            }
        }
        #endregion
        #region JCContainerModel implementation

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement fe = new JEMergeActorCollectionControl();
            fe.DataContext = this;
            return fe;
        }

        protected override bool CanExecuteCancel(object parameter)
        {
            return true;
        }

        protected override void ExecuteCancel(object parameter)
        {
            ContainerManager.CloseContainer(false);
        }

        protected override bool CanExecuteSave(object parameter)
        {
            return true;
        }

        protected override bool ExecuteSave(object parameter)
        {
            string message = "";
            // The kept actor is whatever row is selected at save time, which starts as the first
            // actor.
            Master = SelectedItem as Actor;
            if (Master != null)
            {

                // The confirmation shows the full collection count, kept actor included. Any
                // answer but Yes aborts without merging and leaves the dialog open.
                if (JCMsgBox.ShowYesNoCancel(string.Format(BUIStrings.TxtMergeActorConfirm, Collection.Count)) != MessageBoxResult.Yes)
                {
                    return false;
                };

                // Every other actor becomes a slave, compared by reference. For example, with
                // actors A, B and C and B selected, B is kept and A and C are merged into it.
                Slaves = Collection.OfType<Actor>().Where(x => x != SelectedItem).ToArray();
                if (BTMergeActor.MergeActor(Master, Slaves) != Status.Succeed)
                {
                    message = string.Format(BUIStrings.TxtMergeActorImpossible, "");
                }
            }
            else
            {
                message = BUIStrings.TxtMergeActorNoSelection;
            }

            // A missing selection and a failed merge both end here: the error is shown and false
            // is returned without closing the container.
            if (!String.IsNullOrEmpty(message))
            {
                JCMsgBox.ShowError(message, Title);
                return false;
            }

            ContainerManager.CloseContainer(true);
            return true;
        }
        #endregion
    }
}
