namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The SystemId of each entry of the list "physical_phone_type" (the type of a phone of a
    /// physical actor). The values are stored. UserDefined (0) is the SystemId of the entries
    /// users add to the list.
    /// </summary>
    public static class PhysicalPhoneSystemIds
    {
        public const int UserDefined = 0;
        public const int Domicile = 1;
        public const int Office = 2;
        public const int Mobile = 3;
        public const int Fax = 4;
        public const int OfficeFax = 5;
        public const int Residence = 6;
        public const int Other = 7;

        /// <summary>A voice line that is not a mobile: home, office or residence.</summary>
        public static bool IsPhone(int systemId)
        {
            return systemId == Domicile || systemId == Office || systemId == Residence;
        }

        /// <summary>The office line.</summary>
        public static bool IsOffice(int systemId)
        {
            return systemId == Office;
        }

        /// <summary>A home line: domicile or residence.</summary>
        public static bool IsResidence(int systemId)
        {
            return systemId == Domicile || systemId == Residence;
        }

        /// <summary>A fax: the home or the office one.</summary>
        public static bool IsFax(int systemId)
        {
            return systemId == Fax || systemId == OfficeFax;
        }

        public static bool IsMobile(int systemId)
        {
            return systemId == Mobile;
        }
    }
}
