namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The SystemId of each entry of the list "moral_address_type" (the type of an address of a
    /// moral actor). The values are stored; 0 is the SystemId of the entries users add.
    /// </summary>
    public static class MoralActorAddressSystemIds
    {
        public const int Headquarters = 1;
        /// <summary>Branch office.</summary>
        public const int Sucursale = 2;
        public const int POBBox = 3;
        public const int Warehouse = 4;
        public const int Other = 5;
    }
}
