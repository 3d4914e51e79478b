/*
 * Lets a user build a ranked list of content parts. The add command opens a multi-select content
 * picker as a modal dialog and appends one part for each content chosen. The remove command drops
 * the part passed as its parameter. The parts live in the collection handed to the constructor,
 * and while that collection is attached its default view sorts them by Rank. No grid columns or
 * default control are built here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using AlvoBex.Client;

namespace OBVATO.Business.UI
{
    public class WebDocPartsView : WebVirtualCollectionView
    {
        private ICommand m_AddItemCommand;
        private ICommand m_RemoveItemCommand;

        public WebDocPartsView(AlvoBexClient api, ObservableItemCollection<ContentPartViewModel> parts)
            : base(api, null)
        {
            // A null parts argument is replaced with an empty collection, so the commands and the
            // Rank sort never see a null Collection.
            Collection = parts ?? new ObservableItemCollection<ContentPartViewModel>();
        }

        public ICommand AddItemCommand
        {
            get
            {
                // Created on first read and reused, so bindings keep the same command instance.
                if (m_AddItemCommand == null)
                {
                    m_AddItemCommand = new RelayCommand(x => ExecuteAddItem(x),
                        x => CanExecuteAddItem(x));
                }
                return m_AddItemCommand;
            }
        }

        public ICommand RemoveItemCommand
        {
            get
            {
                if (m_RemoveItemCommand == null)
                {
                    m_RemoveItemCommand = new RelayCommand(x => ExecuteRemoveItem(x),
                        x => CanExecuteRemoveItem(x));
                }
                return m_RemoveItemCommand;
            }
        }

        /// <summary>
        /// Attach and Detach work as a pair: Attach adds the Rank sort to the shared default view
        /// of Collection, and Detach clears every sort description on that view, including any that
        /// were not added here.
        /// </summary>
        public override void AttachCollection()
        {
            base.AttachCollection();
            var collectionView = CollectionViewSource.GetDefaultView(Collection);
            if (collectionView != null)
            {
                collectionView.SortDescriptions.Add(new SortDescription("Rank", ListSortDirection.Ascending));
            }
        }

        public override void DetachCollection()
        {
            base.DetachCollection();
            var collectionView = CollectionViewSource.GetDefaultView(Collection);
            if (collectionView != null)
            {
                collectionView.SortDescriptions.Clear();
            }
        }

        protected override void BuildColumnDefinitions()
        {
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return null;
        }

        private IEnumerable<IndexedDocContentViewModel> SelectContents()
        {
            var contentsWindow = new WebIndexedDocContentCollectionView(API as AlvoBexClient,new DocContentListForm(), null)
            {
                CloseOnSelect = true,
                AllowSelectionMultiple = true
            };
            contentsWindow.InitializeAsync(null);
            bool? result = contentsWindow.ShowDialog();
            // Only an accepted dialog returns the picked items; a cancelled or closed dialog
            // returns null, which ExecuteAddItem treats as nothing to add.
            if (result == true)
            {
                return contentsWindow.GetSelectedVirtualObjects();
            }

            return null;

        }

        private void ExecuteAddItem(object parameter)
        {
            var contents = SelectContents();
            if (contents != null)
            {
                // Each new part gets one above the highest existing Rank, so with ranks 0, 1 and 2
                // the next ones get 3, 4 and so on in selection order.
                foreach (var content in contents)
                {
                    // Max runs again for every part, so parts added earlier in this loop count; on
                    // an empty collection DefaultIfEmpty(-1) yields -1, so the first part gets
                    // Rank 0.
                    Collection.Add(new ContentPartViewModel()
                    {
                        ContentId = content.Id,
                        ContentName = content.Name,
                        Rank = Collection.OfType<ContentPartViewModel>().Select(p => p.Rank).DefaultIfEmpty(-1).Max() + 1,
                    });
                }
            }
        }

        private bool CanExecuteAddItem(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Ranks of the remaining parts are not renumbered after a removal, so gaps can appear; new
        /// parts still append after the highest Rank.
        /// </summary>
        private void ExecuteRemoveItem(object parameter)
        {
            // The command is enabled for any non-null parameter, but only a ContentPartViewModel
            // is removed; anything else is ignored.
            if (parameter is ContentPartViewModel)
            {
                var part = parameter as ContentPartViewModel;
                Collection.Remove(part);
            }
        }

        private bool CanExecuteRemoveItem(object parameter)
        {
            return parameter != null;
        }
    }
}
