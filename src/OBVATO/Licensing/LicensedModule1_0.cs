using System;

namespace OBVATO.Licensing
{
    /// <summary>
    /// One licensed module code (version 1.0) with its descriptions, the validity of the package
    /// that holds it, its licensing mode and its count.
    /// </summary>
    public class LicensedModule1_0
    {
        public string Code { get; set; }
        public string DescEn { get; set; }
        public string DescFr { get; set; }
        public DateTime Start { get; set; }
        public DateTime Expiration { get; set; }
        public LicensingMode1_0 Mode { get; set; }
        public int Count { get; set; }

        /// <summary>
        /// Valid while today is not past the expiration day (the whole expiration day counts).
        /// With checkStart, a module whose package starts after today is not valid yet.
        /// </summary>
        public bool IsValid(bool checkStart)
        {
            DateTime today = DateTime.Today;
            if (Expiration.Date < today)
                return false;
            if (checkStart && Start.Date > today)
                return false;
            return true;
        }
    }
}
