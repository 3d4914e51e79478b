namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Each member is an attribute of the indexed activity; members are numbered implicitly, so
    /// append new ones at the end.
    /// </summary>
    public enum IndexedActivityAttributes
    {
        /// <summary>DESCRIPTION</summary>
        Description,

        /// <summary>MATTER ID</summary>
        MatterId,

        /// <summary>CLASSIFICATION DEFS ID</summary>
        ClassificationDefIds,

        /// <summary>CLASSIFICATION ITEM IDS</summary>
        ClassificationItemIds,

        /// <summary>START TIME</summary>
        StartTime,

        /// <summary>END TIME</summary>
        EndTime,

        /// <summary>MATTER NUMBER</summary>
        MatterNumber,

        /// <summary>TIME TABLE TEMPLATE ID</summary>
        TimeTableTemplateId,

        /// <summary>DEFINITION ID</summary>
        DefinitionId,

        /// <summary>DEFINITION CODE</summary>
        DefinitionCode,

        /// <summary>ASSIGNE ACTOR IDS</summary>
        AssigneeActorIds,

        /// <summary>PLANNING ID</summary>
        PlanningId,

        /// <summary>ISCOMPLETED</summary>
        IsCompleted,

        /// <summary>ISIMMUTABLE</summary>
        IsImmutable,

        /// <summary>MATTERISRESTRICTED</summary>
        MatterIsRestricted,

        /// <summary>ALLDAY</summary>
        AllDay,

        /// <summary>PLANIFIED TIME</summary>
        PlanifiedTime,

        /// <summary>REAL TIME</summary>
        RealTime,

        /// <summary>HONORAIRES</summary>
        Honoraires,

        /// <summary>QUANTITY</summary>
        Quantity,

        /// <summary>DEBOURS</summary>
        Debours,

        /// <summary>ISOUTLAY</summary>
        IsOutlay,

        /// <summary>ISLEGALFEE</summary>
        IsLegalFee,

        /// <summary>MATTERTYPE</summary>
        MatterType,

        /// <summary> FEE LEVEL</summary>
        FeeLevel,

        /// <summary>INVOICE ID</summary>
        InvoiceId,

        /// <summary>STATE</summary>
        State,

        /// <summary>TAX GROUP TYPE ID</summary>
        TaxGroupTypeId,

        /// <summary>TAX GROUP TYPE SYSTEM ID</summary>
        TaxGroupTypeSystemId,

        /// <summary>INVOICABLE AMOUNT</summary>
        InvoicableAmount,

        /// <summary>PRICING MODE</summary>
        PricingMode,

        /// <summary>TEC DATE</summary>
        TecDate,

        /// <summary>MATTER DESCRIPTION</summary>
        MatterDescription,

        /// <summary>MATTER CLIENT NAME</summary>
        MatterClientName,

        /// <summary>IS FACTURABLE</summary>
        IsFacturable,

        /// <summary>CODE TYPE ID</summary>
        CodeTypeId,

        /// <summary>CODE TYPE SYSTEM ID</summary>
        CodeTypeSystemId,

        /// <summary>CODE COLOR</summary>
        CodeColor,

        /// <summary>NUMERO FILLING</summary>
        InfoBureauId,

        /// <summary>IDENTIFIANT HOLDING TIME</summary>
        InfoBureauIdentifiant,

        /// <summary>PRIX UNITAIRE</summary>
        UnitPrice,

        /// <summary>TARRIF</summary>
        FixedFee,

        /// <summary>Id street address of client</summary>
        AddressId,

        /// <summary>PRICING MODE</summary>
        PricingModeSystemId,

        /// <summary>Expense Definition AP</summary>
        ExpenseId,

        // Other names callers give the same values.
        Ended = IsCompleted,

    }
}
