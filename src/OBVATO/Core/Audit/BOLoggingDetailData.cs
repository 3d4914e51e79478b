using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.Core.Audit
{
    /// <summary>
    /// Enregistrement détaillé à propos d'un changement dans un BusinessObject
    /// </summary>
    public class BOLoggingDetailData
    {
        /// <summary>
        /// Valeur avant le changement dans un format de texte pour than << 500 chars
        /// </summary>
        public string OldValue { get; set; }

        /// <summary>
        /// Valeur après le changement dans un format de texte pour than << 500 chars
        /// </summary>
        public string NewValue { get; set; }

        /// <summary>
        /// Identifiant de la propriété affectée (Ln)
        /// </summary>
        public int PropertyId { get; set; }

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Action réalisée. Idendique dans les deux cas mais laissé ici pour compléter le JSON lors d'un export
        /// </summary>
        public LoggingActions Action { get; set; }

        /// <summary>
        /// l;'objet sur lequel le log porte
        /// </summary>
        public BusinessObject Object { get; set; }

        /// <summary>
        /// L'Id du type BO 
        /// </summary>
        public int ObjectClassId { get; set; }
    }
}
