using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// Modèle pour le suivi de modification des tables de données
    /// </summary>
    public class BusinessObjectLoggingModel
    {
        /// <summary>
        /// Valeur de référence du log (null au début de la création)
        /// Ref à la clé primaire (unqiue globalement)
        /// </summary>
        public int RefId { get; set; }

        /// <summary>
        /// Le type de l'objet  Label
        /// </summary>
        public string ObjectClassLabel { get; set; }

        /// <summary>
        /// Le nom de l'objet de suivi (texte non sémantisé)
        /// </summary>
        public string ObjectLabel { get; set; }

        /// <summary>
        /// Le nom de l'action (texte non sémantisé)
        /// </summary>
        public string ActionLabel { get; set; }

        /// <summary>
        /// Date et heure (UTC !!)
        /// </summary>
        public DateTime TimestampUTC { get; set; }

        /// <summary>
        /// LE nom de l'utilisateur qui fait l'opération (texte non sémantisé)
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Le nom du type de l'objet parent (texte non sémantisé)
        /// </summary>
        public string ParentObjectClassLabel { get; set; }

        /// <summary>
        /// Le nom de l'objet parent (texte non sémantisé)
        /// </summary>
        public string ParentObjectLabel { get; set; }

        /// <summary>
        /// Liste des détails de l'enregistrement
        /// </summary>
        public List<BusinessObjectLoggingDetailModel> Details { get; set; }

        /// <summary>
        /// Type de l'objet en cours d'édtion
        /// </summary>
        public int ObjectClassId { get; set; }

        /// <summary>
        /// Système ID  de l'objet en cours d'édtion
        /// </summary>
        public int ObjectId { get; set; }

        /// <summary>
        /// Type de l'action
        /// </summary>
        public int ActionId { get; set; }

        /// <summary>
        /// Type de l'objet parent (peut être null selon l'objet suivi)
        /// </summary>
        public int? ParentObjectClassId { get; set; }

        /// <summary>
        /// System Id de l'objet  parent (peut être null selon l'objet suivi)
        /// </summary>
        public int? ParentObjectId { get; set; }
    }
}
