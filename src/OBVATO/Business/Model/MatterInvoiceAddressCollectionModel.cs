/*
 * Builds the list of invoice address item models for a matter from its source rows, discarding
 * rows whose intervenor lacks an invoicing role. Construction runs InitializeCollection, which
 * through DoInitializeCollection creates one item per row and deletes rejected rows from the
 * source collection while the matter's tracker is paused. AvailableIntervenors offers the matter
 * intervenors with the same four roles that the item's IsIntervenorValid accepts.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
    public class MatterInvoiceAddressCollectionModel : BusinessObjectCollectionModel<MatterInvoiceAddressCollectionItemModel, MatterInvoiceAddress>
    {
        List<IntervenorCollectionItemModel> m_AvailableIntervenors;

	    public MatterInvoiceAddressCollectionModel(Matter matter, Context context, ObservableItemCollection<MatterInvoiceAddress> invoiceAddresses)
			: base(invoiceAddresses)
        {
			Context = context;
            Matter = matter;

            InitializeCollection();
        }

        public Context Context { get; set; }

        public Matter Matter { get; set; }

        public List<IntervenorCollectionItemModel> AvailableIntervenors
        {
            get
            {
                // The filtered list is built once. Each later read returns a new list ordered by
                // Name, e.g. intervenors named B and A come back as A, B, so changes to the
                // returned list do not reach the cache. An empty cache is returned itself.
                if (m_AvailableIntervenors == null)
                {
                    m_AvailableIntervenors = new List<IntervenorCollectionItemModel>();

                    foreach (Intervenor intervenor in Matter.Intervenors)
                    {
                        if (intervenor.Classifications.Any(x => x.ClassificationItem != null && ((x.ClassificationItem.SystemId == IntervenorRoleSystemIds.Client || x.ClassificationItem.SystemId == IntervenorRoleSystemIds.Supplier || x.ClassificationItem.SystemId == IntervenorRoleSystemIds.ClientRespondant) || x.ClassificationItem.SystemId == IntervenorRoleSystemIds.FacturedToPerson)))
                        {
                            m_AvailableIntervenors.Add(new IntervenorCollectionItemModel(intervenor));
                        }
                    }
                }

                return m_AvailableIntervenors != null && m_AvailableIntervenors.Any() ? m_AvailableIntervenors.OrderBy(x => x.Name).ToList() : m_AvailableIntervenors;
            }
        }

	    public override string Name
	    {
            get
            {
                return ModelStrings.InvoiceAddresses;
            }
	    }

        protected override void  DoInitializeCollection()
        {
	        Matter.Tracker.Pause();
 
            // ToList takes a snapshot because rows are removed from m_SourceCollection inside the
            // loop.
            foreach (MatterInvoiceAddress invoiceAddress in m_SourceCollection.ToList())
            {
                MatterInvoiceAddressCollectionItemModel item = CreateItem(invoiceAddress);

                if (item != null)
                {
                    Add(item);
                }
                else
                {
                    m_SourceCollection.Remove(invoiceAddress);
                }
            }

	        Matter.Tracker.Resume();
        }
	
        protected override MatterInvoiceAddressCollectionItemModel CreateItem(MatterInvoiceAddress sourceItem)
        {
            var model = new MatterInvoiceAddressCollectionItemModel(Context, sourceItem);
            // A row also fails when its intervenor id is null, 0 or cannot be loaded, since
            // Intervenor is then null.
            return (model.IsIntervenorValid() ? model : null);
        }

	    protected override MatterInvoiceAddress GetSourceItem(MatterInvoiceAddressCollectionItemModel item)
	    {
		    return item.InvoiceAddress;
	    }

}
}
