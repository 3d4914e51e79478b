/*
 * Presents a FeeImposition for binding. The employee id and the start and end dates pass through
 * to the data object, and notices are raised only on real changes. The employee's display name and
 * actor id are reached through the Employee and Actor objects and fall back to empty or null when
 * either is missing. Rates are loaded lazily from an EmployeeModel built for the current
 * EmployeeId. They are cached until EmployeeId changes, and that setter also notifies the
 * dependent name, actor and rates properties.
 */
using System;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
  public class FeeImpositionCollectionItemModel : BusinessObjectModel
  {
    #region Properties
    public string EmployeeName
    {
      // The ?. chain gives null if either Employee or its Actor is missing, and ?? turns that into
      // an empty string.
      get { return FeeImposition.Employee?.Actor?.DisplayName ?? string.Empty; }
    }

    public int? ActorId
    {
      get { return FeeImposition.Employee?.Actor?.Id; }
    }

    public int? EmployeeId
    {
      get { return FeeImposition.EmployeeId; }
      set
      {
        if (FeeImposition.EmployeeId != value)
        {
          FeeImposition.EmployeeId = value;
          // Dropping the cached rates makes the next Tarifs read build them for the new employee;
          // the Tarifs notice tells bindings to do that read.
          m_Tarifs = null;
          NotifyPropertyChanged("EmployeeId");
          NotifyPropertyChanged("Tarifs");
          NotifyPropertyChanged("EmployeeName");
          NotifyPropertyChanged("ActorId");
        }
      }
    }

    public TarifCollectionModel Tarifs
    {
      get
      {
        // Rates are loaded once from the employee on first read and are null while no employee is
        // set. The cache is cleared when EmployeeId changes, so later reads load the new
        // employee's rates.
        if (m_Tarifs == null && EmployeeId.HasValue)
        {
          // A whole EmployeeModel is built here only to take its rates, using this model's
          // Context.
          EmployeeModel employeeModel = new EmployeeModel(Singleton<EmployeeCreator>.Instance.Create(EmployeeId.Value, Context));
          m_Tarifs = employeeModel.Tarifs;
        }
        return m_Tarifs;
      }
    }

    public DateTime? StartDate
    {
      get { return FeeImposition.Start; }
      set
      {
        if (FeeImposition.Start != value)
        {
          FeeImposition.Start = value;
          NotifyPropertyChanged("StartDate");
        }
      }
    }

    public DateTime? EndDate
    {
      get { return FeeImposition.End; }
      set
      {
        if (FeeImposition.End != value)
        {
          FeeImposition.End = value;
          NotifyPropertyChanged("EndDate");
        }
      }
    }
    #endregion

    internal FeeImposition FeeImposition
    {
      get
      {
        if (m_FeeImposition == null)
        {
          m_FeeImposition = Data as FeeImposition;
        }
        return m_FeeImposition;
      }
    }

    private void ValidateStartDate(ValidationResult result)
    {
      // The data object's own start check runs first. The missing-start error is written only if
      // that check left no message, so its message takes precedence.
      FeeImposition.ValidateStart(result);
      if (String.IsNullOrEmpty(result.ErrorMessage) && !StartDate.HasValue)
      {
        result.ErrorMessage = OBVATO.Core.CoreStrings.ErrorStartNotDefined;
      }
    }

    #region Constructors

    public FeeImpositionCollectionItemModel(FeeImposition feeImposition)
      : base(feeImposition)
    {
    }

    private FeeImposition m_FeeImposition;
    /// <summary>
    /// Null means either not loaded yet or no employee set.
    /// </summary>
    private TarifCollectionModel m_Tarifs;
    #endregion
  }
}
