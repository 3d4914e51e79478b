namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// Life of a plan: a proposition, then a submission (prices locked), then a command (in
    /// force), then archived.
    /// </summary>
    public enum PlanStatusEnum
    {
        Proposition = 0,
        Soumission = 1,
        Command = 2,
        Archivee = 3,

        // The other names that callers give these statuses.
        InProgress = Proposition,
        Accepted = Soumission,
        Commande = Command,
        Published = Command
    }
}
