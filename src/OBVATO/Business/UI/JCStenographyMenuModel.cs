/*
 * A tile command that loads the shorthand codes of the master office's actor and shows them for
 * editing in a modal view. Three fields are reset each time the window opens: the collection
 * model, the list of removed codes and the dirty flag. The collection events keep the list of
 * removed codes and the dirty flag up to date. When the window closes, a dirty list prompts the
 * user. Yes runs Save, which saves the changed codes and deletes the removed ones in a single
 * storage transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Administration tile of the office's shorthand codes: the codes of the master office's
    /// actor, the list the employees copy theirs from (StenographyCollectionView's
    /// AddInfoBureauSteno), edited in a window that saves its changes when it closes.
    /// </summary>
    public class JCStenographyMenuModel : JCTileItemMenuModel
    {
        /// <summary>
        /// Shared between the event handlers, Window_Closing and Save, and replaced on every
        /// opening.
        /// </summary>
        private StenographyCollectionModel m_Stenographys;
        private List<Stenography> m_StenographysToDelete;
        private bool m_IsDirty;

        public JCStenographyMenuModel(Context context, JCContainerManager containerManager = null)
            : base(ModelStrings.StenographyTitle, context, containerManager)
        {
            Icon = new JCIcon("AdminIcon");
            DoCommand = new RelayCommand(x => ShowStenographys());
        }

        private void ShowStenographys()
        {
            int actorId = Context.GetMasterInfoBureau().ActorId;
            StenographyCollection stenographys = new StenographyCollection(Context);
            stenographys.Load(new Criterion(BusinessEntity.Stenography, StenographyAttributes.ActorId, actorId), 0, 0);

            m_Stenographys = new StenographyCollectionModel(stenographys, actorId);
            // Reset before the handlers are attached, so deletions and the dirty flag from an
            // earlier opening do not carry over.
            m_StenographysToDelete = new List<Stenography>();
            m_IsDirty = false;
            // The handlers go on the new model only; earlier models keep their old subscriptions.
            m_Stenographys.CollectionChanged += Stenographys_CollectionChanged;
            m_Stenographys.CollectionItemModified += (sender, e) => m_IsDirty = true;

            StenographyCollectionView view = new StenographyCollectionView(m_Stenographys, actorId, Context);
            JCEmptyWindow window = new JCEmptyWindow() { Width = 700, Height = 600 };
            window.Closing += Window_Closing;
            view.ContainerManager.ShowModal(window, ModelStrings.StenographyTitle, view.ControlView, view);
        }

        private void Stenographys_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed codes are remembered so Save can delete them from storage; without this they
            // would come back on the next load.
            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                foreach (StenographyCollectionItemModel item in e.OldItems)
                    m_StenographysToDelete.Add(item.Stenography);
            }
            // Only Add and Remove set the flag here. Replace, Move and Reset do not, and edits
            // inside items arrive through CollectionItemModified.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove)
                m_IsDirty = true;
        }

        /// <summary>
        /// Changed codes are saved (or dropped) when the window closes, as the edit screens do.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // An untouched list closes without a prompt.
            if (!m_IsDirty)
                return;

            MessageBoxResult result = JCMsgBox.ShowYesNoCancel(UIStrings.TxtConfirmChanges, MessageBoxYesNoAction.Apply);
            if (result == MessageBoxResult.Yes)
            {
                Status status = Save();
                // A failed save shows the error and keeps the window open, with the changes still
                // pending.
                if (status != Status.Ok)
                {
                    JCMsgBox.ShowError(string.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
                    e.Cancel = true;
                }
            }
            else if (result != MessageBoxResult.No)
            {
                // Cancel, or dismissing the box, keeps the window open. No closes it and drops the
                // changes.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Saves the new and changed codes, then deletes the removed ones, in one transaction; the
        /// first failure ends it.
        /// </summary>
        private Status Save()
        {
            // Invalid data stops before any storage work; Window_Closing then reports ErrorInData
            // and keeps the window open.
            if (!m_Stenographys.IsValid())
                return Status.ErrorInData;

            return Context.Storage.Transaction(() =>
            {
                Status result = Status.Ok;
                foreach (StenographyCollectionItemModel stenography in m_Stenographys)
                {
                    if (stenography.IsDirty)
                    {
                        result = stenography.Save();
                        if (result != Status.Ok)
                            return result;
                    }
                }
                foreach (Stenography stenography in m_StenographysToDelete)
                {
                    // Codes with Id 0 are skipped, so Delete is called only on those with a stored
                    // Id.
                    if (stenography.Id != 0)
                    {
                        result = stenography.Delete();
                        if (result != Status.Ok)
                            return result;
                    }
                }
                // Reset only after every save and delete succeeded; after a failure the list stays
                // dirty and the next close prompts again.
                m_IsDirty = false;
                return result;
            });
        }
    }
}
