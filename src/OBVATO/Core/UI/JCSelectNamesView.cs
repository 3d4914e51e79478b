using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Utilities;
using OBVATO.Core.UI.Controls;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Modal checklist of names, all checked at first and shown sorted.
    /// </summary>
    public class JCSelectNamesView : JCCoreView
    {
        private ObservableItemCollection<JCNameItemView> m_Names;
        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;
        private Core.Filter.FilterCollection m_Filters;

        public JCSelectNamesView(List<string> names)
            : base(null, null)
        {
            Names = new ObservableItemCollection<JCNameItemView>();
            // Names are sorted with the default string comparer; duplicates are kept as separate
            // entries.
            foreach(string name in names.OrderBy(x => x))
            {
                Names.Add(new JCNameItemView() { Name = name, Checked = true });
            }
        }

        public bool ShowDialog(string title)
        {
            Title = title;
            JCEmptyWindow dialog = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["SettingsIcon"] as Style,
                Height = 600,
                Width = 500,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
            };

            // Lets the dialog window close when the container closes.
            ContainerManager.CanCloseParentWindow = true;
            // Returns the result passed to CloseContainer: true for save, false for cancel.
            return ContainerManager.ShowModal(dialog, Title, ControlView, this);
        }

        /// <summary>
        /// Gets a value indicating whether this instance has unsaved changes.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                // Always true, so Save and Cancel are always enabled.
                return true;
            }
        }

        /// <summary>
        /// Gets the selected NamesView.
        /// </summary>
        public IEnumerable<string> SelectedNames
        {
            get
            {
                // Lazily evaluated, so it reflects the check states at the time it is enumerated.
                return Names.Where(x => x.Checked).Select(x => x.Name);
            }
        }

        #region Binding

        /// <summary>
        /// Gets or sets the NamesView.
        /// </summary>
        public ObservableItemCollection<JCNameItemView> Names
        {
            get
            {
                return m_Names;
            }
            set
            {
                if(m_Names != value)
                {
                    m_Names = value;
                    NotifyPropertyChanged("Names");
                }
            }
        }
        #endregion

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCSelectNamesControl() { DataContext = this };
        }

        #region Commands

        /// <summary>
        /// Gets the save command.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if(m_SaveCommand == null)
                {
                    // CanExecute uses IsDirty, which is always true here.
                    m_SaveCommand = new NamedRelayCommand("", new Action<object>(ExecuteSaveCommand), new Predicate<object>(CanExecuteSaveCommand));
                }

                return m_SaveCommand;
            }
        }
        /// <summary>
        /// Executes the save command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void ExecuteSaveCommand(object parameter)
        {
            ContainerManager.CanCloseParentWindow = true;
            // Closing with true reports the dialog as accepted; the result is read from
            // SelectedNames.
            ContainerManager.CloseContainer(true);
        }

        /// <summary>
        /// Determines whether this instance [can execute save command] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute save command] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteSaveCommand(object parameter)
        {
            return IsDirty;
        }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if(m_CancelCommand == null)
                {
                    m_CancelCommand = new NamedRelayCommand("", new Action<object>(ExecuteCancelCommand), new Predicate<object>(CanExecuteCancelCommand));
                }

                return m_CancelCommand;
            }
        }

        /// <summary>
        /// Executes the cancel command.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void ExecuteCancelCommand(object parameter)
        {
            ContainerManager.CanCloseParentWindow = true;
            ContainerManager.CloseContainer(false);
        }

        /// <summary>
        /// Determines whether this instance [can execute cancel command] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute cancel command] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteCancelCommand(object parameter)
        {
            return IsDirty;
        }

        #endregion
    }
}
