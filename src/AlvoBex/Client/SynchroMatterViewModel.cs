/*
 * Flat matter record with client number and name, text fields for type and language, an optional
 * end date, and deleted and restricted flags.
 */
using System;

namespace AlvoBex.Client
{
    public class SynchroMatterViewModel
    {
        public int Id { get; set; }
        public string MatterNumber { get; set; }
        public string ClientNumber { get; set; }
        public string ClientName { get; set; }
        public string MatterDescription { get; set; }
        public string MatterType { get; set; }
        public string ERD { get; set; }
        public string MatterLanguage { get; set; }
        public DateTime? EndDate { get; set; }
        public bool Deleted { get; set; }
        public bool IsRestricted { get; set; }

    }
}
