/*
 * Wraps an ExternalMandate so its fields can be bound and edited. Each setter writes straight
 * through to the mandate and raises change notices only when the value really differs. Supplier
 * and representative names are read from the loaded related objects, so their notices go out
 * together with their ids. The mandate is cast from the base Data once and cached, and AttachData
 * drops that cache so a newly attached object is read instead. A single validation rule is
 * registered, on SupplierId.
 */
using System;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.CoreApp;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
  public class ExternalMandateCollectionItemModel : BusinessObjectModel
  {
    public ExternalMandateCollectionItemModel(ExternalMandate externalMandate)
      : base(externalMandate)
    {
    }

    public string SupplierName
    {
      // Gives an empty string rather than null when no supplier object is loaded, so bound text
      // never receives null.
      get { return ExternalMandate.Supplier != null ? ExternalMandate.Supplier.DisplayName : string.Empty; }
    }

    public int SupplierId
    {
      get { return ExternalMandate.SupplierId; }
      set
      {
        if (ExternalMandate.SupplierId != value)
        {
          ExternalMandate.SupplierId = value;
          NotifyPropertyChanged("SupplierId");
          // SupplierName depends on the supplier, so its notice is raised along with the id's and
          // name bindings re-read it.
          NotifyPropertyChanged("SupplierName");
        }
      }
    }

    public string RepresentativeName
    {
      get { return ExternalMandate.Representative != null ? ExternalMandate.Representative.DisplayName : string.Empty; }
    }

    public int? RepresentativeId
    {
      get { return ExternalMandate.RepresentativeId; }
      set
      {
        // Nullable comparison treats null and null as equal, so clearing an already empty
        // representative raises no notice.
        if (ExternalMandate.RepresentativeId != value)
        {
          ExternalMandate.RepresentativeId = value;
          NotifyPropertyChanged("RepresentativeId");
          NotifyPropertyChanged("RepresentativeName");
        }
      }
    }

    public string ReferenceNumber
    {
      get { return ExternalMandate.ReferenceNumber; }
      set
      {
        if (ExternalMandate.ReferenceNumber != value)
        {
          ExternalMandate.ReferenceNumber = value;
          NotifyPropertyChanged("ReferenceNumber");
        }
      }
    }

    public string Description
    {
      get { return ExternalMandate.Description; }
      set
      {
        if (ExternalMandate.Description != value)
        {
          ExternalMandate.Description = value;
          NotifyPropertyChanged("Description");
        }
      }
    }

    public DateTime? Start
    {
      get { return ExternalMandate.Start; }
      set
      {
        if (ExternalMandate.Start != value)
        {
          ExternalMandate.Start = value;
          NotifyPropertyChanged("Start");
        }
      }
    }

    public DateTime? End
    {
      get { return ExternalMandate.End; }
      set
      {
        if (ExternalMandate.End != value)
        {
          ExternalMandate.End = value;
          NotifyPropertyChanged("End");
        }
      }
    }
    
    public int MatterId
    {
      get { return ExternalMandate.MatterId; }
      set
      {
        if (ExternalMandate.MatterId != value)
        {
          ExternalMandate.MatterId = value;
          NotifyPropertyChanged("MatterId");
        }
      }
    }

    protected override void AttachData()
    {
      base.AttachData();
      // Clears the cached mandate so the next read casts the newly attached Data; the null
      // property name then signals, by the INotifyPropertyChanged convention, that every property
      // may have changed.
      m_ExternalMandate = null;
      NotifyPropertyChanged(null);
    }

    protected override void InitializeValidationManager()
    {
      ValidationManager.Register("SupplierId", ValidateSupplier);
    }

    private void ValidateSupplier(ValidationResult result)
    {
      // An untouched item is never flagged. The check looks at the loaded Supplier object rather
      // than SupplierId, so an id that resolves to no supplier also fails.
      if (IsDirty && ExternalMandate != null && ExternalMandate.Supplier == null)
      {
        result.ErrorMessage = CoreStrings.ExternalMandateNoSupplierError;
      }
    }

    /// <summary>
    /// If Data is not an ExternalMandate, the cast gives null and the cache stays empty, so each
    /// read tries the cast again.
    /// </summary>
    internal ExternalMandate ExternalMandate
    {
      get
      {
        if (m_ExternalMandate == null)
        {
          m_ExternalMandate = Data as ExternalMandate;
        }
        return m_ExternalMandate;
      }
    }

    private ExternalMandate m_ExternalMandate;
  }
}
