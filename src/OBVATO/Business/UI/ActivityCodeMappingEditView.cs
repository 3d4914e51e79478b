/*
 * Edits one activity code mapping in a modal window whose control uses this view as its
 * DataContext. The output codes come from a lazily built OutputActivityCodeCollectionView over the
 * model's OutputActivityCodes. Two relay commands let an input code's definition be set from typed
 * text through EventHelper.LookForSimilarActivityCode. ShowDialog shows the window and then
 * detaches the model, which detaches and drops the output code view and resets a localized string
 * list, so a later read builds new instances. Read-only mode is worked out once from a licensing
 * check, the model's IsEditable and a permission check, then cached.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Licensing;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class ActivityCodeMappingEditView : BusinessObjectEditView, IJCToolbarMenu
    {


        //==================================================================================================================================================================
        // Private members
        //==================================================================================================================================================================
        private bool? m_IsModeConsultationOnly;
        /// <summary>
        /// Both commands are built on first read of their properties and kept; each wraps
        /// SetActivityDefinition with a different removeRefOnEmpty value.
        /// </summary>
        ICommand m_SearchActivityDefCommand;
        ICommand m_ListActivityDefCommand;
        /// <summary>
        /// Created by OutputActivityCodes on first read and cleared by DetachModel, so the next
        /// read rebuilds it from the current model.
        /// </summary>
        OutputActivityCodeCollectionView m_OutputActivityCodes;
        ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        //==================================================================================================================================================================
        // Constructor
        //==================================================================================================================================================================
        public ActivityCodeMappingEditView(ActivityCodeMappingModel activityCodeMapping, Context context = null, JCContainerManager containerManager = null)
            : base(activityCodeMapping, context, containerManager)
        {
            ModelUniqueTag = "ActivityCodeMappingEditView";
        }

        //==================================================================================================================================================================
        // Show a window with all Edit Control View that was called by the parent window
        //==================================================================================================================================================================
        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["GestionAssocCodeActIcon"] as Style };
            ContainerManager.CanCloseParentWindow = true;
            // ShowModal's result is passed back to the caller;
            // ActivityCodeMappingCollectionView.ExecuteAddItem adds the new mapping only when it
            // is true.
            bool result = ContainerManager.ShowModal(window, BUIStrings.ManageActivityCodeMappingTitle, ControlView, this);
            // Detaching right after the window closes releases the output code view and resets the
            // activity_definition_description strings, so none of this session's views stay
            // attached.
            DetachModel();
            return result;
        }


        //==================================================================================================================================================================
        // Read only access if Module not licenced, or if permission to edit ActivityCodeMapping in CBOM is not acquired.
        //==================================================================================================================================================================
        public bool IsModeConsultationOnly
        {
            get
            {
                // Computed on first read only, so later licensing, permission or IsEditable
                // changes do not alter the mode of an existing view.
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    // Any single failed check makes the mode read-only. For example, a successful
                    // licensing check and a granted permission still give read-only when the
                    // mapping is not editable.
                    m_IsModeConsultationOnly = !LicensingRights.IsAllowed("JEMOD", false, Context).Successful || !ActivityCodeMapping.IsEditable || !Singleton<PermissionManager>.Instance.HasAccess(-1004, 2, Context);
                }
                return m_IsModeConsultationOnly.Value;
            }
        }


        public OutputActivityCodeCollectionView OutputActivityCodes
        {
            get
            {
                if (m_OutputActivityCodes == null)
                {
                    // Built with no container manager and closeOnSelect false, so CloseOnSelect
                    // stays false for this embedded list.
                    m_OutputActivityCodes = new OutputActivityCodeCollectionView(ActivityCodeMapping.OutputActivityCodes, Context,null,false);
                }
                return m_OutputActivityCodes;
            }
        }

        //==================================================================================================================================================================
        // View
        //==================================================================================================================================================================
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new ActivityCodeMappingEditControl();
            // The control binds to this edit view rather than to the model, so bindings reach the
            // commands and OutputActivityCodes through it.
            control.DataContext = this;

            return control;
        }

        protected override void AttachModel()
        {
            base.AttachModel();
            // A null property name signals that every property may have changed, so bindings
            // re-read all values once the model is attached.
            NotifyPropertyChanged(null);
        }
        protected override void DetachModel()
        {
            base.DetachModel();
            // Only a view that was actually built is detached; setting it to null makes the next
            // read of OutputActivityCodes build a fresh one.
            if (m_OutputActivityCodes != null)
            {
                m_OutputActivityCodes.DetachCollection();
                m_OutputActivityCodes = null;
            }
            Singleton<LocalizableStringManager>.Instance.ResetStringList("activity_definition_description", Context);
        }

        //==================================================================================================================================================================
        // View
        //==================================================================================================================================================================
        protected ActivityCodeMappingModel ActivityCodeMapping
        {
            get
            {
                // An as cast: null when Model is not an ActivityCodeMappingModel.
                return Model as ActivityCodeMappingModel;
            }
        }
        //==================================================================================================================================================================
        // No left top menu
        //==================================================================================================================================================================
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                // Always null.
                return null;
            }
        }

        //==================================================================================================================================================================
        // Add a save button to the right top menu
        //==================================================================================================================================================================
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    // Built once; the only item is the base view's save button.
                    m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                    
                }
                return m_RightToolbarItems;
            }
        }         //==================================================================================================================================================================
        // Search Activity Definition Command
        //==================================================================================================================================================================
        public ICommand SearchActivityDefCommand
        {
            get
            {
                if (m_SearchActivityDefCommand == null)
                {
                    // Passes removeRefOnEmpty as true, so an empty search text clears the input
                    // code's definition instead of searching.
                    m_SearchActivityDefCommand = new RelayCommand((x) => { SetActivityDefinition(x as JCObjectDependancySelectionControl.CommandParameter); });
                }
                return m_SearchActivityDefCommand;
            }
        }
        //==================================================================================================================================================================
        // List Activity Definition Command
        //==================================================================================================================================================================
        public ICommand ListActivityDefCommand
        {
            get
            {
                if (m_ListActivityDefCommand == null)
                {
                    // Passes false, so even an empty text is looked up and the current definition
                    // is never cleared by this command.
                    m_ListActivityDefCommand = new RelayCommand((x) => { SetActivityDefinition(x as JCObjectDependancySelectionControl.CommandParameter,false); });
                }
                return m_ListActivityDefCommand;
            }
        }

        private void SetActivityDefinition(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            // param must be non-null, and its Data must be an
            // InputActivityCodeCollectionItemModel, since both are dereferenced below without
            // checks.
            string text = param.SearchString;
            InputActivityCodeCollectionItemModel inputActivityCode = param.Data as InputActivityCodeCollectionItemModel;
            if (!string.IsNullOrEmpty(text) || !removeRefOnEmpty)
            {
                // The lookup is done for non-empty text, or for any text when removeRefOnEmpty is
                // false.
                ActivityDefinition activityDefinition = EventHelper.LookForSimilarActivityCode(Context, text, true);
                // The found definition is assigned only when there is one and it differs, so a
                // failed lookup keeps the old definition. For example, a current DefinitionId of
                // 12 and a match with Id 12 change nothing.
                if (activityDefinition != null && inputActivityCode.DefinitionId != activityDefinition.Id)
                {
                    inputActivityCode.DefinitionId = activityDefinition.Id;
                    

                }
            }
            else
            {
                    // Zero clears the input code's link to a definition.
                    inputActivityCode.DefinitionId = 0;
            }
        }
    }
}
