/*
 * Lists a matter's invoice e-mail entries grouped by intervenor and offers the intervenors without
 * an entry for adding. FilteredIntervenors is recomputed on each read and re-announced on every
 * collection change, so the offer follows additions and removals. Adding and removing are allowed,
 * while deleting is not.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Data;
using OBVATO.Core.MetaData;

namespace OBVATO.Business.UI
{
    public class MatterInvoiceEmailCollectionView : JCCollectionView
    {
        public MatterInvoiceEmailCollectionView(MatterInvoiceEmailCollectionModel invoiceEmails, Context context = null, JCContainerManager containerManager = null) : base(invoiceEmails, context, containerManager, false)
        {
            Title = invoiceEmails.Name;
        }

        /// <summary>
        /// For example, with available intervenors 1, 2 and 3 and an entry for 2, the result holds
        /// 1 and 3.
        /// </summary>
        public List<IntervenorCollectionItemModel> FilteredIntervenors => InvoiceEmails.AvailableIntervenors.Where(x => !InvoiceEmails.Any(y => y.IntervenorId == x.Id)).ToList();

        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(sender, e);
            NotifyPropertyChanged("FilteredIntervenors");
        }

        public override void AttachCollection()
        {
            base.AttachCollection();

            // DeferRefresh applies the clear and the add as one refresh.
            if (CollectionView != null)
                using (CollectionView.DeferRefresh())
                {
                    CollectionView.GroupDescriptions.Clear();
                    CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("IntervenorId"));
                }
        }

        protected override bool CanExecuteAddItem(object parameter) => true;

        protected override bool CanExecuteRemoveItem(object parameter) => true;

        protected override bool CanExecuteDeleteItem(object parameter) => false;

        /// <summary>
        /// Items are identified by intervenor id, and any other item yields 0.
        /// </summary>
        protected override object GetId(object item) => item is MatterInvoiceEmailCollectionItemModel miec ? miec.IntervenorId : 0;

        /// <summary>
        /// Both kinds of parameter create a fresh entry that carries only the intervenor id, so an
        /// existing entry serves as a template for the same intervenor. Other parameters are
        /// ignored.
        /// </summary>
        protected override void ExecuteAddItem(object parameter)
        {
            if (parameter is IntervenorCollectionItemModel intervenor)
                AddItem(new MatterInvoiceEmailCollectionItemModel(Context, new MatterInvoiceEmail { IntervenorId = intervenor.Id }));
            else if (parameter is MatterInvoiceEmailCollectionItemModel matterInvoiceEmail)
                AddItem(new MatterInvoiceEmailCollectionItemModel(Context, new MatterInvoiceEmail { IntervenorId = matterInvoiceEmail.IntervenorId }));
        }

        public MatterInvoiceEmailCollectionModel InvoiceEmails => Collection as MatterInvoiceEmailCollectionModel;
    }
}
