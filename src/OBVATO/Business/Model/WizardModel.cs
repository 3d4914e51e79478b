/*
 * Models a step-by-step wizard whose steps have titles that raise change notifications, while the
 * base class tracks the current step index. A subclass fills the steps in InitializeSteps, which
 * runs the first time Steps is read. Each navigation method checks its Can counterpart before it
 * changes the index and returns whether it moved. Validation errors come from the validation
 * manager.
 */
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace OBVATO.Business.Model
{
    public class WizardStepModel : JCBaseModel
    {
        private string m_StepTitle;
        public WizardStepModel(string title)
        {
            m_StepTitle = title;
        }

        public string StepTitle
        {
            get { return m_StepTitle; }
            set
            {
                // The notification is raised only when the title actually changes.
                if (m_StepTitle != value)
                {
                    m_StepTitle = value;
                    NotifyPropertyChanged("StepTitle");
                }
            }
        }
    }

    public abstract class WizardBaseModel : ValidableObjectModel
    {
        private ObservableCollection<WizardStepModel> m_Steps;

        public WizardBaseModel()
        {
        }

        public virtual bool ExecuteNext()
        {
            if (CanExecuteNext())
            {
                ++CurrentStepIndex;
                return true;
            }

            else return false;
        }

        public virtual bool CanExecuteNext()
        {
            // With three steps, Next works from index 0 or 1 but not from 2, and with no steps it
            // never works.
            return CurrentStepIndex < Steps.Count - 1;
        }

        public virtual bool ExecutePrevious()
        {
            if (CanExecutePrevious())
            {
                --CurrentStepIndex;
                return true;
            }

            else return false;
        }

        public virtual bool CanExecutePrevious()
        {
            return CurrentStepIndex > 0;
        }

        public virtual bool ExecuteFinish()
        {
            if (CanExecuteFinish())
            {
                // Finish jumps straight to the last step: with four steps it moves from index 1 to
                // 3. Its condition matches CanExecuteNext.
                CurrentStepIndex = Steps.Count - 1;
                return true;
            }

            else return false;
        }

        public virtual bool CanExecuteFinish()
        {
            return CurrentStepIndex < Steps.Count - 1;
        }

        public virtual void NavigateTo(int stepIndex)
        {
            // An index outside the step list is ignored without error.
            if (CanNavigateTo(stepIndex))
            {
                CurrentStepIndex = stepIndex;
            }
        }

        public virtual bool CanNavigateTo(int stepIndex)
        {
            return stepIndex >= 0 && stepIndex < Steps.Count;
        }

        public ObservableCollection<WizardStepModel> Steps
        {
            get
            {
                if (m_Steps == null)
                {
                    // The field is assigned before InitializeSteps runs, so a subclass that reads
                    // Steps while adding steps gets this same collection instead of starting the
                    // setup again.
                    m_Steps = new ObservableCollection<WizardStepModel>();
                    InitializeSteps();
                }
                return m_Steps;
            }
        }

        public int CurrentStepIndex { get; protected set; }

        protected override void FillErrorMsg(List<String> errors, int errorLevel = 0)
        {
            // The messages for the requested level are added to the caller's list.
            String[] messages = ValidationManager.GetMessages(errorLevel);
            errors.AddRange(messages);
        }

        protected abstract void InitializeSteps();
    }
}
