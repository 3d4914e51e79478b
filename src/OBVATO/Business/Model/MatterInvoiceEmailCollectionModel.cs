/*
 * Builds the invoice e-mail item models for a matter, dropping source rows whose intervenor cannot
 * be loaded or has no classified role, in the same way as the address collection.
 * AvailableIntervenors lists one intervenor per actor, and only actors that have an e-mail. Each
 * item gets its EmailId validation from this collection when it enters the list, so the rule can
 * compare the item with its siblings and reject an e-mail chosen twice.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core;
using System.Collections.Specialized;
using OBVATO.Core.Types;

namespace OBVATO.Business.Model
{
    public class MatterInvoiceEmailCollectionModel : BusinessObjectCollectionModel<MatterInvoiceEmailCollectionItemModel, MatterInvoiceEmail>
    {
        List<IntervenorCollectionItemModel> m_AvailableIntervenors;

		public MatterInvoiceEmailCollectionModel(Matter matter, Context context, ObservableItemCollection<MatterInvoiceEmail> invoiceEmails)
			: base(invoiceEmails)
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
                if (m_AvailableIntervenors == null)
                {
                    m_AvailableIntervenors = new List<IntervenorCollectionItemModel>();

                    foreach (Intervenor intervenor in Matter.Intervenors)
                    {
                        // The ActorId check keeps only the first intervenor met for each actor, in
                        // Matter.Intervenors order; the list is not sorted.
                        if (intervenor.Classifications.Any(x => x.ClassificationItem != null) && !m_AvailableIntervenors.Any(x => x.ActorId == intervenor.ActorId) && intervenor.Actor.Emails.Any())
                        {
                            m_AvailableIntervenors.Add(new IntervenorCollectionItemModel(intervenor));
                        }
                    }
                }

                return m_AvailableIntervenors;
            }
        }

		public override string Name
		{
			get
			{
				return ModelStrings.InvoiceEmails;
			}
		}

        protected override void  DoInitializeCollection()
        {
	        Matter.Tracker.Pause();

            foreach (MatterInvoiceEmail invoiceEmail in m_SourceCollection.ToList())
            {
                MatterInvoiceEmailCollectionItemModel item = CreateItem(invoiceEmail);

                if (item != null)
                {
                    Add(item);
                }
                else
                {
                    m_SourceCollection.Remove(invoiceEmail);
                }
            }

	        Matter.Tracker.Resume();
        }
	
        protected override MatterInvoiceEmailCollectionItemModel CreateItem(OBVATO.Core.MetaData.MatterInvoiceEmail sourceItem)
		{
			var model = new MatterInvoiceEmailCollectionItemModel(Context, sourceItem);
			return (model.IsIntervenorValid() ? model : null);
		}

	    protected override MatterInvoiceEmail GetSourceItem(MatterInvoiceEmailCollectionItemModel item)
	    {
		    return item.InvoiceEmail;
	    }

		protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Only items named in OldItems and NewItems are touched, so a removed item loses the
			// rule that holds a reference to this collection.
			if (e.OldItems != null)
			{
				foreach (MatterInvoiceEmailCollectionItemModel item in e.OldItems)
				{
					item.ValidationManager.UnRegister("EmailId");
				}
			}

            if (e.NewItems != null)
            {
                foreach (MatterInvoiceEmailCollectionItemModel item in e.NewItems)
                {
                    // The lambda captures both the item and this collection, so validation sees
                    // the current siblings each time it runs.
                    item.ValidationManager.Register("EmailId", x => ValidateEmail(item, x));
                }
            }

			base.OnCollectionChanged(e);
		}


		private void ValidateEmail(MatterInvoiceEmailCollectionItemModel item, ValidationResult result)
		{
            if (item.Email == null)
            {
                result.ErrorMessage = CoreStrings.ErrorEmailAddressNotDefined;
            }
            else if (this.Any(x => x.EmailId.HasValue && x.EmailId.Value == item.EmailId.Value && (!object.ReferenceEquals(x, item))))
			{
                result.ErrorMessage = string.Format(CoreStrings.ErrorEmailDuplicate, item.EmailAddress);
			}
		}

	}
}
