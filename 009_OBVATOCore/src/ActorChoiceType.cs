namespace OBVATO.Core
{
    /// <summary>
    /// Selects which kind of actor source is used.
    /// </summary>
    public enum ActorChoiceType
    {
        Actor360,
        ExternalActor360,
        ActorList,
        H33360
    }
}
