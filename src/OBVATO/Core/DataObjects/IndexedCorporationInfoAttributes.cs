/*
 * Columns of a corporation's search index row, which holds both the ids of its legal form and
 * legal systems and their text values, with its actor's name, dates, city and restriction.
 */
namespace OBVATO.Core.DataObjects
{
    public enum IndexedCorporationInfoAttributes
    {
        ActorId,
        Address,
        FinancialYearEnd,
        LegalFormId,
        IntialLegalSystemId,
        CurrentLegalSystemId,
        ActorName,
        ActorStart,
        ActorEnd,
        LegalFormValue,
        IntialLegalSystemValue,
        CurrentLegalSystemValue,
        ActorCity,
        ActorIsRestricted
    }
}
