using OBVATO.Utilities;
using OBVATO.Core.Common;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Représente une structure d'identifiant composée d'un type d'identifiant, définition, identifiant et juridiction et type d'objet.
    /// </summary>
    public enum IdNumberAttributes
    {
        /// <summary>Identifiant unique de la définition</summary>
        DescriptorId,

        /// <summary>Go refer the value of BusinessObject.ClassId</summary>
        ObjectClassId,

        ///
        /// Object id defined with "this.ClassName + .BusinessObject.Id" for as business object database relationship
        ObjectId,

        /// <summary>Valeur de l'identifiant</summary>
        Value,

        /// <summary>Identifiant de juridiction associé</summary>
        /// <remarks>
        /// Null: Aucun
        /// </remarks>
        JurisdictionId,

        /// <summary>Start of the validity of the number</summary>
        Start,

        /// <summary>End of the validity of the number</summary>
        End
    }
}
