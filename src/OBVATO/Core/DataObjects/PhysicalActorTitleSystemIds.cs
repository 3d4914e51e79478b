namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The SystemId of each entry of the list "physical_actor_title" (the title of a person).
    /// The values are stored. None (0) is "no title": the entries users add have it too, so they
    /// are never taken for a built-in title. BTActor.GetTitleFromGender turns a masculine title
    /// into its feminine form (Mister/Madame, Doctor/Doctore, Monseigneur/Sister) and back.
    /// </summary>
    public static class PhysicalActorTitleSystemIds
    {
        public const int None = 0;
        public const int Mister = 1;
        public const int Madame = 2;
        public const int Maitre = 3;
        public const int Doctor = 4;
        public const int Doctore = 5;
        public const int Honorable = 6;
        public const int Monseigneur = 7;
        public const int Sister = 8;
    }
}
