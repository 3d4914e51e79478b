namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Définit le guide
    /// </summary>
    public enum GuideAttributes
    {
        /// <summary>Types d'objet (Matter, Table etc.)</summary>
        ObjectClassId,
        /// <summary>Identifiant de l'objet</summary>
        ObjectId,
        /// <summary>Gestion du guide actif</summary>
        IsActive,
        /// <summary>True si c'est un URL, False si c'est du text</summary>
        IsUrl,
        /// <summary>Contient le link du guide ou text</summary>
        Url,

        // Other names callers give the same columns.
        BOInternalId = ObjectId,
    }
}
