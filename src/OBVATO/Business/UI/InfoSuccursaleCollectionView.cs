/*
 * Handles the list of InfoSuccursaleCollectionItemModel rows. Adding creates a new InfoBureau tied
 * to the actor of the first row. Opening and removing reload the full InfoBureau by the row's id
 * through the InfoBureauCreator singleton. Editing happens in a modal InfoSuccursaleEditView. The
 * list itself is never patched here: after a dialog closes or a delete succeeds, the view raises
 * OnReloadCollection so a subscriber can re-query the data. Attaching the collection sorts it by
 * Identifiant in ascending order.
 */
using System;
using System.ComponentModel;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Core;

namespace OBVATO.Business.UI
{
    public class InfoSuccursaleCollectionView : BusinessObjectCollectionView
    {
        /// <summary>
        /// Raised with null event args after an add, after an open, and after a successful remove;
        /// it is the only way the displayed list learns about changes.
        /// </summary>
        public EventHandler OnReloadCollection;

        public InfoSuccursaleCollectionView(InfoSuccursaleCollectionModel succursales, Context context = null, JCContainerManager containerManager = null):
            base(succursales, context, containerManager)
        {
        }

        protected override void ExecuteAddItem(object parameter)
        {
            // The new record takes its ActorId from the first row, so on an empty collection
            // nothing is created and no dialog opens.
            InfoSuccursaleCollectionItemModel firstInList = Succursales.FirstOrDefault();
            if (firstInList != null)
            {
                InfoBureau c = new InfoBureau(Context)
                {
                    ActorId = firstInList.ActorId
                };

                InfoSuccursaleEditView view = new InfoSuccursaleEditView(new InfoSuccursaleModel(c), Context);
                c.Tracker.Clear();
                view.ShowDialog();

                // Fires whether the dialog was saved or cancelled, because the ShowDialog result
                // is not checked.
                if (OnReloadCollection != null)
                {
                    OnReloadCollection.Invoke(this, null);
                }
            }
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            if (parameter != null && parameter is InfoSuccursaleCollectionItemModel)
            {
                InfoSuccursaleCollectionItemModel item = parameter as InfoSuccursaleCollectionItemModel;

                // The row holds only summary data, so the full object is rebuilt from its id; if
                // Create returns null no dialog opens, but the reload still fires.
                InfoBureau c = Singleton<InfoBureauCreator>.Instance.Create(item.Id, Context);
                if (c != null)
                {
                    InfoSuccursaleEditView view = new InfoSuccursaleEditView(new InfoSuccursaleModel(c), Context);
                    view.ShowDialog();
                }

                if (OnReloadCollection != null)
                {
                    OnReloadCollection.Invoke(this, null);
                }
            }

        }

        protected override void ExecuteRemoveItem(object parameter)
        {
            if (parameter != null && parameter is InfoSuccursaleCollectionItemModel)
            {
                InfoSuccursaleCollectionItemModel item = parameter as InfoSuccursaleCollectionItemModel;

                InfoBureau c = Singleton<InfoBureauCreator>.Instance.Create(item.Id, Context);
                if (c != null)
                {
                    // Deletion goes through a model wrapper around the freshly loaded object; on
                    // any status other than OK the status text is shown and no reload is raised.
                    Status status = new InfoSuccursaleModel(c).Delete();

                    if (status != Status.OK)
                    {
                        JCMsgBox.ShowError(String.Format(UIStrings.ErrDeleteStatus, CoreStringsHelper.GetStatusString(status)), "");
                        return;
                    }
                    else
                    {
                        if (OnReloadCollection != null)
                        {
                            OnReloadCollection.Invoke(this, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the row Id, or 0 for anything that is not an item model.
        /// </summary>
        protected override object GetId(object item)
        {
            InfoSuccursaleCollectionItemModel temp = item as InfoSuccursaleCollectionItemModel;
            if (temp != null)
                return temp.Id;
            else
                return 0;
        }

        public override void AttachCollection()
        {
            base.AttachCollection();

            // Sort
            if (CollectionView != null)
            {
                // DeferRefresh batches the clear and the add, so the view re-sorts only once, when
                // the using block ends.
                using (CollectionView.DeferRefresh())
                {
                    CollectionView.SortDescriptions.Clear();
                    CollectionView.SortDescriptions.Add(new SortDescription("Identifiant", ListSortDirection.Ascending));
                }
            }
        }

        protected InfoSuccursaleCollectionModel Succursales
        {
            get { return Collection as InfoSuccursaleCollectionModel; }
        }
    }
}
