namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The SystemId of each entry of the list "physical_email_type" (the type of an email of a
    /// physical actor). The values are stored; 0 is the SystemId of the entries users add.
    /// Identification is added by Data_JEMandat_Schema_1_8.
    /// </summary>
    public static class PhysicalActorEmailSystemIds
    {
        public const int Personal = 1;
        public const int Office = 2;
        public const int Notification = 3;
        public const int Identification = 4;
    }
}
