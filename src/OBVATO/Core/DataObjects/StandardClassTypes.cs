namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The kinds of link between an actor and a matter, as the matter actor index keeps them
    /// (IndexedMatterActorAttributes.RelationTypes) and the relation type filters list them.
    /// The values are stored: append new members at the end.
    /// </summary>
    public enum StandardClassTypes
    {
        Employee = 0,
        Colleague = 1,
        Intervenor = 2,
        IntervenorRelation = 3,
        CorporationInfo = 4,
        Administrator = 5,
        Director = 6,
        Shareholder = 7,
        Accountant = 8,
        AccountantFirmRelation = 9,
        Incorporator = 10,
    }
}
