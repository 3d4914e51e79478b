/*
 * Contact record with name parts, flags and int references. Its constructor fills Addresses,
 * Phones and Emails with empty lists, so a new instance can take entries without null checks. The
 * public setters can still replace those lists or set them to null.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.DataImporter
{
    public class MaitreContact
    {
        /// <summary>
        /// Creating the three lists here is what keeps them non-null for a freshly built instance.
        /// </summary>
        public MaitreContact()
        {
            this.Addresses = new List<MaitreAddress>();
            this.Phones = new List<MaitrePhone>();
            this.Emails = new List<MaitreEmail>();
        }
        public int ID { get; set; }
        /// <summary>
        /// The text prefix and suffix sit beside prefixID and pMMSuffixID; nothing here keeps the
        /// text and ID forms in step.
        /// </summary>
        public string prefix { get; set; }
        public string suffix { get; set; }
        public int prefixID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public int pMMSuffixID { get; set; }
        public int pMMCompanyID { get; set; }
        public int pMMLanguageID { get; set; }
        public string Comments { get; set; }
        public string CompanyName { get; set; }
        public string WebSite { get; set; }
        public int pMMGenderID { get; set; }
        /// <summary>
        /// IsCompany, IsActive and IsDeceased are bytes, not bool, so any value from 0 to 255 can
        /// be stored.
        /// </summary>
        public Byte IsCompany { get; set; }
        public Byte IsActive { get; set; }
        public string Title { get; set; }
        public int pMMPoliteID { get; set; }
        public Byte IsDeceased { get; set; }
        public List<MaitreAddress> Addresses { get; set; }
        public List<MaitrePhone> Phones { get; set; }
        public List<MaitreEmail> Emails { get; set; }
    }
}
