namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Values are explicit, so a new entity should take the next number, 4.
    /// </summary>
    public enum IndexedJaltetroEntity
    {
        /// <summary>Représente le modèle de document Fenvevex</summary>
        Doc = 0,

        /// <summary>Ressource externe de type automatique pour office/vba.</summary>
        ExternalJaltetroDoc = 1,

        /// <summary>Représente les documents supprimés</summary>
        DocDeleted = 2,

        JaltetroDocMsg =3,

        // Other names callers give the indexed documents.
        IndexedJaltetroDoc = Doc,
        Client = Doc,

        // The names BTEntity gives the tables it empties when an entity is cloned without its
        // documents: the documents' index, and the content read from their messages.
        Index = Doc,
        Content = JaltetroDocMsg,
    }
}
