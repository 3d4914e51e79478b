/*
 * Keeps an editable in-memory list of notes. The constructor uses the given collection, or a new
 * empty one when null is passed. AddItemCommand appends a note stamped with the current time, and
 * RemoveItemCommand removes the note passed as its parameter. The view supplies no control and
 * defines no columns of its own.
 */
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Windows;
using System.Windows.Input;
using AlvoBex.Client;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// ViewModel to display a list of notes
    /// </summary>
    public class WebNotesView : WebVirtualCollectionView
    {
        public WebNotesView(AlvoBexClient api, ObservableItemCollection<NoteViewModel> notes) : base(api, null)
        {
            // The fallback to an empty collection lets Add and Remove run without null checks.
            Collection = notes ?? new ObservableItemCollection<NoteViewModel>();
        }

        /// <summary>
        /// Command to add an new item
        /// </summary>
        public ICommand AddItemCommand
        {
            get
            {
                if (m_AddItemCommand == null)
                {
                    // Created once and reused, so bindings keep the same command instance.
                    m_AddItemCommand = new RelayCommand(
                     x => ExecuteAddItem(x),
                     x => CanExecuteAddItem(x));
                }
                return m_AddItemCommand;
            }
        }

        /// <summary>
        /// Command to remove an item
        /// </summary>
        public ICommand RemoveItemCommand
        {
            get
            {
                if (m_RemoveItemCommand == null)
                {
                    m_RemoveItemCommand = new RelayCommand(
                     x => ExecuteRemoveItem(x),
                     x => CanExecuteRemoveItem(x));
                }
                return m_RemoveItemCommand;
            }
        }

        /// <summary>
        /// No columns are defined for this view.
        /// </summary>
        protected override void BuildColumnDefinitions() { }
        protected override FrameworkElement GetDefaultControl()
        {
            // No control of its own is built for this view.
            return null;
        }

        #region Private properties

        private ICommand m_AddItemCommand;
        private ICommand m_RemoveItemCommand;

        #endregion

        #region Private methods

        private void ExecuteAddItem(object parameter)
        {
            var note = new NoteViewModel();
            // The date is the local current time at the moment the command runs.
            note.Date = DateTime.Now;
            Collection.Add(note);
        }

        private bool CanExecuteAddItem(object parameter)
        {
            return true;
        }

        private void ExecuteRemoveItem(object parameter)
        {
            // A parameter that is not a NoteViewModel is ignored, so the command has no effect.
            if (parameter is NoteViewModel)
            {
                var note = parameter as NoteViewModel;
                Collection.Remove(note);
            }
        }

        private bool CanExecuteRemoveItem(object parameter)
        {
            // Only checks for a non-null parameter, so the command is enabled for any object even
            // though only notes are removed.
            return parameter != null;
        }

        #endregion
    }
}
