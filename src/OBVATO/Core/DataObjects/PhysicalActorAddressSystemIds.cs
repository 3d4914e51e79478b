namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The SystemId of each entry of the list "physical_address_type" (the type of an address of a
    /// physical actor). The values are stored; 0 is the SystemId of the entries users add. They count
    /// down from -1 as the list's system strings do: the share registers (DAShareReport) take a
    /// person's address of type -1 or -2, the home or the office.
    /// </summary>
    public static class PhysicalActorAddressSystemIds
    {
        public const int Domicile = -1;
        public const int Office = -2;
        public const int POBox = -3;
        public const int Residence = -4;
        public const int Other = -5;
    }
}
