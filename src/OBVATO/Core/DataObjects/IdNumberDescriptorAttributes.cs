using OBVATO.Utilities;
using OBVATO.Core.Common;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Attributs d'une définition de post correspondant aux attributs de base de données
    /// </summary>
    public enum IdNumberDescriptorAttributes
    {
        /// <summary>Description</summary>
        Description,

        /// <summary>Go refer the value of BusinessObject.ClassId</summary>
        ObjectClassId,

        /// <summary>System id for internal record</summary>
        SystemId,

        /// <summary>Indicates that the value is active</summary>
        IsActive,

        /// <summary>Indicates that several IdNumber can be held for this post</summary>
        CanHaveMultipleNumber,

        /// <summary>ID VIP</summary>
        ConfidentialFeatureId,
    }
}
