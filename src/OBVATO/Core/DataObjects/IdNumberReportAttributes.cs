namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Attributs d'un identifiant pour rapport.
    /// </summary>
    public enum IdNumberReportAttributes
    {
        /// <summary>Object ID (no reference to any table)</summary>
        ObjectId,
        /// <summary>Object class ID (no reference to any table)</summary>
        ObjectClassId,
        /// <summary>Identifiant unique de la définition</summary>
        DescriptorId,

        /// <summary>Name of the Id (from the descriptor)</summary>
        DescriptorName,

        /// <summary>Identifiant de juridiction associé</summary>
        /// <remarks>
        /// Null: Aucun
        /// </remarks>
        JurisdictionId,

        /// <summary>Name of the Id</summary>
        JurisdictionName,

        /// <summary>Valeur de l'identifiant</summary>
        Value,
        /// <summary>timestamp Attribute</summary>
        StartDate,
        /// <summary>
        /// Implicit numbering: append new members after DescriptorConfidential so the existing
        /// values stay the same.
        /// </summary>
        EndDate,
        DescriptorConfidential
    }
}
