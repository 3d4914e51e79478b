namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The SystemId of each entry of the list "moral_email_type" (the type of an email of a moral
    /// actor). The values are stored; 0 is the SystemId of the entries users add.
    /// </summary>
    public static class MoralActorEmailSystemIds
    {
        public const int Office = 1;
        public const int Personal = 2;
        public const int Notification = 3;
    }
}
