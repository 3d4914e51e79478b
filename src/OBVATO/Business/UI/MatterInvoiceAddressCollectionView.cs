/*
 * Manages the invoice addresses of a matter, where each address is tied to one intervenor through
 * its IntervenorId. The list of intervenors still free to pick is computed on demand from
 * AvailableIntervenors minus those already used, and it is re-announced after every collection
 * change so bound pickers stay current. Adding an intervenor creates a new address item for it,
 * and duplicates or invalid parameters are ignored. Items can be added and removed, but delete is
 * always disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
  public class MatterInvoiceAddressCollectionView : JCCollectionView
  {
    public MatterInvoiceAddressCollectionView(MatterInvoiceAddressCollectionModel invoiceAddresses, Context context = null, JCContainerManager containerManager = null)
      : base((IList) invoiceAddresses, context, containerManager, false)
    {
      // The view title is taken from the collection model's Name.
      this.Title = invoiceAddresses.Name;
    }

    public List<IntervenorCollectionItemModel> FilteredIntervenors
    {
      get
      {
        // Keeps each available intervenor whose Id matches no address's IntervenorId; for example
        // available ids 3, 5, 7 against addresses with ids 5 and null leave 3 and 7.
        return System.Linq.Enumerable.ToList<IntervenorCollectionItemModel>(System.Linq.Enumerable.Where<IntervenorCollectionItemModel>((IEnumerable<IntervenorCollectionItemModel>) this.InvoiceAddresses.AvailableIntervenors, (Func<IntervenorCollectionItemModel, bool>) (x => !System.Linq.Enumerable.Any<MatterInvoiceAddressCollectionItemModel>((IEnumerable<MatterInvoiceAddressCollectionItemModel>) this.InvoiceAddresses, (Func<MatterInvoiceAddressCollectionItemModel, bool>) (y =>
        {
          int? intervenorId = y.IntervenorId;
          int id = ((BusinessObjectModel) x).Id;
          // GetValueOrDefault turns a null IntervenorId into 0, so the HasValue test stops an
          // address with no intervenor from matching an intervenor whose Id is 0.
          if (intervenorId.GetValueOrDefault() == id)
            return intervenorId.HasValue;
          return false;
        })))));
      }
    }

    protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      base.OnCollectionChanged(sender, e);
      // FilteredIntervenors has no backing field, so it must be re-announced here for bindings to
      // re-read it after any add or remove.
      this.NotifyPropertyChanged("FilteredIntervenors");
    }

    protected override bool CanExecuteAddItem(object parameter)
    {
      return true;
    }

    protected override bool CanExecuteRemoveItem(object parameter)
    {
      return true;
    }

    protected override bool CanExecuteDeleteItem(object parameter)
    {
      // Remove stays enabled while delete is refused, so items can only leave this collection
      // through the remove path.
      return false;
    }

    protected override object GetId(object item)
    {
      MatterInvoiceAddressCollectionItemModel invoiceAddressItem = item as MatterInvoiceAddressCollectionItemModel;
      if (invoiceAddressItem != null)
        return (object) invoiceAddressItem.IntervenorId;
      // The intervenor id is the item's identity; boxing a null IntervenorId gives null, and any
      // other item type gives 0.
      return (object) 0;
    }

    protected override void ExecuteAddItem(object parameter)
    {
      IntervenorCollectionItemModel intervenor = parameter as IntervenorCollectionItemModel;
      // Nothing is added if the parameter is not an intervenor, there is no collection, or an
      // address already points at that intervenor, so each intervenor appears at most once.
      if (intervenor == null || this.InvoiceAddresses == null || System.Linq.Enumerable.Any<MatterInvoiceAddressCollectionItemModel>((IEnumerable<MatterInvoiceAddressCollectionItemModel>) this.InvoiceAddresses, (Func<MatterInvoiceAddressCollectionItemModel, bool>) (x =>
      {
        int? intervenorId = x.IntervenorId;
        int id = ((BusinessObjectModel) intervenor).Id;
        if (intervenorId.GetValueOrDefault() == id)
          return intervenorId.HasValue;
        return false;
      })))
        return;
      // The new address carries only the intervenor id; every other field keeps the defaults of a
      // new MatterInvoiceAddress.
      this.AddItem((object) new MatterInvoiceAddressCollectionItemModel(this.Context, new MatterInvoiceAddress()
      {
        IntervenorId = new int?(((BusinessObjectModel) intervenor).Id)
      }));
    }

    /// <summary>
    /// Collection d'addresses de facturation
    /// </summary>
    public MatterInvoiceAddressCollectionModel InvoiceAddresses
    {
      get
      {
        // This is null if the base collection is of another type, but the constructor always
        // passes a MatterInvoiceAddressCollectionModel.
        return this.Collection as MatterInvoiceAddressCollectionModel;
      }
    }
  }
}
