/*
 * Runs a modal wizard that creates a matter. The type menu is at index 0, reference persons at 1,
 * and identifier, metadata and classifications at 2. Reaching index 3 creates the default folders
 * and closes the container with true. MatterWizardModel holds navigation and validation. This view
 * maps the model's CurrentStepIndex to a control that is built once and cached, and exposes it
 * through DisplayedStep to a wizard control bound to the view. When the model replaces its
 * MatterModel, the edit view is re-pointed and the cached controls for indexes 1 and 2 are dropped
 * so they rebuild against the new model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Classifications;
using OBVATO.Core.Utils;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class MatterWizardView : JCCoreView, IJCWizardMenu
    {
        private MatterEditView m_MatterEditView;
        private MatterTypeMenuView m_MatterTypeMenuView;
        private MatterWizardModel m_MatterWizardModel;
        private ObservableCollection<JCStandardWizardItemModel> m_Steps;
        private FrameworkElement m_DisplayedStep;
        private ICommand m_NextStepCommand;
        /// <summary>
        /// Cached controls for indexes 0, 1 and 2. A null field makes ShowStep build that control
        /// again the next time it is shown.
        /// </summary>
        private FrameworkElement m_Step1;
        private FrameworkElement m_Step2;
        private FrameworkElement m_Step3;

        /// <summary>
        /// Preselected matter type. When set, ShowDialog skips the type menu. When null, the wizard
        /// opens on the menu.
        /// </summary>
        protected ClassificationItem m_MatterType;
        protected int? m_FromActorId;

        #region constructors

        public MatterWizardView(Context context = null, int? matterTypeSystemId = null, int? fromActorId = null, JCContainerManager containerManager = null) : base(context, containerManager)
        {
            // The lifted comparison is false for a null id, so a null, zero or negative id leaves
            // m_MatterType null and the menu is shown.
            m_MatterType = matterTypeSystemId > 0 ? BTMatter.GetMatterTypeFromSystemId(matterTypeSystemId.Value, context) : null;
            m_FromActorId = fromActorId;
        }

        public MatterWizardView(Context context = null, ClassificationItem matterType = null, int? fromActorId = null, JCContainerManager containerManager = null) : base(context, containerManager)
        {
            m_MatterType = matterType;
            m_FromActorId = fromActorId;
        }

        #endregion constructors

        #region methods

        public bool ShowDialog()
        {
            if (m_MatterType != null)
            {
                //en matière, on doit vérifier que le type de dossier est un type de dossier réel et non fictif
                ClassificationItem real = MatterWizardModel.MatterTypeList.FirstOrDefault(x => x.Id == m_MatterType.Id);
                // The preselected type must match an entry of MatterTypeList by Id. If none
                // matches, no dialog is shown and the call returns false.
                if (real == null)
                    return false;

                // Setting the type on the model and then advancing follows the same path as
                // clicking a type in the menu, so the window opens directly on the step the model
                // moves to.
                MatterWizardModel.NewMatterType = real;
                ExecuteNextStepCommand();
            }
            else
                ShowStep(0);

            var window = GetWindow();

            // Returns whatever ShowModal reports. Reaching index 3 closes the container with true.
            return ContainerManager.ShowModal(window, null, ControlView, this);
        }

        public JCCoreWindow GetWindow()
        {
            var window = new JCEmptyWindow
            {
                Width = 1100,
                JCIconPath = JCCoreResource.Instance.Dictionary["MatterIcon"] as Style
            };

            // Binds the window caption to this view's Title, so the titles set in ShowStep appear
            // in the window.
            Binding binding = new Binding();
            binding.Source = this;
            binding.Path = new PropertyPath("Title");
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(window, Window.TitleProperty, binding);

            return window;
        }

        #endregion methods

        #region properties

        public MatterWizardModel MatterWizardModel
        {
            get
            {
                // The model is created on first access and subscribed once. Every later access
                // returns the same instance.
                if (m_MatterWizardModel == null)
                {
                    m_MatterWizardModel = CreateMatterWizardModel();
                    m_MatterWizardModel.PropertyChanged += m_MatterWizardModel_PropertyChanged;
                }
                return m_MatterWizardModel;
            }
        }

        /// <summary>
        /// Overridable factory, so a derived wizard can supply its own model built from the
        /// preselected type and actor id.
        /// </summary>
        protected virtual MatterWizardModel CreateMatterWizardModel()
        {
            return new MatterWizardModel(Context, m_MatterType, m_FromActorId);
        }

        private void m_MatterWizardModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A new MatterModel means different reference persons and classifications. Dropping
            // m_Step2 and m_Step3 stops the old controls from staying bound to the previous model.
            // m_Step1 is kept because the type menu does not depend on the matter.
            if (e.PropertyName == "MatterModel")
            {
                MatterEditView.Model = MatterWizardModel.MatterModel;
                m_Step2 = null;
                m_Step3 = null;
            }
        }

        protected MatterTypeMenuView MatterTypeMenuView
        {
            get
            {
                if (m_MatterTypeMenuView == null)
                {
                    // Every menu item's SelectedSystemId is wired to matterType_SelectedSystemId
                    // when the menu is first built. Choosing a type therefore advances the wizard
                    // without pressing Next.
                    m_MatterTypeMenuView = new MatterTypeMenuView(MatterWizardModel.MatterTypeList, Context);
                    foreach (var item in m_MatterTypeMenuView.MatterTypes)
                        item.SelectedSystemId += matterType_SelectedSystemId;
                }

                return m_MatterTypeMenuView;
            }
        }

        protected MatterEditView MatterEditView
        {
            get
            {
                // Built lazily from whichever MatterModel the model holds at first access. Later
                // replacements are pushed in by the PropertyChanged handler.
                if (m_MatterEditView == null)
                    m_MatterEditView = MatterEditView.Create(MatterWizardModel.MatterModel, Context, ContainerManager);

                return m_MatterEditView;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // The wizard control uses this view as its DataContext, reading Steps, DisplayedStep
            // and NextStepCommand from it.
            return new JCWizardControl
            {
                DataContext = this
            };
        }

        private void InitializeSteps(ObservableCollection<JCStandardWizardItemModel> steps)
        {
            int index = 0;
            foreach (WizardStepModel step in MatterWizardModel.Steps)
            {
                // Each closure captures its own copy of the index, because index is declared
                // outside the loop and keeps changing. For three model steps the items are
                // numbered 1, 2 and 3, their commands navigate to 0, 1 and 2, and only the first
                // starts selected.
                int position = index;
                steps.Add(new JCStandardWizardItemModel(step.StepTitle, position + 1, new RelayCommand(param =>
                {
                    // The model is moved first so that ShowStep and the step titles see the new
                    // position.
                    MatterWizardModel.NavigateTo(position);
                    ShowStep(position);
                },
                param => MatterWizardModel.CanNavigateTo(position)),
                position == 0));
                index += 1;
            }
        }

        private void ShowStep(int index)
        {
            // The header is updated before the content. The switch then handles indexes 0 to 3,
            // and any other index only changes the selection.
            SelectStep(index);
            switch (index)
            {
                case 0:
                    Title = "Création d'un dossier";
                    m_Step1 = m_Step1 ?? CreateStep1Control();
                    DisplayedStep = m_Step1;
                    break;

                case 1:
                    Title = "Création d'un dossier de type " + MatterWizardModel.NewMatterTypeName;
                    m_Step2 = m_Step2 ?? CreateStep2Control();
                    DisplayedStep = m_Step2;
                    break;

                // Index 2 sets no title, so the title from index 1, which includes the type name,
                // stays visible.
                case 2:
                    m_Step3 = m_Step3 ?? CreateStep3Control();
                    DisplayedStep = m_Step3;
                    break;

                // Index 3 is past the last editing step. It shows no control, creates the folders
                // and closes the container with a positive result.
                case 3:
                    TryCreatingDefaultFolders();
                    ContainerManager.CloseContainer(true);
                    break;
            }
        }

        private void TryCreatingDefaultFolders()
        {
            try
            {
                var builder = new JCJaltetroPathBuilder(Context);
                var matter = MatterWizardModel.MatterModel;
                // The folder path is resolved from the matter's Id and ClassId. The default folder
                // set is chosen by its TypeId.
                var path = builder.GetBusinessObjectPath(matter.Id, matter.ClassId);
                JaltetroHelper.CreateDefaultFolders(Context, path, matter.TypeId);
            }
            catch (Exception e)
            {
                //Si la création des dossiers par défaut ne fonctionne pas pour une raison quelconque
                //on n'arrête pas pour autant le workflow de création de dossier(pas un problème bloquant)
                JCMsgBox.ShowError(e.Message);
            }
        }

        private void SelectStep(int index)
        {
            // Leaves exactly one item selected when the index is in range. An index past the end
            // of the list, as the closing index can be, deselects every item.
            for (int i = 0; i < Steps.Count; i++)
            {
                if (i == index)
                    Steps[i].IsSelected = true;
                else
                    Steps[i].IsSelected = false;
            }
        }

        private FrameworkElement CreateStep1Control()
        {
            // Reuses the menu view's own control and adds a margin to it.
            var control = MatterTypeMenuView.ControlView;
            control.Margin = new Thickness(20);
            return control;
        }

        private FrameworkElement CreateStep2Control()
        {
            // Only when the wizard was opened from an actor is the prefilled intervenor pushed
            // into the card. A matter with TypeSystemId 14 uses the supplier role, and any other
            // type uses the client role.
            if (m_FromActorId != null)
            {
                if (MatterWizardModel.MatterModel.TypeSystemId == 14) //sous assurance
                {
                    var supplierCard = MatterWizardModel.MatterModel.ReferencePersonCollectionModel.GetIntervenorBySystemId(IntervenorRoleSystemIds.Supplier);
                    MatterEditView.ReferencePersonCollectionView.SetSupplierCard(supplierCard);
                }
                else
                {
                    var clientCard = MatterWizardModel.MatterModel.ReferencePersonCollectionModel.GetIntervenorBySystemId(IntervenorRoleSystemIds.Client);
                    MatterEditView.ReferencePersonCollectionView.SetClientCard(clientCard);
                }
            }

            var control = new JCMatterWizardReferencePersonCollectionControl();
            control.Margin = new Thickness(20);
            // The control binds to the edit view's reference person collection, the same one that
            // received the card above.
            control.DataContext = MatterEditView.ReferencePersonCollectionView;

            return control;
        }

        private FrameworkElement CreateStep3Control()
        {
            // The stack's DataContext is the edit view, so the identifier and metadata controls
            // inside it bind to the edit view.
            StackPanel stack = new StackPanel { DataContext = MatterEditView };

            var matterIdControl = new JCMatterIdControl { Margin = new Thickness(20, 20, 20, 0) };
            stack.Children.Add(matterIdControl);

            var matterMetaControl = new MatterMetaDataEditControl() { Margin = new Thickness(20) };
            stack.Children.Add(matterMetaControl);

            // Classification definitions are read from the parent class when ClassIds returns one,
            // otherwise from the matter's own class. The section is added only when at least one
            // definition exists.
            int? parentId = ClassIds.GetParentId(MatterWizardModel.MatterModel.ClassId);
            var classificationDefs = ClassificationDefCollection.Get(parentId != null ? parentId.Value : MatterWizardModel.MatterModel.ClassId, Context);
            if (classificationDefs.Count > 0)
            {

                // The panel's DataContext switches to the edit view's classifications, and the
                // section and link control inherit it.
                StackPanel classificationPanel = new StackPanel { DataContext = MatterEditView.Classifications, Margin = new Thickness(20) };

                var classificationSection = new JCFormSectionControl
                {
                    Label = UIStrings.ClassificationsTitle,
                    IsExpanded = true
                };

                var classificationControl = new ClassificationItemLinkCollectionControl
                {
                    Margin = new Thickness(20)
                };

                classificationSection.Toolbar = new JCBOCollectionInfoSection { HorizontalAlignment = HorizontalAlignment.Left };
                classificationSection.Content = classificationControl;
                classificationPanel.Children.Add(classificationSection);

                stack.Children.Add(classificationPanel);
            }

            return stack;
        }

        private void matterType_SelectedSystemId(object sender, ClassificationItem e)
        {
            // Same sequence as a preselected type: record the choice on the model, then advance
            // through the shared next-step logic.
            MatterWizardModel.NewMatterType = e;
            ExecuteNextStepCommand();
        }

        #endregion properties

        #region IJCWizardMenu Membres

        public ObservableCollection<JCStandardWizardItemModel> Steps
        {
            get
            {
                // The step items are built once, on first access, from the model's step list.
                if (m_Steps == null)
                {
                    m_Steps = new ObservableCollection<JCStandardWizardItemModel>();
                    InitializeSteps(m_Steps);
                }
                return m_Steps;
            }
        }

        public FrameworkElement DisplayedStep
        {
            get
            {
                return m_DisplayedStep;
            }
            set
            {
                // Notifies only on a real change, so reassigning the cached control for the
                // current step does not refresh the wizard.
                if (m_DisplayedStep != value)
                {
                    m_DisplayedStep = value;
                    NotifyPropertyChanged("DisplayedStep");
                }
            }
        }

        public FrameworkElement DisplayedGeneralInfos { get; set; }

        public ICommand NextStepCommand
        {
            get
            {
                if (m_NextStepCommand == null)
                {
                    m_NextStepCommand = new RelayCommand(
                        param => ExecuteNextStepCommand(),
                        param => CanExecuteNextStepCommand()
                        );
                }
                return m_NextStepCommand;
            }
        }

        private bool CanExecuteNextStepCommand()
        {
            // Next stays disabled on the type menu at index 0, where the wizard advances only when
            // a type is clicked.
            return MatterWizardModel.CanExecuteNext() && MatterWizardModel.CurrentStepIndex > 0;
        }

        private void ExecuteNextStepCommand()
        {
            // Leaving index 2 saves the matter. Declining the warning prompt returns before
            // ExecuteNext, so the wizard stays on the same step.
            if (MatterWizardModel.CurrentStepIndex == 2 && !ConfirmSaveWarning())
                return;

            if (MatterWizardModel.ExecuteNext())
            {
                // After the final advance, the user is warned if the automatic number differs from
                // the one shown earlier. The warning shows both the peeked and the assigned
                // number.
                if (MatterWizardModel.CurrentStepIndex >= 3 && MatterWizardModel.MatterAutomaticNumberChanged)
                {
                    JCMsgBox.ShowWarning(string.Format(BUIStrings.MatterNewAtuomaticNumber, MatterWizardModel.MatterModel.FormattedPeekedNumber, MatterWizardModel.MatterModel.Number));
                }

                ShowStep(MatterWizardModel.CurrentStepIndex);
            }
            else
            {
                // On failure, the model's first level-0 error is shown, or a generic invalid-data
                // message when there is none.
                string msg = MatterWizardModel.GetErrorMsg(0);
                JCMsgBox.ShowError(string.IsNullOrEmpty(msg) ? UIStrings.ErrInvalidData : msg);
            }
        }

        public string NextStepCommandToolTip { get { return string.Empty; } }

        protected virtual bool ConfirmSaveWarning()
        {
            MatterModel matter = MatterWizardModel.MatterModel;

            // Asks only when the matter is valid and has warning-level messages. A null or invalid
            // matter, or one without warnings, returns true without prompting.
            if (matter != null && matter.IsValid())
            {
                var warn = matter.GetErrorMsg(ValidationManager.c_WarningErrorLevel, null);
                if (!string.IsNullOrEmpty(warn))
                {
                    warn += Environment.NewLine + Environment.NewLine + ModelStrings.TxtAskContinue;
                    // No is the default answer, and any result other than Yes cancels the save.
                    if (JCMsgBox.ShowYesNo(warn, MessageBoxYesNoAction.No, "", MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return false;
                }
            }
            return true;
        }

        #endregion IJCWizardMenu Membres
    }
}
