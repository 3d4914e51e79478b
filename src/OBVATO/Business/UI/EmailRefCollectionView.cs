/*
 * Manages a collection of email references for binding. AvailableEmails exposes the collection
 * model's EmailSource for picking. Adding an Email wraps it in an EmailModel, unless an email with
 * the same Id is already present. AvailableEmails is announced again after each attach so bindings
 * pick up the source of the new collection.
 */
using System.Linq;

using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class EmailRefCollectionView : BusinessObjectCollectionView
    {
        public EmailRefCollectionView(EmailRefCollectionModel emailRefs, Context context = null, JCContainerManager containerManager = null) :
            base(emailRefs, context, containerManager)
        {
        }

        public EmailCollection AvailableEmails
        {
            get
            {
                return Emails.EmailSource;
            }
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            NotifyPropertyChanged("AvailableEmails");
        }

        protected override object GetId(object item)
        {
            // Items must be EmailModel instances, because the direct cast throws
            // InvalidCastException for anything else.
            return ((EmailModel)item).Id;
        }

        protected override void ExecuteAddItem(object parameter)
        {
            // Parameters that are not Email instances are ignored, so nothing is added for them.
            if (parameter is Email)
            {
                Email email = parameter as Email;

                // Verify that email is not already in collection
                if (!Emails.Any(x => x.Id == email.Id))
                {
                    AddItem(new EmailModel(email));
                }
            }
        }

        protected EmailRefCollectionModel Emails
        {
            get
            {
                return Collection as EmailRefCollectionModel;
            }
        }
    }
}
