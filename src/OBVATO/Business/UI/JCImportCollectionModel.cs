/*
 * Drives a wizard that imports actors, contacts and matters from an exported data file. The
 * constructor reads nothing; InitializeAsync loads the file's data container in the background and
 * then builds the step list: initialization, an actor review step and a matter review step (each
 * only when the file holds such records), import, and finish. The initialization step turns the
 * container into one row model per actor and matter and then moves on by itself. The review steps
 * reuse one filtered grid in which the user can link or unlink rows to existing records. The
 * import step runs a new Importer on the container and fills in the finish page's title and
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.UI;
using OBVATO.DataContracts;
using OBVATO.ImportExport;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Types;
using System.Windows.Media.Animation;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Security.Role;
using OBVATO.Core.Utils;
using OBVATO.Core.ErrorServices;
using OBVATO.Utilities;
using System.Configuration;
using System.Xml.Serialization;
using System.Windows.Data;
using OBVATO.Licensing;
using OBVATO.DataImporter;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.UI
{
    public class JCImportCollectionModel : JCCollectionView, IJCWizardMenu
    {
        /// <summary>
        /// Created on first read of ChangeLinkCommand and reused after that.
        /// </summary>
        ICommand m_ChangeLinkCommand;

        /// <summary>
        /// Reads the data container from the file in Initialize. The import itself runs on a
        /// separate Importer that DoImport creates.
        /// </summary>
        OBVATO.ImportExport.Importer m_Importer;
        OBVATO.DataContracts.DCJCDataContainer m_DataContainer;
        /// <summary>
        /// Row models for actors, keyed by their data contract Id. BuildCollection fills it, and
        /// the same instance is passed to every actor and matter model it creates.
        /// </summary>
        Dictionary<string, JCImportActorModel> m_ActorDictionary;

        /// <summary>
        /// Preview controls cached by the runtime type of the selected row, so that each row type
        /// builds its control once and later selections of that type only refresh it.
        /// </summary>
        Dictionary<Type, FrameworkElement> m_BOImportItemControls;
        Dictionary<Type, FrameworkElement> m_DCImportItemControls;

        JCImportPreviewControl m_ImportPreviewControl;
        /// <summary>
        /// Stays null until Initialize has run, and every summary getter and CanChangeLink returns
        /// early while it is null.
        /// </summary>
        ConverterContext m_Context;

        ObservableCollection<JCStandardWizardItemModel> m_Steps;
        /// <summary>
        /// Position in Steps of the step now selected. SetStep changes it, and the CanDo guards
        /// compare it with the indices below.
        /// </summary>
        int m_CurrentStepIndex;
        JCImportCollectionControl m_CollectionControl;
        JCAdvancedProgressControl m_ProgressControl;
        JCProgressModel m_ProgressModel;
        TextBlock m_FinishControl;

        FrameworkElement m_DisplayedStep;

        ICommand m_NextStepCommand;

        /// <summary>
        /// Indices into Steps that CreateSteps assigns. A review step that is not created keeps its
        /// index at 0.
        /// </summary>
        int m_InitializationStepIndex;
        int m_ActorStepIndex;
        int m_MatterStepIndex;
        int m_ImportStepIndex;
        int m_FinishStepIndex;

        /// <summary>
        /// Selects the record kind shown by the permanent grid filter: c_ActorStep or c_MatterStep.
        /// The actor and matter steps set it before they refresh the view.
        /// </summary>
        int m_CurrentDCFilter;
        /// <summary>
        /// Set as the import begins and never cleared, so DoImportStep can start only one import
        /// per wizard.
        /// </summary>
        bool m_ImportStarted;
        string m_FinalStepMessage;
        string m_FinalStepTitle;

        const int c_ActorStep = 0;
        const int c_MatterStep = 1;

        public JCImportCollectionModel(string fileName)
            : base(new ThreadSafeObservableCollection<IJCImportItemModel>())
        {
            ModelUniqueTag = "JCImportCollectionModel";

            // Called before the Importer is created on the next line.
            Singleton<OBVATO.ImportExport.ConverterFactories>.Instance.Initialise();

            // The external id passed here is the licence client number from GetExternalId.
            m_Importer = new OBVATO.ImportExport.Importer(Context, GetExternalId());
            m_Importer.FileName = fileName;

            m_ActorDictionary = new Dictionary<string, JCImportActorModel>();

            m_BOImportItemControls = new Dictionary<Type, FrameworkElement>();
            m_DCImportItemControls = new Dictionary<Type, FrameworkElement>();

            // The grid columns, filters and toolbar are set up here. The grid stays empty until
            // the initialization step runs BuildCollection.
            BuildColumnDefinitions();
            BuildFilters();
            BuildToolbar();
        }

        /// <summary>
        /// Preview of the selected row's data. When the file came from this same instance
        /// (UseBusinessObjectlId), the business object preview is shown in this slot instead of the
        /// data contract preview.
        /// </summary>
        public FrameworkElement DCSummaryControl
        {
            get
            {
                // Returns null until Initialize has created m_Context and while no import row is
                // selected.
                if (SelectedItem != null && SelectedItem is IJCImportItemModel && m_Context != null)
                {
                    IJCImportItemModel item = SelectedItem as IJCImportItemModel;
                    Type itemType = SelectedItem.GetType();

                    if (!m_DCImportItemControls.ContainsKey(itemType))
                    {
                        if (m_Context.UseBusinessObjectlId)
                        {
                            m_DCImportItemControls.Add(itemType, item.CreateBOPreviewControl());
                        }
                        else
                        {
                            m_DCImportItemControls.Add(itemType, item.CreateDCPreviewControl());
                        }
                    }

                    // The cached control is refreshed on every read so that it shows the current
                    // selection.
                    FrameworkElement control = m_DCImportItemControls[itemType];
                    if (m_Context.UseBusinessObjectlId)
                    {
                        item.UpdateBOPreviewControl(control);
                    }
                    else
                    {
                        item.UpdateDCPreviewControl(control);
                    }
                    return control;
                }

                return null;
            }
        }

        /// <summary>
        /// Preview of the existing record the selected row is linked to. It is null for unlinked
        /// rows, so linking or unlinking in ChangeLink raises a change for this property.
        /// </summary>
        public FrameworkElement BOSummaryControl
        {
            get
            {
                if (SelectedItem != null && SelectedItem is IJCImportItemModel && m_Context != null)
                {
                    IJCImportItemModel item = SelectedItem as IJCImportItemModel;

                    if (item.DataMapping != null)
                    {
                        Type itemType = SelectedItem.GetType();

                        if (!m_BOImportItemControls.ContainsKey(itemType))
                        {
                            m_BOImportItemControls.Add(itemType, item.CreateBOPreviewControl());
                        }

                        FrameworkElement control = m_BOImportItemControls[itemType];
                        item.UpdateBOPreviewControl(control);
                        return control;
                    }
                }

                return null;
            }
        }
        /// <summary>
        /// The base Collection, typed back to the thread-safe collection passed to the base
        /// constructor. BuildCollection fills it from a worker thread.
        /// </summary>
        ThreadSafeObservableCollection<IJCImportItemModel> ImportItemModelCollection
        {
            get
            {
                return Collection as ThreadSafeObservableCollection<IJCImportItemModel>;
            }
        }

        /// <summary>
        /// async void: no caller observes it, so an exception from Initialize is shown here as an
        /// error and no step is created. CreateSteps runs
        /// after the await because it reads m_DataContainer, which Initialize fills in.
        /// </summary>
        public async void InitializeAsync()
        {
            // Raised here while the file loads, and cleared on both the failure path and the
            // success path.
            IsComputingFilter = true;
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    Initialize();
                });
            }
            catch (Exception e)
            {
                IsComputingFilter = false;
                JCMsgBox.ShowError(e.Message);
                return;
            }

            CreateSteps();

            IsComputingFilter = false;

            // Steps[0] is always the initialization step, so executing it starts BuildCollection
            // and then the automatic move to the first later step.
            Steps[0].DoCommand.Execute(null);
        }

        void Initialize()
        {
            // Runs on a worker thread and opens the file that was named in the constructor.
            m_DataContainer = m_Importer.GetDataContainer(m_Importer.FileName);

            m_Context = new ConverterContext(Context);
            m_Context.ExternalName = m_DataContainer.InstanceName;
            m_Context.MarkAllAsNew = true;

            m_Context.ThrowImportErrors = false;

            // A match means the file was exported from this same product instance.
            // UseBusinessObjectlId then switches the previews to business objects and disables
            // manual linking in CanChangeLink.
            if (GetExternalName(Context) == m_Context.ExternalName)
            {
                m_Context.UseBusinessObjectlId = true;
            }
        }

        /// <summary>
        /// Runs on a worker thread from DoInitializationStep and rebuilds every row from
        /// m_DataContainer on each call. Actors are handled first, so that contacts and matters can
        /// look them up in m_ActorDictionary.
        /// </summary>
        void BuildCollection(JCProgress progress)
        {
            // Each actor and matter is counted twice, once in its own loop and once in the
            // UpdateModelData loop at the end, while each contact is counted once. For example, 3
            // physical actors, 2 moral actors, 4 contacts and 5 matters give 6 + 4 + 4 + 10 = 24.
            progress.Maximum = ((m_DataContainer.PhysicalActors != null ? m_DataContainer.PhysicalActors.Count * 2 : 0) +
                (m_DataContainer.MoralActors != null ? m_DataContainer.MoralActors.Count * 2 : 0) +
                (m_DataContainer.Contacts != null ? m_DataContainer.Contacts.Count : 0) +
                (m_DataContainer.Matters != null ? m_DataContainer.Matters.Count * 2 : 0));
            progress.Value = 0;

            Collection.Clear();
            m_ActorDictionary.Clear();
            // The id mappings are reloaded before each lookup below, so the rows pick up links
            // saved since the last build.
            m_Context.RefreshIdMappings();

            if (m_DataContainer.PhysicalActors != null)
            {
                foreach (DCPhysicalActor dcPhysicalActor in m_DataContainer.PhysicalActors)
                {
                    // A duplicate Id gets an error box and no row, but the progress counter still
                    // moves on.
                    if (!m_ActorDictionary.ContainsKey(dcPhysicalActor.Id))
                    {
                        // The mapping that links this actor to an existing record, if one exists.
                        // The link column and the Linked filter read it as DataMapping.
                        OBVATO.ImportExport.DataObjects.IdMapping dataMapping = m_Context.IdMappings.Get(OBVATO.ImportExport.ObjectConverter<DCActor, OBVATO.Core.DataObjects.Actor>.GetClassId(), dcPhysicalActor.Id);
                        JCImportPhysicalActorModel newPhysicalActor = new JCImportPhysicalActorModel(dcPhysicalActor, m_ActorDictionary, dataMapping, m_Context);
                        Collection.Add(newPhysicalActor);
                        m_ActorDictionary.Add(dcPhysicalActor.Id, newPhysicalActor);
                    }
                    else
                    {
                        JCMsgBox.ShowError(String.Format(UIStrings.ImportXMLActorIdDuplicateError, dcPhysicalActor.Id));
                    }

                    progress.Value++;
                }
            }

            if (m_DataContainer.MoralActors != null)
            {
                foreach (DCMoralActor dcMoralActor in m_DataContainer.MoralActors)
                {
                    if (!m_ActorDictionary.ContainsKey(dcMoralActor.Id))
                    {
                        OBVATO.ImportExport.DataObjects.IdMapping dataMapping = m_Context.IdMappings.Get(OBVATO.ImportExport.ObjectConverter<DCActor, OBVATO.Core.DataObjects.Actor>.GetClassId(), dcMoralActor.Id);
                        JCImportMoralActorModel newMoralActor = new JCImportMoralActorModel(dcMoralActor, m_ActorDictionary, dataMapping, m_Context);
                        Collection.Add(newMoralActor);
                        m_ActorDictionary.Add(dcMoralActor.Id, newMoralActor);
                    }
                    else
                    {
                        JCMsgBox.ShowError(String.Format(UIStrings.ImportXMLActorIdDuplicateError, dcMoralActor.Id));
                    }

                    progress.Value++;
                }
            }

            if (m_DataContainer.Contacts != null)
            {
                foreach (DCContact dcContact in m_DataContainer.Contacts)
                {
                    JCImportActorModel actor;
                    // Contacts are not rows of their own. Each one is attached to the row of the
                    // actor whose Id equals ActorOfId, and a contact with no matching actor is
                    // skipped.
                    if (m_ActorDictionary.TryGetValue(dcContact.ActorOfId, out actor))
                    {
                        actor.Contacts.Add(dcContact);
                    }

                    progress.Value++;
                }
            }

            if (m_DataContainer.Matters != null)
            {
                // If no info bureau exists, no matter rows are created, and the progress for
                // matters is never counted.
                if (new OBVATO.Core.DataObjects.InfoBureauCollection(Context).QueryCount() == 0)
                {
                    JCMsgBox.ShowError(UIStrings.XMLImportErrorNoInfoBureau);
                }
                else
                {
                    foreach (DCMatter dcMatter in m_DataContainer.Matters)
                    {
                        OBVATO.ImportExport.DataObjects.IdMapping dataMapping = m_Context.IdMappings.Get(OBVATO.ImportExport.ObjectConverter<DCMatter, OBVATO.Core.DataObjects.Matter>.GetClassId(), dcMatter.Id);
                        Collection.Add(new JCImportMatterModel(dcMatter, m_ActorDictionary, dataMapping, m_Context));

                        progress.Value++;
                    }
                }
            }

            // Runs only after every row exists, so each model can resolve the other rows it refers
            // to through the shared actor dictionary.
            foreach (IJCImportItemModel item in ImportItemModelCollection)
            {
                item.UpdateModelData();
                progress.Value++;
            }
        }

        /// <summary>
        /// Row key for the base view. It joins the object type and the Id, so an actor and a matter
        /// with the same Id stay distinct; for example, type "Matter" with Id "42" gives
        /// "Matter_42".
        /// </summary>
        protected override object GetId(object item)
        {
            IJCImportItemModel importitem = (IJCImportItemModel)item;
            return importitem.DCObjectType + "_" + importitem.DataContract.Id;
        }

        /// <summary>
        /// The wizard control is bound to this model and shows DisplayedStep. The steps list drives
        /// navigation instead of a toolbar.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            return new JCWizardControl() { VisibleToolBar = false, DataContext = this };
        }

        public override FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                if (SelectedItem != null)
                {
                    if (m_ImportPreviewControl == null)
                    {
                        m_ImportPreviewControl = new JCImportPreviewControl()
                        {
                            DataContext = this
                        };
                    }

                    // Raising these makes the bindings read the summary getters again, and those
                    // getters refresh the cached controls for the new selection.
                    NotifyPropertyChanged("DCSummaryControl");
                    NotifyPropertyChanged("BOSummaryControl");

                    m_SelectedItemPreviewControl = m_ImportPreviewControl;
                }
                else
                {
                    m_SelectedItemPreviewControl = null;
                }

                return m_SelectedItemPreviewControl;
            }
        }

        /// <summary>
        /// Joins the product registry key and the instance read from the configuration file, with
        /// "_" between them. Initialize compares the result with the file's InstanceName.
        /// </summary>
        string GetExternalName(Context context)
        {
            return Singleton<ProductID>.Instance.RegistryKey() + "_" + JCPathHelper.GetInstanceFromConfig(context.Configuration.FileName);
        }

        void BuildColumnDefinitions()
        {
            ColumnDefinitions.Clear();
            ColumnDefinitions.Add(new JCIconColumnDefinition(UIStrings.ImportXMLLinked, "DataMapping", new JCImportLinkIconConverter(), false) { IsReadOnly = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ImportXMLID, "DataContract.Id", true) { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ImportXMLType, "DCObjectType", true, true) { Width = 100, IsReadOnly = true, IsSortable = true});
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ImportXMLNameDescription, "StringValue", true) { Width = 0, IsReadOnly = true, IsSortable = true});            
        }

        /// <summary>
        /// The permanent filter limits the grid to the record kind of the current review step, and
        /// any other value of m_CurrentDCFilter hides every row. The two delegate filters group
        /// rows by Yes or No for "linked" and "has warning or error".
        /// </summary>
        void BuildFilters()
        {
            JCPermanentFilter dcFilter = new JCPermanentFilter((x) =>
            {
                switch (m_CurrentDCFilter)
                {
                    case c_ActorStep:
                        return x.CastTo<IJCImportItemModel>().DataContract as DCActor != null;

                    case c_MatterStep:
                        return x.CastTo<IJCImportItemModel>().DataContract as DCMatter != null;

                    default:
                        return false;
                }
            });
            CustomFilters.Add(dcFilter);

            JCDelegateFilter matchFilter = new JCDelegateFilter(UIStrings.ImportXMLLinked, (x) =>
            {
                IJCImportItemModel item = ((IJCImportItemModel)x);
                // The result is yes when DataMapping is set, which is the same test the link icon
                // column uses.
                return item.DataMapping != null ? UIStrings.BtnYes : UIStrings.BtnNo;
            });

            CustomFilters.Add(matchFilter);

            JCDelegateFilter errorFilter = new JCDelegateFilter(UIStrings.ImportXMLWarningError, (x) =>
            {
                IJCImportItemModel item = ((IJCImportItemModel)x);
                // Any non-empty Error counts as yes.
                return String.IsNullOrEmpty(item.Error) ? UIStrings.BtnNo : UIStrings.BtnYes;
            });

            CustomFilters.Add(errorFilter);
        }

        void BuildToolbar()
        {
            RightToolbarItems.Clear();
            // The single toolbar button. It toggles the selected row's link through
            // ChangeLinkCommand.
            RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["UnLinkButton"] as Style, ChangeLinkCommand, "Link/Unlink"));
        }

        ICommand ChangeLinkCommand
        {
            get
            {
                if (m_ChangeLinkCommand == null)
                {
                    m_ChangeLinkCommand = new RelayCommand((x) => ChangeLink(), (x) => CanChangeLink());
                }

                return m_ChangeLinkCommand;
            }
        }

        bool CanChangeLink()
        {
            // Linking is disabled before Initialize has run, when nothing is selected, and when
            // the file comes from this same instance.
            return m_Context != null && !m_Context.UseBusinessObjectlId && SelectedItem != null;
        }

        /// <summary>
        /// Toggles the link of the selected row between the imported record and an existing record.
        /// The in-memory state changes only after the mapping has been saved or deleted with
        /// Status.Success, so a failed save or delete leaves the row as it was.
        /// </summary>
        void ChangeLink()
        {
            if (SelectedItem != null && SelectedItem is IJCImportItemModel)
            {
                IJCImportItemModel selectedItem = SelectedItem as IJCImportItemModel;

                if (selectedItem.DataMapping == null)
                {
                    // If no matching record is found, the method does nothing.
                    OBVATO.ImportExport.DataObjects.IdMapping dataMapping = selectedItem.FindDataMapping();
                    if (dataMapping != null)
                    {
                        if (dataMapping.Save() == OBVATO.Core.DataObjects.Status.Success)
                        {
                            m_Context.IdMappings.Add(dataMapping);
                            selectedItem.DataMapping = dataMapping;
                            // Validation runs again because the link state of this row has
                            // changed.
                            selectedItem.IsValid(true);
                            ValidateRelatedModels(selectedItem);
                            NotifyPropertyChanged("BOSummaryControl");
                        }
                    }
                }
                else
                {
                    if (selectedItem.DataMapping.Delete() == OBVATO.Core.DataObjects.Status.Success)
                    {
                        m_Context.IdMappings.Remove(selectedItem.DataMapping);
                        selectedItem.DataMapping = null;
                        selectedItem.IsValid(true);
                        ValidateRelatedModels(selectedItem);
                        NotifyPropertyChanged("BOSummaryControl");
                    }
                }
            }
        }

        void ValidateRelatedModels(IJCImportItemModel model)
        {
        }

        /// <summary>
        /// A new Importer is created on every call, with the step's progress object attached, and
        /// it imports the whole container. Its bool result decides between the failure text and the
        /// success text on the finish page.
        /// </summary>
        bool DoImport(JCProgress progress)
        {
            OBVATO.ImportExport.Importer importer = new OBVATO.ImportExport.Importer(Context, GetExternalId());
            importer.Progress = progress;
            return importer.Import(m_DataContainer);
        }
        
        string GetExternalId()
        {
            return LicensingModule.GetLicensingModule(Context).RegClientNo;
        }

        /// <summary>
        /// Collects the validation messages of every row at the given level. Identical texts are
        /// merged and the number of rows that gave each one is added. It returns an empty string
        /// when there are none.
        /// </summary>
        string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            string finalMsg = string.Empty;
            Dictionary<string, int> errorsCount = new Dictionary<string, int>();

            foreach (IJCImportItemModel item in ImportItemModelCollection)
            {
                foreach (string msg in item.ValidationManager.GetMessages(errorLevel))
                {
                    if (errorsCount.ContainsKey(msg))
                    {
                        errorsCount[msg]++;
                    }
                    else
                    {
                        errorsCount.Add(msg, 1);
                    }
                }
            }

            if (errorsCount.Count > 0)
            {
                // Each line begins with separator, and a count is shown only for repeated texts.
                // With separator "  • ", "A" from three rows and "B" from one row give "  • A (3)"
                // and "  • B" on separate lines.
                finalMsg = separator + string.Join(Environment.NewLine + separator, errorsCount.Select(x => x.Value > 1 ? string.Format("{0} ({1})", x.Key, x.Value) : x.Key));
            }

            return finalMsg;
        }

        #region Steps

        public ObservableCollection<JCStandardWizardItemModel> Steps
        {
            get
            {
                if (m_Steps == null)
                {
                    m_Steps = new ObservableCollection<JCStandardWizardItemModel>();
                }

                return m_Steps;
            }
        }

        /// <summary>
        /// Steps are numbered in the order they are added. With no matters, for example,
        /// initialization is 0, actors 1, import 2 and finish 3. Each command lambda reads the
        /// index field when it runs, not when it is built.
        /// </summary>
        void CreateSteps()
        {
            int currentIndex = 0;

            m_InitializationStepIndex = currentIndex;
            // The initialization step starts selected, because m_CurrentStepIndex begins at 0.
            Steps.Add(new JCProgressWizardItemModel(UIStrings.Initialization, currentIndex + 1, new RelayCommand((x) => DoInitializationStep(m_InitializationStepIndex), (x) => CanDoInitializationStep(m_InitializationStepIndex)), false) { IsSelected = true });
            currentIndex++;

            /*We only show the Actor Step if there are actors*/
            if ((m_DataContainer.MoralActors != null && m_DataContainer.MoralActors.Count > 0) ||
                (m_DataContainer.PhysicalActors != null && m_DataContainer.PhysicalActors.Count > 0))
            {
                m_ActorStepIndex = currentIndex;
                Steps.Add(new JCProgressWizardItemModel(UIStrings.ActorsTitle, currentIndex + 1, new RelayCommand((x) => DoActorStep(m_ActorStepIndex), (x) => CanDoActorStep(m_ActorStepIndex)), false));
                currentIndex++;
            }

            /*We only show the Matter Step if there are matters*/
            if (m_DataContainer.Matters != null && m_DataContainer.Matters.Count > 0)
            {
                m_MatterStepIndex = currentIndex;
                Steps.Add(new JCProgressWizardItemModel(BUIStrings.Matter90MenuTitle, currentIndex + 1, new RelayCommand((x) => DoMatterStep(m_MatterStepIndex), (x) => CanDoMatterStep(m_MatterStepIndex)), false));
                currentIndex++;
            }

            m_ImportStepIndex = currentIndex;
            Steps.Add(new JCProgressWizardItemModel(UIStrings.ImportXMLImport, currentIndex + 1, new RelayCommand((x) => DoImportStep(m_ImportStepIndex), (x) => CanDoImportStep(m_ImportStepIndex)), false));
            currentIndex++;

            m_FinishStepIndex = currentIndex;
            // The finish step has an empty name until SetStep copies FinalStepTitle into it.
            Steps.Add(new JCProgressWizardItemModel("", currentIndex + 1, new RelayCommand((x) => DoFinishStep(m_FinishStepIndex), (x) => CanDoFinishStep(m_FinishStepIndex)), true));
        }

        /// <summary>
        /// Marks every step before the target as complete (Maximum and Value set to 1) and sets
        /// Value to 0 on the target step and every later step. Then it moves the selection and
        /// picks the page to show. The actor and matter steps share the grid control,
        /// initialization and import share the progress control, and finish uses a text block. Each
        /// control is created once and reused.
        /// </summary>
        void SetStep(int step)
        {
            for (int i = 0; i < Steps.Count; i++)
            {
                if (i < step)
                {
                    (Steps[i] as JCProgressWizardItemModel).Progress.Maximum = 1;
                    (Steps[i] as JCProgressWizardItemModel).Progress.Value = 1;
                }
                else
                {
                    (Steps[i] as JCProgressWizardItemModel).Progress.Value = 0;
                }
            }

            Steps[m_CurrentStepIndex].IsSelected = false;
            m_CurrentStepIndex = step;
            Steps[m_CurrentStepIndex].IsSelected = true;

            if (m_CurrentStepIndex != m_InitializationStepIndex && m_CurrentStepIndex != m_ImportStepIndex && m_CurrentStepIndex != m_FinishStepIndex)
            {
                if (m_CollectionControl == null)
                {
                    m_CollectionControl = new JCImportCollectionControl()
                    {
                        DataContext = this
                    };
                }

                DisplayedStep = m_CollectionControl;
            }
            else
            {
                if (m_CurrentStepIndex != m_FinishStepIndex)
                {
                    if (m_ProgressControl == null)
                    {
                        m_ProgressModel = new JCProgressModel(null, null);
                        m_ProgressControl = new JCAdvancedProgressControl()
                        {
                            Margin = new Thickness(50),
                            DataContext = m_ProgressModel
                        };
                    }

                    // The shared progress control is pointed at the new step's own progress
                    // object, and its time estimate is restarted.
                    m_ProgressModel.StopCalculatingEstimatedTime();
                    m_ProgressModel.Progress = (Steps[m_CurrentStepIndex] as JCProgressWizardItemModel).Progress;
                    m_ProgressModel.StartCalculatingEstimatedTime();

                    DisplayedStep = m_ProgressControl;
                }
                else
                {
                    if (m_FinishControl == null)
                    {
                        m_FinishControl = new TextBlock()
                        {
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            TextWrapping = TextWrapping.Wrap
                        };
                    }

                    (Steps[m_FinishStepIndex] as JCStandardWizardItemModel).Name = FinalStepTitle;
                    m_FinishControl.Text = FinalStepMessage;

                    DisplayedStep = m_FinishControl;

                }
            }
        }

        bool CanDoInitializationStep(int step)
        {
            // Only the current step or an earlier one can be chosen, and none of these can be
            // chosen while the import step is current.
            return (step <= m_CurrentStepIndex) && (m_CurrentStepIndex != m_ImportStepIndex);
        }

        async void DoInitializationStep(int step)
        {
            SetStep(step);

            JCProgress progress = (Steps[m_InitializationStepIndex] as JCProgressWizardItemModel).Progress;

            IsComputingFilter = true;
            // The collection is built off the UI thread. Filters are cleared and the busy flag is
            // reset only after it completes.
            await Task.Factory.StartNew(() =>
            {
                BuildCollection(progress);
            });
            ClearCustomFilters();
            IsComputingFilter = false;

            // Moves on to the first review step, or to import when the file has no actors and no
            // matters.
            DoNextStep();
        }

        bool CanDoActorStep(int step)
        {
            return (step <= m_CurrentStepIndex) && (m_CurrentStepIndex != m_ImportStepIndex);
        }

        void DoActorStep(int step)
        {
            SetStep(step);

            // The view must be refreshed after the filter field changes, because the permanent
            // filter reads m_CurrentDCFilter only when the view is re-evaluated.
            m_CurrentDCFilter = c_ActorStep;
            CollectionView.Refresh();
        }

        bool CanDoMatterStep(int step)
        {
            return (step <= m_CurrentStepIndex) && (m_CurrentStepIndex != m_ImportStepIndex);
        }

        void DoMatterStep(int step)
        {
            SetStep(step);

            m_CurrentDCFilter = c_MatterStep;
            CollectionView.Refresh();
        }

        bool CanDoImportStep(int step)
        {
            return step <= m_CurrentStepIndex;
        }

        async void DoImportStep(int step)
        {
            // Runs once per wizard. Once the import has started, re-selecting it does nothing,
            // and CanDoNextStep and the review-step guards keep the user from leaving it while the
            // import is running.
            if (m_CurrentStepIndex != m_ImportStepIndex && !m_ImportStarted)
            {
                // Any row with a validation error blocks the import, and the merged error list is
                // shown instead.
                if (!ImportItemModelCollection.Any(x => x.ValidationManager.HasErrors))
                {
                    if (ImportItemModelCollection.Any(x => x.ValidationManager.HasWarnings))
                    {
                        string finalMsg = GetCollectionErrorMsg("  • " , (int)JCValidationLevel.Warning);
                        // The question defaults to No. Any answer other than Yes returns before
                        // SetStep, so the user stays on the review step and can try again.
                        if (!string.IsNullOrEmpty(finalMsg) && JCMsgBox.ShowYesNo(string.Format(UIStrings.ImportXMLWarningMsg, finalMsg), MessageBoxYesNoAction.No, "", MessageBoxImage.Question) != MessageBoxResult.Yes )
                        {
                            return;
                        }
                    }

                    SetStep(step);
                    m_ImportStarted = true;

                    JCProgress progress = (Steps[m_ImportStepIndex] as JCProgressWizardItemModel).Progress;

                    bool importResult = false;
                    try
                    {
                        // importResult is assigned inside the task, and it is read only after the
                        // await has completed.
                        await Task.Factory.StartNew<bool>(() =>
                        {
                            return importResult = DoImport(progress);
                        });
                        if (!importResult)
                        {
                            FinalStepTitle = UIStrings.ErrorCaption;
                            FinalStepMessage = UIStrings.txtImportFailed;
                        }
                        else
                        {
                            FinalStepTitle = UIStrings.SuccessCaption;
                            FinalStepMessage = UIStrings.txtImportCompleted;
                        }
                    }
                    catch (Exception e)
                    {
                        FinalStepTitle = UIStrings.ErrorCaption;
                        FinalStepMessage = UIStrings.txtImportFailed + Environment.NewLine + e.Message;
                    }

                    // Moves on to the finish step, whose page shows the title and message set
                    // above.
                    DoNextStep();

                    // Asks WPF to query the commands' CanExecute again, because the step index and
                    // m_ImportStarted changed outside any command routing.
                    CommandManager.InvalidateRequerySuggested();
                }
                else
                {
                    JCMsgBox.ShowError(String.Format(UIStrings.ImportXMLErrorMsg, GetCollectionErrorMsg("  • ")));
                }
            }
        }

        bool CanDoFinishStep(int step)
        {
            return step <= m_CurrentStepIndex;
        }

        void DoFinishStep(int step)
        {
            SetStep(step);
        }

        public string FinalStepTitle
        {
            get { return m_FinalStepTitle; }
            set
            {
                // A change notification is raised only when the value actually changes. The same
                // holds for the two properties below.
                if (m_FinalStepTitle != value)
                {
                    m_FinalStepTitle = value;

                    NotifyPropertyChanged("FinalStepTitle");
                }
            }
        }

        public string FinalStepMessage
        {
            get { return m_FinalStepMessage; }
            set
            {
                if (m_FinalStepMessage != value)
                {
                    m_FinalStepMessage = value;

                    NotifyPropertyChanged("FinalStepMessage");
                }
            }
        }

        public FrameworkElement DisplayedStep
        {
            get { return m_DisplayedStep; }
            set
            {
                if (m_DisplayedStep != value)
                {
                    m_DisplayedStep = value;

                    NotifyPropertyChanged("DisplayedStep");
                }
            }
        }

        public FrameworkElement DisplayedGeneralInfos
        {
            get
            {
                return null;
            }
            set
            {

            }
        }

        public ICommand NextStepCommand
        {
            get
            {
                if (m_NextStepCommand == null)
                {
                    m_NextStepCommand = new RelayCommand((x) => DoNextStep(), (x) => CanDoNextStep());
                }

                return m_NextStepCommand;
            }
            set
            {

            }
        }

        bool CanDoNextStep()
        {
            // Disabled while the initialization or import step is current, because both of those
            // move on by themselves when they finish.
            return (m_CurrentStepIndex != m_InitializationStepIndex) && (m_CurrentStepIndex != m_ImportStepIndex);
        }

        /// <summary>
        /// Runs the command of the next step. On the last step it closes the wizard's container
        /// instead.
        /// </summary>
        void DoNextStep()
        {
            if (m_CurrentStepIndex + 1 < Steps.Count)
            {
                Steps[m_CurrentStepIndex + 1].DoCommand.Execute(null);
            }
            else
            {
                ContainerManager.CloseContainer(true);
            }
        }

        public string NextStepCommandToolTip
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
