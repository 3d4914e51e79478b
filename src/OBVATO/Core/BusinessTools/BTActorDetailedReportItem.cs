/*
 * Holds one flat row of an actor's detailed report as plain settable properties with no behavior.
 * Contact details, identifiers, classifications, properties and functions each appear as strings,
 * often as a type or role next to a value. The start, end and note dates are nullable so a row can
 * leave them unset.
 */
using System;

namespace OBVATO.Core.BusinessTools
{
    public class BTActorDetailedReportItem
    {
        public BTActorDetailedReportItem()
        {
        }

        public int ActorId { get; set; }
        public string Name { get; set; }
        public string ActorType { get; set; }
        public string Genre { get; set; }
        public DateTime? DateDebut { get; set; }
        public DateTime? DateFin { get; set; }
        public string CompanyEmployeeId { get; set; }
        public string CompanyEmployeeName { get; set; }
        public string AddressType { get; set; }
        public string Address { get; set; }
        public string PhoneType { get; set; }
        public string Phone { get; set; }
        public string EmailType { get; set; }
        public string Email { get; set; }
        public string IdType { get; set; }
        public string Id { get; set; }
        public string ClassDef { get; set; }
        public string ClassItem { get; set; }
        public string NoteText { get; set; }
        public DateTime? NoteDate { get; set; }
        public string ContactId { get; set; }
        public string ContactName { get; set; }
        public string ContactLink { get; set; }
        public string PropertyGroup { get; set; }
        public string PropertyItem { get; set; }
        public string PropertyValue { get; set; }
        public string FonctionsId { get; set; }
        public string FonctionsNom { get; set; }
        public string FonctionsRole { get; set; }
        public string FonctionsPosition { get; set; }
        public string Title { get; set; }
    }
}
