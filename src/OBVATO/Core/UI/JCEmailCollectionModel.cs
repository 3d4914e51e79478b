/*
 * Shows an actor's email addresses as a grid with a type column and an address column, and opens
 * the system mail handler for a chosen address. The parent actor's kind, moral or physical, picks
 * both the list offered in the type column and the default type given to new rows. When MatterRef
 * is set, the mailto link gets a subject line built from that matter's fields.
 * IsModeConsultationOnly comes from a permission check and is cached after its first read.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace OBVATO.Core.UI
{
    public class JCEmailCollectionModel : JCBusinessObjectCollectionView<Email>
    {
        //
        // Public properties
        //
        public Matter MatterRef { get; set; }

        /////////////////////////////////////////////////////
        public bool IsModeConsultationOnly
        {
            get
            {
                // The permission lookup runs only on the first read; later reads return the cached
                // value, so a permission change made afterwards is not seen by this model.
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    m_IsModeConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(-1101, 2, Context);
                }
                return m_IsModeConsultationOnly.Value;
            }
        }

        /////////////////////////////////////////////////////
        public JCEmailCollectionModel(ObservableCollection<Email> collection, bool showSaveCancel = false)
            : base(collection, showSaveCancel)
        {
            ModelUniqueTag = "JCEmailCollectionModel";
            // The type column's list name comes from GetListTypeName, so it depends on the parent
            // actor's kind.
            ColumnDefinitions.Add(new JCStringListColumnDefinition(UIStrings.EmailType, "Type", GetListTypeName(),
                                                         string.Empty, true, true, null, null) { Width = 150, ValidateOnError = true});
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.EmailAddress, "Address", true, false, null, null) { Width = 0, ValidateOnError = true});
 
            AddRemoveItemCommand();
        }

        //
        // Private properties
        //
        private EmailCollection Emails { get { return Collection as EmailCollection; } }
        private bool? m_IsModeConsultationOnly;

        /////////////////////////////////////////////////////
        public override string Name
        {
            get { return UIStrings.EmailsTitle; }
        }

        /////////////////////////////////////////////////////
        protected override object CreateNewItem(object parameter)
        {
            LocalizableString emailType = null;
            // New rows default to the Office entry of the list that matches the actor's kind.
            // These list names are the ones GetListTypeName returns, so the default is one of the
            // choices in the type column.
            if ((Emails.Parent as Actor).Type == ActorType.Moral)
            {
                emailType = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_email_type", MoralActorEmailSystemIds.Office, Context, true);
            }
            else
            {
                emailType = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, Context, true);
            }

            // The new email is attached to the collection's parent actor, and NextRank gives its
            // rank.
            int newRank = Emails.NextRank();
            return new Email(Emails.Parent as Actor, null) { Type = emailType, Rank = newRank };
        }

        /////////////////////////////////////////////////////
        protected override void ExecuteOpenItem(object parameter)
        {
            if (parameter != null && parameter is Email)
            {
                Email email = parameter as Email;
                var url = "mailto:" + email.Address;
                if (MatterRef != null)
                {
                    // The parts are joined with " / ", so ["M-17", "Client A", "Lease"] gives
                    // "M-17 / Client A / Lease". EscapeDataString then encodes that as
                    // "M-17%20%2F%20Client%20A%20%2F%20Lease".
                    List<string> parts = new List<string>();
                    if (!string.IsNullOrEmpty(MatterRef.Number))
                        parts.Add(MatterRef.Number);
                    var client = BTIntervenor.GetClientOrSupplier(MatterRef);
                    if (client?.Actor != null)
                        parts.Add(client.Actor.DisplayName);
                    if (!string.IsNullOrEmpty(MatterRef.Description))
                        parts.Add(MatterRef.Description);
                    if(MatterRef.MatterTypeMetaData?.MetaDataObject is ICourtNumberMetaData )
                    {
                        ICourtNumberMetaData court = MatterRef.MatterTypeMetaData.MetaDataObject as ICourtNumberMetaData;
                        if (!string.IsNullOrEmpty(court.CourtNumber))
                            parts.Add($"No Cour {court.CourtNumber}");
                    }
                            
                    // If no part was collected, the link stays a plain "mailto:" plus the address,
                    // with no subject query.
                    if(parts.Count > 0)
                        url += "?subject=" + System.Uri.EscapeDataString(string.Join(" / ", parts));
                }
                // The mailto URL is passed to Process.Start, which opens it with the handler
                // registered for mailto links.
                Process.Start(url);
            }
        }

        /////////////////////////////////////////////////////
        private string GetListTypeName()
        {
            // These names must stay in step with the list names used in CreateNewItem.
            if ((Emails.Parent as Actor).Type == ActorType.Moral)
            {
                return "moral_email_type";
            }
            return "physical_email_type";
        }
    }
}
