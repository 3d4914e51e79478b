namespace OBVATO.Reporting
{
    /// <summary>
    /// Model de base pour les sous dossier du rapport Activtés Facturées Detaillés
    /// </summary>
    public class RPIADetailedBase
    {
        #region Constructors
        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        /// <param name="hasActorRef">S'il a une réf d'acteur</param>
        /// <param name="hasMatterRef">S'il a une réf de dossier</param>
        /// <param name="hasCodeRef">S'il a une réf de code</param>
        public RPIADetailedBase(bool hasActorRef, bool hasMatterRef, bool hasCodeRef)
        {
            // These flags are set only here; the derived models in this report all pass false
            // except for the code flag on a file.
            this.HasActorRef = hasActorRef;
            this.HasMatterRef = hasMatterRef;
            this.HasCodeRef = hasCodeRef;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Obtient ou défini si l'objet à une réf acteur
        /// </summary>
        public bool HasActorRef { get; set; }

        /// <summary>
        /// Obtient ou défini si l'objet à une réf mandat
        /// </summary>
        public bool HasMatterRef { get; set; }

        /// <summary>
        /// Obtient ou défini si l'objet à une réf code
        /// </summary>
        public bool HasCodeRef { get; set; }

        #endregion

    }
}
