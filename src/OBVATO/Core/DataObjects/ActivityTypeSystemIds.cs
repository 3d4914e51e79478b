namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// System ids of the activity definitions that a matter's date, time and departure are kept in
    /// (BTMatter.DeleteMatter). They follow the ids of ActivityDefinitionSystemIds; an installation
    /// that has no definition of one of these ids simply has none of its activities.
    /// </summary>
    public enum ActivityTypeSystemIds
    {
        DateDossier = 43,
        HeureDossier = 44,
        DateDepart = 45,
    }
}
