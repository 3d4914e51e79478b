/*
 * Model that converts a moral actor into a physical actor through its generic base and shows a
 * conversion control bound to itself. Two context-menu commands let the user fill the first or
 * last name from text selected in a TextBox. The public static helpers copy an actor's addresses,
 * phones, emails, contacts, ID numbers and notes into new records built for a target actor. Before
 * the conversion is applied, the target must have both a first and a last name.
 */
using OBVATO.Business.UI;
using OBVATO.Core.DataObjects;
using System.Windows.Controls;
using System.Windows;

namespace OBVATO.Core.UI
{
    public class JCActorConverterModel : JCBusinessObjectConverterModel<MoralActor, PhysicalActor>
    {
        #region Construction

        public JCActorConverterModel(Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
        {
            // Both commands receive the TextBox as their parameter and are enabled only while it
            // has a non-empty selection, as checked by CanConvert.
            ContextMenuCommands.Add(new NamedRelayCommand(UIStrings.ActorFirstName, (x) => ConvertFirstName(x), x => CanConvert(x)));
            ContextMenuCommands.Add(new NamedRelayCommand(UIStrings.ActorLastName, (x) => ConvertLastName(x), x => CanConvert(x)));
        }

        #endregion

        #region Public Function
        /// <summary>
        /// Appends one new address for the target actor per source address. NorthAmerica format
        /// becomes a NorthAmericanAddress with civic fields, and any other format becomes an
        /// InternationalAddress with three free lines. Addresses already on the target stay in
        /// place.
        /// </summary>
        public static void TransfertAddresses(Actor actor, AddressCollection addressCollection)
        {
            foreach (Address address in addressCollection)
            {
                // The format value, not the runtime type, picks the branch, and the as-cast that
                // follows expects the object to be of the matching class.
                if (address.Format == AddressFormat.NorthAmerica)
                {
                    NorthAmericanAddress oldAddress = address as NorthAmericanAddress;
                    NorthAmericanAddress newAddress = new NorthAmericanAddress(actor);

                    newAddress.Country = oldAddress.Country;
                    newAddress.Division = oldAddress.Division;
                    newAddress.City = oldAddress.City;
                    newAddress.PostalCode = oldAddress.PostalCode;
                    newAddress.AdditionalDeliveryInformation = oldAddress.AdditionalDeliveryInformation;
                    newAddress.CivicAddress = oldAddress.CivicAddress;
                    newAddress.Rank = oldAddress.Rank;
                    newAddress.Start = oldAddress.Start;
                    newAddress.End = oldAddress.End;
                    newAddress.IsConfidential = oldAddress.IsConfidential;

                    actor.Addresses.Add(newAddress);
                }
                else
                {
                    InternationalAddress oldAddress = address as InternationalAddress;
                    InternationalAddress newAddress = new InternationalAddress(actor);

                    newAddress.Country = oldAddress.Country;
                    newAddress.FirstLine = oldAddress.FirstLine;
                    newAddress.SecondLine = oldAddress.SecondLine;
                    newAddress.ThirdLine = oldAddress.ThirdLine;
                    newAddress.AdditionalDeliveryInformation = oldAddress.AdditionalDeliveryInformation;
                    newAddress.Rank = oldAddress.Rank;
                    newAddress.Start = oldAddress.Start;
                    newAddress.End = oldAddress.End;
                    newAddress.IsConfidential = oldAddress.IsConfidential;

                    actor.Addresses.Add(newAddress);
                }
            }
        }

        /// <summary>
        /// Copies number and rank into new phones owned by the target. Duplicates are not checked,
        /// so calling this twice adds each phone twice.
        /// </summary>
        public static void TransfertPhones(Actor actor, PhoneCollection phoneCollection)
        {
            foreach (Phone phone in phoneCollection)
            {
                Phone newPhone = new Phone(actor);
                newPhone.Number = phone.Number;
                newPhone.Rank = phone.Rank;

                actor.Phones.Add(newPhone);
            }
        }

        public static void TransfertEmails(Actor actor, EmailCollection emailCollection)
        {
            foreach (Email email in emailCollection)
            {
                Email newEmail = new Email(actor);
                newEmail.Address = email.Address;
                newEmail.Rank = email.Rank;

                actor.Emails.Add(newEmail);
            }
        }

        public static void TransfertContacts(Actor actor, ContactCollection contactCollection)
        {
            foreach (Contact contact in contactCollection)
            {
                // The new contact keeps the source contact's linked actor and is owned by the
                // target actor.
                Contact newContact = new Contact(contact.Actor, actor);
                newContact.Role = contact.Role;
                newContact.Rank = contact.Rank;

                actor.Contacts.Add(newContact);
            }
        }

        public static void TransfertIdNumbers(Actor actor, IdNumberCollection idNumberCollection)
        {
            foreach (IdNumber idNumber in idNumberCollection)
            {
                IdNumber newIdNumber = new IdNumber();
                newIdNumber.Value = idNumber.Value;

                actor.IdNumbers.Add(newIdNumber);
            }
        }

        /// <summary>
        /// Each copied note keeps the source note's value and date.
        /// </summary>
        public static void TransferNotes(Actor actor, NoteCollection noteCollection)
        {
            foreach (Note note in noteCollection)
            {
                Note newNote = new Note(actor);
                newNote.Value = note.Value;
                newNote.Date = note.Date;

                actor.Notes.Add(newNote);
            }
        }
        #endregion

        #region Implementation
        protected override FrameworkElement GetDefaultControl()
        {
            var template = new JCActorConvertControl();
            template.DataContext = this;
            return template;
        }

        /// <summary>
        /// Checks the first name before the last name and stops at the first gap. With both empty,
        /// only the first-name error box appears, and false blocks the conversion.
        /// </summary>
        protected override bool CanApplyConvertion()
        {
            if (string.IsNullOrEmpty(DataToConvertTo.FirstName))
            {
                JCMsgBox.ShowError(CoreStrings.ErrorFirstNameNotSpecified);
                return false;
            }
            if (string.IsNullOrEmpty(DataToConvertTo.LastName))
            {
                JCMsgBox.ShowError(CoreStrings.ErrorLastNameNotSpecified);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Shared can-execute check for both context-menu commands; any parameter other than a
        /// TextBox disables them.
        /// </summary>
        private bool CanConvert(object parameter)
        {
            TextBox textBox = parameter as TextBox;
            return textBox != null && !string.IsNullOrEmpty(textBox.SelectedText);
        }

        /// <summary>
        /// Replaces the target's first name with the selection exactly as selected, without
        /// trimming. A non-TextBox parameter does nothing.
        /// </summary>
        private void ConvertFirstName(object parameter)
        {
            TextBox textBox = parameter as TextBox;
            if (textBox != null)
            {
                this.DataToConvertTo.FirstName = textBox.SelectedText;
            }
        }

        /// <summary>
        /// Same as ConvertFirstName but fills the last name.
        /// </summary>
        private void ConvertLastName(object parameter)
        {
            TextBox textBox = parameter as TextBox;
            if (textBox != null)
            {
                this.DataToConvertTo.LastName = textBox.SelectedText;
            }
        }
        #endregion
    }
}
