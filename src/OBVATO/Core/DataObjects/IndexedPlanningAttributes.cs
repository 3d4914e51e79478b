namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Implicit numbering: append new members after InfoBureauIdentifiant.
    /// </summary>
    public enum IndexedPlanningAttributes
    {
        Name,

        Signed,

        /// <summary>TIME TABLE TEMPLATE ID</summary>

        TimeTableTemplateId,

        ReferenceDate,

        /// <summary>CLASSIFICATION DEFINITIONS</summary>

        ClassificationDefIds,

        /// <summary>CLASSIFICATION ITEMS</summary>

        ClassificationItemIds,

        /// <summary>MATTER ID</summary>

        MatterId,

        /// <summary>MATTER NUMBER</summary>

        MatterNumber,

        /// <summary>END DATE</summary>

        EndDate,

        /// <summary>ASSIGNEE ACTOR IDS</summary>

        AssigneeActorIds,

        /// <summary>IS COMPLETED</summary>

        IsCompleted,

        ResponsibleId,

        AssigneeActorNames,

        ResponsibleName,

        MatterIsRestricted,

        InfoBureauId,

        InfoBureauIdentifiant

    }
}
