namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Implicit numbering: append new members after Filling so the existing values stay the same.
    /// </summary>
    public enum IndexedMatterAttributes
    {
        /// <summary>TYPE</summary>
        Type,

        /// <summary>DESCRIPTION</summary>
        Description,

        /// <summary>NUMBER</summary>
        Number,

        /// <summary>RESPONSIBLE ID</summary>
        ResponsibleId,

        /// <summary>CLASSIFICATION DEFS ID</summary>
        ClassificationDefIds,

        /// <summary>CLASSIFICATION ITEM IDS</summary>
        ClassificationItemIds,

        /// <summary>START</summary>
        Start,

        /// <summary>END</summary>
        End,

        /// <summary>MATTER STATUS</summary>
        MatterState,

        /// <summary>IS RESTRICTED</summary>
        IsRestricted,

        /// <summary>PRICING MODE</summary>
        PricingMode,

        /// <summary>Client ActorId</summary>
        ClientActorId,

        /// <summary>ERC Actor ID</summary>
        /// <remarks>If not begining, must be set at null</remarks>
        ERCActorId,

        /// <summary>Type Sys</summary>
        TypeSystemId,

        /// <summary>Matter Form</summary>
        MatterFormId,

        AssigneeIds,

        /// <summary>Juridiction</summary>
        JurisMandatId,
    
        InfoBureauId,

        MatterTypeRestrictionIds,
     
        CourtNumber,

        FeatureId,
        
        // This attribute must not be use to show in columns because this attribute is to sort the column corpo-actor
        /// <summary> Attribute only use to sort the column corpo-actor </summary>
        CorpoActorId,

        /// <summary>Previous Matter Id</summary>
        PreviousTypeSystemId,

        Box,
        Filling,

        // Other names callers give the same values.
        Status = MatterState,
        MatterTypeClassificationId = Type,
        MatterTypeClassificationID = Type,
        Actor = ClientActorId,
        ActorId = ClientActorId,
        ClientId = ClientActorId,
        ClientOrSupplierActorId = ClientActorId,
        SupplierActorId = ClientActorId,
        MatterStatusClassificationItemId = MatterState,
        CreationDate = Start,
        FolderFlags = TypeSystemId,             // compared with 18 (MatterTypeSystemIds.Employee) by the employee fee list
        IM_LatestFormStartDate = Start,         // the form reports' date range: the form matter's own period
        IM_LatestFormEndDate = End,
    }
}
