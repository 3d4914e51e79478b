namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The SystemId of each entry of the list "moral_phone_type" (the type of a phone of a moral
    /// actor). The values are stored. UserDefined (0) is the SystemId of the entries users add to
    /// the list.
    /// </summary>
    public static class MoralPhoneSystemIds
    {
        public const int UserDefined = 0;
        public const int Phone = 1;
        public const int Fax = 2;
        public const int TollFreeNumber = 3;
        public const int Mobile = 4;
        public const int Other = 5;

        /// <summary>The main line of the company (the toll-free number is apart).</summary>
        public static bool IsPhone(int systemId)
        {
            return systemId == Phone;
        }

        public static bool IsFax(int systemId)
        {
            return systemId == Fax;
        }

        public static bool IsMobile(int systemId)
        {
            return systemId == Mobile;
        }
    }
}
