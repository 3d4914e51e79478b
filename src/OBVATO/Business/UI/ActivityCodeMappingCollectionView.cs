/*
 * Lists activity code mappings in a maximized modal window, sorted by name, with one read-only
 * name column and an extra filter on the relation type. Add, open and delete go through the base
 * collection view's command overrides. Add and delete permissions are read once in the constructor
 * and cached, so a permission change only affects views built afterwards. Opening or adding an
 * item shows a modal ActivityCodeMappingEditView. Once it closes, the mapping is reloaded with
 * Refresh: a status other than Status.Ok takes it out of the list, and success refreshes or adds
 * its row.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class ActivityCodeMappingCollectionView : JCBusinessObjectCollectionView<OBVATO.Core.DataObjects.ActivityCodeMapping>
    {
        /// <summary>
        /// Cached results of the two permission checks made in the constructor. m_CanDeleteAccess
        /// is one of the conditions in CanExecuteDeleteItem, and m_CanAddAccess is returned as is
        /// by CanExecuteAddItem.
        /// </summary>
        bool m_CanDeleteAccess;
        bool m_CanAddAccess;
        /// <summary>
        /// The second base argument is fixed at false and follows no parameter, while
        /// CloseOnSelection is handed on as the last base argument.
        /// </summary>
        public ActivityCodeMappingCollectionView(  ObservableCollection<ActivityCodeMapping> collection, bool CloseOnSelection = false, Context context = null, JCContainerManager containerManager = null)
            : base(collection, false, context, containerManager, CloseOnSelection)
        {

            ModelUniqueTag = "ActivityCodeMappingCollectionView";
            // Both checks run once, here, so their results last as long as this view, whatever
            // changes later in the permission manager.
            m_CanAddAccess = Singleton<PermissionManager>.Instance.HasAccess(-1004, 3, Context);
            m_CanDeleteAccess = Singleton<PermissionManager>.Instance.HasAccess(-1004, 4, Context);

        }
        /// <summary>
        /// Always returns true, whatever ShowModal reports, so a caller cannot tell from the result
        /// how the window was closed. A null title falls back to the standard management title.
        /// </summary>
        public bool ShowDialog(string title = null)
        {

            Title = title ?? BUIStrings.ManageActivityCodeMappingTitle;
            JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["GestionAssocCodeActIcon"] as Style, WindowState = WindowState.Maximized };
            ContainerManager.ShowModal(window, Title, ControlView, this);
            return true;

        }

        public override void AttachCollection()
        {
            // The sort is added only after the base has attached the collection, and the null
            // check skips sorting when no CollectionView exists.
            base.AttachCollection();
            if (CollectionView != null)
            {
                CollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            }
        }


        //==================================================================================================================================================================
        //  Column definition
        //==================================================================================================================================================================
        public override List<JCColumnDefinition> ColumnDefinitions
        {
            get
            {

                // Columns and custom filters are built together only in this first-time block, so
                // the RelationType filter is added once however often the property is read.
                if (m_ColumnDefinitions == null)
                {
                    m_ColumnDefinitions = new List<JCColumnDefinition>()
                    {
                         new JCTextColumnDefinition(BUIStrings.ActivityCodeMappingName, "Name", true) {IsReadOnly = true, IsSortable = true  }
                       };
                    InitializeCustomFilters(typeof(ActivityCodeMapping));

                   // Adds a RelationType filter, converted by JCEnumConverter, next to whatever
                   // filters InitializeCustomFilters set up for ActivityCodeMapping.
                   CustomFilters.Add(new JCPropertyFilter
                   {
                       Name = ColumnStrings.Col_Type,
                       Property = typeof(ActivityCodeMapping).GetProperty("RelationType"),
                       Converter = new JCEnumConverter()
                    });

               
                }
                return m_ColumnDefinitions;
            }
        }

        //==================================================================================================================================================================
        //  RightToolbarItems is used only to add a new ActivityCodeMapping
        //==================================================================================================================================================================
        public override ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();



                    // The only toolbar item is an add button bound to the base AddItemCommand.
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style, base.AddItemCommand, UIStrings.AddItemCommand));
                   

                }
                return m_RightToolbarItems;
            }
        }


        //==================================================================================================================================================================
        //  Id
        //==================================================================================================================================================================
        protected override object GetId(object item)
        {
            // A direct cast, so an item that is not an ActivityCodeMapping throws
            // InvalidCastException instead of yielding a default id.
            return ((ActivityCodeMapping)item).Id;
        }
        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            // The base builds the control, then drops are enabled on it and the drag handlers
            // below are hooked.
            FrameworkElement control = base.GetDefaultControl();
            control.AllowDrop = true;
            control.DragOver += pivot_DragOver;
            control.Drop += pivot_Drop;


            return control;
        }
        /// <summary>
        /// Drops
        /// </summary>
        private void pivot_Drop(object sender, DragEventArgs e)
        {

            List<string> filePaths = new List<string>();


            // Only file-drop data is read; data in any other format leaves the path list empty.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                foreach (String fileName in (String[])e.Data.GetData(DataFormats.FileDrop))
                {
                    filePaths.Add(fileName);
                }
            }

            foreach (string filePath in filePaths)
            {
                
            }
        }
        /// <summary>
        /// Drag over
        /// </summary>
        private void pivot_DragOver(object sender, DragEventArgs e)
        {
            e.Data.GetDataPresent(DataFormats.FileDrop);
        }
        //==================================================================================================================================================================
        //  Can't  delete System type
        //==================================================================================================================================================================
        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Three outcomes for a selected mapping: ActivityTypeToActivityCode is never
            // deletable, and any other type needs both SystemId 0 and the cached delete
            // permission. For example, a mapping with SystemId 5 stays undeletable even with
            // permission.
            if (SelectedItem != null && SelectedItem is ActivityCodeMapping)
            {
                ActivityCodeMapping activityCodeMapping = SelectedItem as ActivityCodeMapping;
                if (activityCodeMapping.RelationType == ActivityCodeMappingType.ActivityTypeToActivityCode)
                {
                    return false;
                }
                return activityCodeMapping.SystemId == 0 && m_CanDeleteAccess;
            }
            // With no selected ActivityCodeMapping, the base view decides.
            return base.CanExecuteDeleteItem(parameter);
        }


        //==================================================================================================================================================================
        //  Open the Edit window for an ActivityCodeMapping
        //==================================================================================================================================================================
        protected override void ExecuteOpenItem( object parameter)
        {
            if (SelectedItem != null)
            {

                // With CloseOnSelect the selection itself is the result: the container closes with
                // true and no editor opens.
                if (CloseOnSelect)
                {
                    ContainerManager.CloseContainer(true);
                }
                else
                {
                    ActivityCodeMapping activityCodeMapping = SelectedItem as ActivityCodeMapping;

                    // The editor receives the selected instance itself, wrapped in a new model,
                    // and the same instance is then reloaded and refreshed below.
                    ActivityCodeMappingEditView editView = new ActivityCodeMappingEditView(new ActivityCodeMappingModel(activityCodeMapping), Context);

                   

                    // The dialog result is ignored, so the item is reloaded whether the dialog was
                    // saved or cancelled.
                    editView.ShowDialog();

                    // A reload that does not return Status.Ok removes the mapping from the list.
                    // Otherwise RefreshItem updates its row.
                    if (activityCodeMapping.Refresh() != Status.Ok)
                    {
                        Collection.Remove(activityCodeMapping);
                    }
                    else
                    {
                        RefreshItem(activityCodeMapping);

                    }
                }
            }
        }


        //==================================================================================================================================================================
        //  Open the Edit window of a new ActivityCodeMapping
        //==================================================================================================================================================================
        protected override void ExecuteAddItem( object parameter)
        {

            ActivityCodeMapping newActivityCodeMapping = new ActivityCodeMapping(Context);
            // New mappings start with SystemId 0, the value CanExecuteDeleteItem requires, so a
            // mapping created here remains deletable.
            newActivityCodeMapping.SystemId = 0;
            ActivityCodeMappingEditView editView = new ActivityCodeMappingEditView(new ActivityCodeMappingModel(newActivityCodeMapping), Context);
            newActivityCodeMapping.Tracker.Clear();
            // Only a true dialog result leads to a reload. A failed reload calls Remove on the
            // collection, and a successful one adds the mapping.
            if (editView.ShowDialog())
            {
                if (newActivityCodeMapping.Refresh() != Status.Ok)
                {
                    Collection.Remove(newActivityCodeMapping);
                }
                else
                {
                    AddItem(newActivityCodeMapping);


                }
            }

        }
       

        protected override bool CanExecuteAddItem(object parameter)
        {
            // Returns the permission cached at construction.
            return m_CanAddAccess;
        }



    }
}
