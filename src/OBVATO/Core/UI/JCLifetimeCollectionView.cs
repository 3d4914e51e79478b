using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Linq;
using System.Collections;
using OBVATO.Core.DataObjects;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.ComponentModel;
namespace OBVATO.Core.UI
{
    public abstract class JCLifetimeCollectionView<T> : JCBusinessObjectCollectionView<T> where T:LifetimeBusinessObject
    {
        private bool m_HideEndedItems;
        private RelayCommand m_StopCommand;
        private string m_commandName;
        
        #region CTORs
        public JCLifetimeCollectionView(System.Collections.IList collection, bool showSaveCancel)
            : base(collection, showSaveCancel)
        {
        }
        #endregion

        #region JCBusinessObjectCollectionView overrides
        /// <summary>
        /// Prepare the collection when it is attached to the cistainer.
        /// Notify the view to update the visibility of the controls that
        /// direct the operations on lifetime objects.
        /// </summary>
        public override void AttachCollection()
        {
            base.AttachCollection();

            // Ended items are hidden on every attach; this goes through the setter so the filter
            // is really applied.
            HideEndedItems = true;
        }

        /// <summary>
        /// Called when the collection is detached from the container.
        /// </summary>
        public override void DetachCollection()
        {
            base.DetachCollection();

            // The field is reset directly, skipping the setter, so no filter change or
            // notification happens while detached, and the next attach sees a change.
            m_HideEndedItems = false;
        }

        /// <summary>
        /// Notify the container when the underlying data collection gets changed.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">event info</param>
        protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            base.OnCollectionItemModified(sender, e);
            // Any item edit may add or remove an end date, so the toolbar visibility is rechecked.
            NotifyPropertyChanged("ContainsDeprecatedItems");
        }
        #endregion

        /// <summary>
        /// This can be called by descendants that are interested in just using the stop command
        /// without using the end date column.
        /// </summary>
        protected void AddStopCommandColumn(string commandName)
        {
            // Must be set before StopCommand is first read, since the command captures the name
            // only once.
            m_commandName = commandName;
            JCCommandColumnDefinition cd = new JCCommandColumnDefinition(StopCommand)
            {
                Width = 30,
                ColumnVisibilityBinding = "HideEndedItems",
                VisibilityConverter = new JCBooleanToVisibilityConverter()
            };

            this.ColumnDefinitions.Add(cd);
        }
        
        /// <summary>
        /// Creates  a toggle button, that allows the user to hide/show ended items.
        /// </summary>
        protected void AddHideToggleButton()
        {
            UIElementCreator ToggleButtonCreator = new UIElementCreator(this.HideToggleButtonCreator);
            this.ToolbarCommandDefinitions.Add(ToggleButtonCreator);
        }

        /// <summary>
        /// A command to stop lifetime objects by the user. Descendants who wish to use this command
        /// without the filtering option of EndedItems should call <see cref="AddStopCommandColumn"/>
        ///  to add a column with the superclass command.
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                if (m_StopCommand == null)
                {
                    /// As a good practice, descendants who wish to add the stop command as a column should pass in the 
                    /// A name that matches their parent BO in terms of US-English responsiblities. That is, if you are showing a list of
                    /// PhysicalActors, employed at a MoralActor the "parentName" should be MoralActor so that command becomes 
                    /// "StopMoralActor".
                    m_StopCommand = new NamedRelayCommand(m_commandName, (x) => ExecuteStop(x), (x) => CanExecuteStop(x))
                    {
                        IconResourceKey = "DarkEndButton"
                    };
                }
                return m_StopCommand;
            }
        }

        /// <summary>
        /// Executes the stop command initiated through the <see cref="StopCommand"/>.
        /// Descendants should override this so they show the proper dialog.
        /// </summary>
        /// <param name="parameter">The paramter passed to the stop command</param>
        protected virtual void ExecuteStop(object parameter)
        {
            LifetimeBusinessObject lifetimeObject = parameter as LifetimeBusinessObject;

            if (lifetimeObject != null)
            {
                DateTime end = DateTime.Today;

                // Today is the default end date; cancelling the dialog leaves the object
                // unchanged.
                if (JCAskDateDialog.AskDate(UIStrings.TxtSetEndDateCaption, UIStrings.TxtSetEndDateQuestion, ref end, ContainerManager.ContainerModel.Container as Window))
                {
                    lifetimeObject.End = end;
                    if (m_ControlView != null)
                    {
                        // Pending grid edits are committed before refreshing, so the refresh does
                        // not drop or clash with an open edit.
                        var dataGrids = ControlView.GetVisualChild<DataGrid>();
                        if (dataGrids != null)
                            dataGrids.CommitEdit();
                    }

                    if (CollectionView != null)
                    {
                        // The refresh lets the hide filter remove the item that was just ended.
                        CollectionView.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Verify the validity of the current selection for ending. Descendants should
        /// extend this method if there are additional checks needed before validity.
        /// 
        /// By default, this method ensures that the supplied object is a lifetime object,
        /// and that it has no has no end date.
        /// </summary>
        /// <param name="parameter">The parameter passed to the stop command</param>
        /// <returns>True if the command can execute, false otherwise.</returns>
        protected virtual bool CanExecuteStop(object parameter)
        {
            LifetimeBusinessObject lifetimeObject = parameter as LifetimeBusinessObject;

            if (lifetimeObject != null)
            {
                // Only items with no end date can be stopped; an item with a future end date
                // cannot be stopped again.
                if (lifetimeObject.End == null)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Indicates the status of the filtering of end dated items.
        /// </summary>
        public bool HideEndedItems
        {
            get { return m_HideEndedItems; }
            set
            {
                // Without a collection view the value is not stored, so setting it before attach
                // is ignored.
                if (m_HideEndedItems != value && this.CollectionView != null)
                {
                    m_HideEndedItems = value;
                    if (!m_HideEndedItems)
                    {
                        this.CollectionView.Filter = null;
                    }
                    else
                    {
                        this.CollectionView.Filter = this.DataFilter;
                    }
     
                    NotifyPropertyChanged("HideEndedItems");
                    NotifyPropertyChanged("HideToggleTooltip");
                    NotifyPropertyChanged("ContainsDeprecatedItems");
                    this.CollectionView.Refresh();
                }
            }
        }

        /// <summary>
        /// Toggle tooltip for the HideEndedItems Toggle button.
        /// </summary>
        public string HideToggleTooltip
        {
            get { return HideEndedItems ? UIStrings.ShowDeprecatedItems : UIStrings.HideDeprecatedItems; }
        }

        /// <summary>
        /// Tells us if the collection has any lifetime objects that have an end date.
        /// </summary>
        public bool ContainsDeprecatedItems
        {
            get
            {
                if(Collection != null)
                {
                    foreach(var item in Collection)
                    {
                        if(ContainsEndDate(item))
                            return true;
                    }
                }
                // With no ended items this is still true while ended items are shown, so the
                // toggle stays visible to switch back.
                return !HideEndedItems;
            }
        }

        //The function used to implement the custom filter 
        private bool DataFilter(object data)
        {
            LifetimeBusinessObject lifeTimeObject;
            if ((lifeTimeObject = data as LifetimeBusinessObject) != null)
            {
                //If the current date is beyond the end date associated with this entry,
                //return false to indicate that the object is not valid.
                if (lifeTimeObject.End != null && lifeTimeObject.End <= Context.Date)
                {
                    return false;
                }
            }

            // Items that are not lifetime objects always pass the filter.
            return true;
        }

        private bool ContainsEndDate(object data)
        {
            LifetimeBusinessObject lifeTimeObject;
            if ((lifeTimeObject = data as LifetimeBusinessObject) != null)
            {
                if (lifeTimeObject.End != null)
                    return true;
            }
            return false;
        }

        private UIElement HideToggleButtonCreator()
        {
            return new ToggleButton { Style = Singleton<JCCoreResource>.Instance.Dictionary["LifeTimeBOFilterButton"] as Style };
        }
    }
}
