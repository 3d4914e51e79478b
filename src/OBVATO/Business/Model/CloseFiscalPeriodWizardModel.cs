/*
 * Drives a two-step wizard that moves a ledger's closed-period date forward one month or closes
 * the whole fiscal year. The constructor reads the ledger's current fiscal year and closed period
 * through InitValues and proposes the next month-end, or switches to year closing when that
 * month-end reaches the fiscal year end. In step one, ExecuteNext checks the chosen date against
 * the fiscal year bounds and calls ValidateRules. In step two it writes the result back to the
 * ledger. Navigation only moves forward, and step two can be left only when no validation is
 * running and every rule in Rules succeeded.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Linq;

namespace OBVATO.Business.Model
{
  public partial class CloseFiscalPeriodWizardModel : WizardBaseModel
  {
    #region Fields
    /// <summary>
    /// Set by InitValues when the fiscal year is undefined and by ExecuteFirstStep when the date is
    /// out of range; GetErrorMsg returns it.
    /// </summary>
    private string m_ErrorMessage;
    private ThreadSafeObservableCollection<ClosingValidationRule> m_Rules;
    private bool m_IsValidating;

    /// <summary>
    /// When true, the wizard closes the whole fiscal year and NewClosedPeriod is ignored by both
    /// steps.
    /// </summary>
    private bool m_ClosingYear;
    private DateTime? m_FiscalYearStart;
    private DateTime? m_FiscalYearEnd;
    private DateTime? m_CurrentClosedPeriod;
    private DateTime? m_NewClosedPeriod;

    private bool m_CanExecuteWizard;
    #endregion Fields

    #region Attributes
    /// <summary>
    /// Passed to LedgerModule.GetLedgerModule each time the ledger is needed; the ledger is never
    /// cached.
    /// </summary>
    protected Context m_Context;
    #endregion Attributes

    #region Constructors
    public CloseFiscalPeriodWizardModel(Context context)
    {
      this.m_Context = context;
      // Rules is created before InitValues runs, so it is never null, even when the ledger or
      // fiscal year is missing.
      this.m_Rules = new ThreadSafeObservableCollection<ClosingValidationRule>();
      this.InitValues();
    }
    #endregion Constructors

    #region Methods
    public bool ExecuteFirstStep()
    {
      // Year closing skips the range check because NewClosedPeriod is null in that mode.
      if (ClosingYear)
      {
        // Nothing to do
      }
      else if (NewClosedPeriod == null || NewClosedPeriod < FiscalYearStart || NewClosedPeriod > FiscalYearEnd)
      {
        // A null date or one outside the fiscal year keeps the wizard on step one, because
        // ExecuteNext only advances on true.
        this.ErrorMessage = ModelStrings.PeriodWizardPeriodNotInFY;
        return false;
      }

      // Rules are validated only after the date check has passed.
      this.ValidateRules();

      return true;
    }

    public bool ExecuteSecondStep()
    {
      // With no ledger module nothing is written, and false keeps the wizard on step two.
      var ledger = LedgerModule.GetLedgerModule(m_Context);
      if (ledger != null)
      {
        if (this.ClosingYear)
        {
          // Update the fiscal year history
          var history = ledger.GetFiscalYearHistory();
          // The current fiscal year is read and appended to the history before
          // SetCurrentFiscalYear replaces it. Reversing these calls would record the new year in
          // the history instead of the old one.
          history.Add(ledger.GetCurrentFiscalYear());
          ledger.SetFiscalYearHistory(history);

          var nextFiscalYear = BTInfoBureau.GetNextFiscalYear(this.m_Context, ledger);
          ledger.SetCurrentFiscalYear(nextFiscalYear);
          // Clearing the closed period makes the next run of InitValues propose the first
          // month-end of the new year.
          ledger.SetPeriodClosed(null);
        }
        else
        {
          ledger.SetPeriodClosed(this.NewClosedPeriod);
        }
        return true;
      }
      else
        return false;
    }

    public override bool ExecuteNext()
    {
      var result = true;
      // Any other step index keeps result true and simply advances.
      switch (CurrentStepIndex)
      {
        case 0:
          result = ExecuteFirstStep();
          break;
        case 1:
          result = ExecuteSecondStep();
          break;
      }
      // The base step moves forward only after the step's own work succeeded.
      if (result)
        base.ExecuteNext();
      return result;
    }

    #region CanExecute
    public override bool CanExecuteNext()
    {
      // Step one can always proceed. Later steps need validation to have finished and every rule
      // to be Successful, and All is true for an empty Rules list.
      return CurrentStepIndex == 0 || !IsValidating && Rules.All(x => x.Successful);
    }

    public override bool CanExecutePrevious()
    {
      return false; // At the moment, the validation can't be undone, so disallow this
    }

    public override bool ExecuteFinish()
    {
      // Close the wizard
      if (CurrentStepIndex == 0) // If the wizard hasn't been launched yet, just close
        return true;
      return false;
    }

    public override bool CanExecuteFinish()
    {
      return CurrentStepIndex > 0;
    }

    public override bool CanNavigateTo(int stepIndex)
    {
      // Only the current step and earlier ones can be navigated to, never ahead.
      return base.CanNavigateTo(stepIndex) && stepIndex <= CurrentStepIndex;
    }
    #endregion CanExecute

    public string GetErrorMsg(int errorLevel = 0)
    {
      // errorLevel has no effect; the single stored message is returned.
      var result = ErrorMessage;

      return result;
    }
    #endregion Methods

    #region Properties
    #region Step 1

    public string ErrorMessage
    {
      get { return m_ErrorMessage; }
      set
      {
        if (m_ErrorMessage != value)
        {
          m_ErrorMessage = value;
          NotifyPropertyChanged("ErrorMessage");
        }
      }
    }
    #endregion Step 1

    #region Step 2
    public ThreadSafeObservableCollection<ClosingValidationRule> Rules
    {
      get { return m_Rules; }
      set
      {
        if (m_Rules != value)
        {
          m_Rules = value;
          NotifyPropertyChanged("Rules");
        }
      }
    }

    public bool IsValidating
    {
      get { return m_IsValidating; }
      set
      {
        if (m_IsValidating != value)
        {
          m_IsValidating = value;
          NotifyPropertyChanged("IsValidating");
        }
      }
    }
    #endregion Step 2

    #region Generic
    public DateTime? EffectiveClosingDate
    {
      // When closing the year, the effective date is FiscalYearEnd; otherwise it is
      // NewClosedPeriod, which may be null.
      get { return ClosingYear ? this.FiscalYearEnd : this.NewClosedPeriod; }
    }

    public bool ClosingYear
    {
      get { return m_ClosingYear; }
      set
      {
        if (m_ClosingYear != value)
        {
          m_ClosingYear = value;
          NotifyPropertyChanged("ClosingYear");
        }
      }
    }

    public DateTime? FiscalYearStart
    {
      get { return m_FiscalYearStart; }
      set
      {
        if (m_FiscalYearStart != value)
        {
          m_FiscalYearStart = value;
          NotifyPropertyChanged("FiscalYearStart");
        }
      }
    }

    public DateTime? FiscalYearEnd
    {
      get { return m_FiscalYearEnd; }
      set
      {
        if (m_FiscalYearEnd != value)
        {
          m_FiscalYearEnd = value;
          NotifyPropertyChanged("FiscalYearEnd");
        }
      }
    }

    public DateTime? CurrentClosedPeriod
    {
      get { return m_CurrentClosedPeriod; }
      set
      {
        if (m_CurrentClosedPeriod != value)
        {
          m_CurrentClosedPeriod = value;
          NotifyPropertyChanged("CurrentClosedPeriod");
        }
      }
    }

    public DateTime? NewClosedPeriod
    {
      get { return m_NewClosedPeriod; }
      set
      {
        if (m_NewClosedPeriod != value)
        {
          m_NewClosedPeriod = value;
          NotifyPropertyChanged("NewClosedPeriod");
        }
      }
    }

    public bool CanExecuteWizard
    {
      get { return m_CanExecuteWizard; }
      // Only InitValues sets it, and only when a ledger exists and its fiscal year has both a
      // start and an end; otherwise it stays false.
      private set
      {
        if (m_CanExecuteWizard != value)
        {
          m_CanExecuteWizard = value;
          NotifyPropertyChanged("CanExecuteWizard");
        }
      }
    }

    public DateRange GetCurrentFiscalYear()
    {
      var ledger = LedgerModule.GetLedgerModule(m_Context);
      if (ledger != null)
      {
        return ledger.GetCurrentFiscalYear();
      }
      // Without a ledger module, an empty DateRange is returned instead of null.
      return new DateRange();
    }

    public bool IsReopeningPeriod
    {
      // True when the new date is on or before the current closed period. A null NewClosedPeriod
      // makes the lifted comparison false.
      get { return CurrentClosedPeriod != null && NewClosedPeriod <= CurrentClosedPeriod.Value; }
    }
    #endregion Generic
    #endregion Properties

    #region Methods (Protected)
    protected void InitValues()
    {
      var ledger = LedgerModule.GetLedgerModule(m_Context);
      if (ledger != null)
      {
        var currentFiscalYear = ledger.GetCurrentFiscalYear();
        // Both bounds are required because .Value is later read from FiscalYearStart.
        if (currentFiscalYear == null || currentFiscalYear.Start == null || currentFiscalYear.End == null)
        {
          this.ErrorMessage = ModelStrings.PeriodWizardUndefinedFY;
        }
        else
        {
          this.FiscalYearStart = currentFiscalYear.Start;
          this.FiscalYearEnd = currentFiscalYear.End;
          this.CurrentClosedPeriod = ledger.GetPeriodClosed();

          if (this.CurrentClosedPeriod == null)
            this.NewClosedPeriod = this.FiscalYearStart.Value.AddMonths(1).AddDays(-1);
          else
          {
            // Adding a day first moves from a month-end to the first of the next month, so the
            // final result is always a month-end. Example: 31 January goes to 1 February, then 1
            // March, then the end of February. Adding the month directly to 31 January would clamp
            // to 28 February and land a day early.
            this.NewClosedPeriod = CurrentClosedPeriod.Value.AddDays(1).AddMonths(1).AddDays(-1);
            // When the next month-end reaches or passes the fiscal year end, the wizard switches
            // to closing the year and clears the date.
            if (NewClosedPeriod >= FiscalYearEnd)
            {
              this.NewClosedPeriod = null;
              this.ClosingYear = true;
            }
          }

          this.CanExecuteWizard = true;
        }
      }
    }

    protected override void InitializeSteps()
    {
      // The order of the steps fixes their indexes: index 0 is the parameter step and index 1 is
      // the validation step, as used by ExecuteNext.
      Steps.Add(new WizardStepModel(ModelStrings.PeriodWizardStepParam));
      Steps.Add(new WizardStepModel(ModelStrings.PeriodWizardStepValidation));
    }

    private Decimal GetUnbalancedBVAmount(DateRange range)
    {
      decimal result = 0;

      var accounts = new GLAccountCollection(m_Context);
      accounts.Load();
      foreach (var account in accounts)
      {
        if (account.Category == GLAccountCategory.Asset
          || account.Category == GLAccountCategory.Liability
          || account.Category == GLAccountCategory.Equity)
        {
          // Asset, liability, equity, expense and revenue accounts each add their balance from an
          // open start up to range.End; accounts in any other category add nothing.
          result += account.GetBalance(new DateRange(null, range.End), GLBalanceKind.Balance);
        }
        else if (account.Category == GLAccountCategory.Expense
          || account.Category == GLAccountCategory.Revenue)
        {
          result += account.GetBalance(new DateRange(null, range.End), GLBalanceKind.Balance);
        }
      }

      return result;
    }
    #endregion Methods (Protected)
  }
}
