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
        H33360,
        // No choice made yet (value after the last member).
        None = 4,
        // Other names callers give the same values: a contact is an external actor.
        Undefined = None,
        Contact = ExternalActor360,
    }
}
