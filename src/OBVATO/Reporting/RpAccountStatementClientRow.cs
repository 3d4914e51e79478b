using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting.BusinessTools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Sous classe du rapport des relevés de compte 
    /// Classe intermédiaire pour afficher les information d'un client
    /// </summary>
    public class RpAccountStatementClientRow
    {
        #region Constructors
        /// <summary>
        /// Constructeur par défaut de la classe
        /// </summary>
        public RpAccountStatementClientRow() { }

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        /// <param name="clientActor">Acteur client de la ligne</param>
        public RpAccountStatementClientRow(Actor clientActor)
        {
            // clientActor must not be null; the name is shown without a title.
            this.Name = clientActor.GetFirstAndLastName(false);

            if (clientActor is PhysicalActor)
            {
                // Only physical actors carry a title; for other actors Title stays null, not
                // empty.
                this.Title = (clientActor as PhysicalActor).Title != null ? (clientActor as PhysicalActor).Title.Value : string.Empty;
            }

            // Matters is created after the address lookup, so it is never null once this
            // constructor finishes.
            this.GetAddress(clientActor);
            this.Matters = new List<RpAccountStatementMatterRow>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Obtient ou défini le nom du client
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Obtient ou défini le contenu de l'addresse
        /// </summary>
        public String CompleteAddress { get; set; }

        /// <summary>
        /// Obtient ou défini le contenu du titre
        /// </summary>
        public String Title { get; set; }

        /// <summary>
        /// Obtient ou défini la liste des dossiers
        /// </summary>
        public List<RpAccountStatementMatterRow> Matters { get; set; }

        /// <summary>
        /// Obtient ou défini le montant actuel du footer
        /// </summary>
        public decimal FooterCurrentAmount { get; set; }
        /// <summary>
        /// Obtient ou défini le montant 30 jours du footer
        /// </summary>
        public decimal FooterThirtyDaysAmount { get; set; }
        /// <summary>
        /// Obtient ou défini le montant 60 jours du footer
        /// </summary>
        public decimal FooterSixtyDaysAmount { get; set; }
        /// <summary>
        /// Obtient ou défini le montant 90 jours du footer
        /// </summary>
        public decimal FooterNinetyDaysAmount { get; set; }
        /// <summary>
        /// Obtient ou défini le montant 120 jours du footer
        /// </summary>
        public decimal FooterOneHundredTwentyDaysAmount { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Permurt à la récupération de l'addresseen fonction de l'input de l'utilisateur
        /// </summary>
        /// <param name="clientActor">Actor de référence</param>
        private void GetAddress(Actor clientActor)
        {
            // Without a client record the address stays null, even if the actor has addresses.
            ClientBO client = clientActor.GetClientBO(false);

            #region Adresse favorite
            if (client == null)
                return;
            else
            {
                // The client's correspondence address is preferred; otherwise the actor's first
                // address is used, in whatever order the list has.
                Address add = client.CorrespondingAddressRef != null ? client.CorrespondingAddressRef : clientActor.Addresses.FirstOrDefault();

                if (add != null)
                {
                    this.CompleteAddress = Reporting.BusinessTools.BTRpData.FormatAddress(add, false);
                }
            }
            #endregion            
        }
        #endregion
    }
}
