using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Sous Classe du rapport "Opérations ARCIE" du module de statistiques
    /// </summary>
    public class RpAREmployeOperations
    {
        #region Constructors

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        /// <param name="actorId">Id de l'employé</param>
        /// <param name="date">Date de la journée</param>
        /// <param name="context">Contexte de chargement</param>
        public RpAREmployeOperations(int actorId,DateTime date,Context context)
        {
            // Only the day is kept, so operations of one employee on one day group together
            // whatever their time of day.
            this.Date = date.Date;
            // Actors come from a cache, so several rows for the same employee can share one
            // instance.
            this.Actor = RpActor.CreateWithCache(actorId, context);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Obtient ou défini l'acteur
        /// </summary>
        internal RpActor Actor { get; set; }

        /// <summary>
        /// Id de l'acteur
        /// </summary>
        public int ActorId { get { return this.Actor.Id; } }

        /// <summary>
        /// Nom complet de l'acteur
        /// </summary>
        public string ActorFullName{ get { return this.Actor.FullName; } }

        /// <summary>
        /// Initiale de l'acteur
        /// </summary>
        public string ActorInitial { get { return this.Actor.Initial; } }
        
        /// <summary>
        /// Obtient ou défini la date
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary>
        /// Nombre d'heures facturable
        /// </summary>
        public decimal HourInvoicable { get; set; }
        /// <summary>
        /// Nombre d'heurs non facturable
        /// </summary>
        public decimal HourNotInvoicable { get; set; }
        /// <summary>
        /// Nombre d'heures facturée
        /// </summary>
        public decimal HourInvoiced { get; set; }
        /// <summary>
        /// Montant facturé
        /// </summary>
        public decimal MntInvoiced { get; set; }
        /// <summary>
        /// Montant des ajustements
        /// </summary>
        public decimal MntAdjustement { get; set; }
        /// <summary>
        /// Montant des crédotés et des honoraires radiés
        /// </summary>        
        public decimal MntRadiation { get; set; }
        /// <summary>
        /// Montant des crédits
        /// </summary>
        public decimal MntCredited { get; set; }
        /// <summary>
        /// Montant TEC annulé
        /// </summary>
        public decimal MntTECCanceled { get; set; }
        /// <summary>
        /// Nombre d'heure en TEC annulé
        /// </summary>
        public decimal HourTECCanceled { get; set; }
        /// <summary>
        /// Montant payé
        /// </summary>
        public decimal MntPaid { get; set; }

        #endregion
    }
}
