using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using Newtonsoft.Json;
using System;

namespace OBVATO.Reporting
{
    #region Certificate

    /// <summary>
    /// Certificate sans les transferts
    /// </summary>
    public class RpCertificate
    {

        /// <summary>
        /// OptEndorsement, CorpoAdd1Line and ProductionDate are not set here, so they keep their
        /// defaults until the caller sets them.
        /// </summary>
        public RpCertificate(CertificateReportItem item)
        {
            


            this.EmissionDate = item.EmissionDate;
            this.EmissionDateLetter = item.EmissionDateLetter;
            this.Operation = item.Operation;
            this.ConsiderationPerShare = item.ConsiderationPerShare;

            this.TransfertNumber = item.TransfertNumber;

            this.CorpoName = item.CorpoName;
            this.AdminName = item.AdminName;
            this.FirstSignerName = item.FirstSignerName;
            this.SecondSignerName = item.SecondSignerName;
            this.CreditCategorie = item.CreditCategorie;
            this.CreditName = item.CreditName;
            this.CreditCertificate = item.CreditCertificate;


            this.CreditQte = item.CreditQte;
            this.CreditQteFormatted = item.CreditQteFormatted;

            this.CreditSerie = item.CreditSerie;
            this.DebitName = item.DebitName;
            this.DebitCategorie = item.DebitCategorie;
            // Non-whitespace text means true. Null, empty and whitespace-only values all give
            // false.
            this.OptTransfert = !string.IsNullOrWhiteSpace(item.OptTransfert);
            this.OptConventionUnanime = !string.IsNullOrWhiteSpace(item.OptConventionUnanime);

            this.OptDroits = !string.IsNullOrWhiteSpace(item.OptDroits);
            this.OptSansValeur = !string.IsNullOrWhiteSpace(item.OptSansValeur);
            this.OptAvecValeur = !string.IsNullOrWhiteSpace(item.OptAvecValeur);
            this.OptMntValeur = item.OptMntValeur;
            this.OptLibere = !string.IsNullOrWhiteSpace(item.OptLibere);
            this.OptPasLibere = !string.IsNullOrWhiteSpace(item.OptPasLibere);
            this.Canceled = !string.IsNullOrWhiteSpace(item.Canceled);
            this.TransfertNb = item.TransfertNb;
            this.TransfertTo = item.TransfertTo;
            this.TransfertCert = item.TransfertCert;
            this.TransfertCertSolde = item.TransfertCertSolde;
            this.TransfertDate = item.TransfertDate;
            this.CancelDate = item.CancelDate;
            this.CancelCause = item.CancelCause;
            this.CancelCert = item.CancelCert;
            // This property is filled from item.NotFullyPaid separately from OptPasLibere, so the
            // two flags can differ.
            this.NotFullyPaid = !string.IsNullOrWhiteSpace(item.NotFullyPaid);

        }

        /// <summary>
        /// premiere ligne de l'addressse
        /// </summary>
        public string CorpoAdd1Line { get; set; }


        /// <summary>
        /// Date de production
        /// </summary>
        public DateTime? ProductionDate { get; set; }

        /// <summary>
        /// Date de l'émission du certificat
        /// </summary>
        public DateTime? EmissionDate { get; set; }


        /// <summary>
        /// Texte de la date de l'émission du certificat
        /// </summary>
        public string EmissionDateLetter { get; set; }



        /// <summary>
        /// Opération sur le certificat
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// Consideration
        /// </summary>
        public decimal? ConsiderationPerShare { get; set; }

        /// <summary>
        /// Nombre de transfert
        /// </summary>
        public string TransfertNumber { get; set; }


        /// <summary>
        /// Nom de la corpo
        /// </summary>
        public string CorpoName { get; set; }

        /// <summary>
        /// Nom de l'administrateur gestionnaire de la corpo
        /// </summary>
        public string AdminName { get; set; }

        /// <summary>
        /// Nom du premier signataire
        /// </summary>
        public string FirstSignerName { get; set; }

        /// <summary>
        /// Nom du second signataire
        /// </summary>
        public string SecondSignerName { get; set; }

        /// <summary>
        /// Categorie des actions de créance
        /// </summary>
        public string CreditCategorie { get; set; }

        /// <summary>
        /// Nom du titulaire des actions de crédit
        /// </summary>
        public string CreditName { get; set; }


        /// <summary>
        /// Numéro du certificat
        /// </summary>
        public string CreditCertificate { get; set; }

        /// <summary>
        /// Quantité converti en numérique
        /// </summary>
        public decimal? CreditQte { get; set; }

        /// <summary>
        /// Quantité conver en formatté
        /// </summary>
        public string CreditQteFormatted { get; set; }

        /// <summary>
        /// Serie d'action
        /// </summary>
        public string CreditSerie { get; set; }

        /// <summary>
        /// Nom du titulaire de l'action de debit
        /// </summary>
        public string DebitName { get; set; }

        /// <summary>
        /// Categorie de l'action de debit
        /// </summary>
        public string DebitCategorie { get; set; }


        /// <summary>
        /// Si le certificat a été produit suite à un transfert
        /// </summary>
        public bool OptTransfert { get; set; }

        /// <summary>
        /// Si le certificat a été produit suite à une convention unannime
        /// </summary>
        public bool OptConventionUnanime { get; set; }


        /// <summary>
        /// Si le second signataire est endorsé
        /// </summary>
        public bool OptEndorsement { get; set; }



        /// <summary>
        /// si type droit valeur
        /// </summary>
        public bool OptDroits { get; set; }

        /// <summary>
        /// Sans valeur nominal
        /// </summary>
        public bool OptSansValeur { get; set; }

        /// <summary>
        /// Avec valeur nominal
        /// </summary>
        public bool OptAvecValeur { get; set; }

        /// <summary>
        /// Valeur monétaire
        /// </summary>
        public decimal? OptMntValeur { get; set; }

        /// <summary>
        /// Les souscriptions sont entièrement libérées
        /// </summary>
        public bool OptLibere { get; set; }

        /// <summary>
        /// Les souscriptions ne sont pas entièrement libérées "NotFullyPaid"
        /// </summary>
        public bool OptPasLibere { get; set; }

        /// <summary>
        /// Si le certificat a été annulé
        /// </summary>
        public bool Canceled { get; set; }

        /// <summary>
        /// Nombre de transfert pour un certificat destination
        /// </summary>
        public decimal? TransfertNb { get; set; }

        /// <summary>
        /// Vers le numéro de certificat
        /// </summary>
        public string TransfertTo { get; set; }

        /// <summary>
        /// Numéros des certificat de transfert
        /// </summary>
        public string TransfertCert { get; set; }

        /// <summary>
        /// Numéro du certificat de transfert solde
        /// </summary>
        public string TransfertCertSolde { get; set; }

        /// <summary>
        /// Date du transfert
        /// </summary>
        public DateTime? TransfertDate { get; set; }

        /// <summary>
        /// Date de l'annulation du certificat
        /// </summary>
        public DateTime? CancelDate { get; set; }

        /// <summary>
        /// Cause de l'anulation
        /// </summary>
        public string CancelCause { get; set; }

        /// <summary>
        /// Numéro du certificat annulé
        /// </summary>
        public string CancelCert { get; set; }

        /// <summary>
        /// Si les actions ne sont pas entièrement payées NotFullyPaid
        /// </summary>
        public bool NotFullyPaid { get; set; }


    }
    #endregion

    #region CertificateSummary
    /// <summary>
    /// A certificate number paired with its cancellation state, for use in lists.
    /// </summary>
    public class RpCertificateSummary
    {
 
        public RpCertificateSummary(string number, bool isCanceled)
        {
 
            this.IsCanceled = isCanceled;
            this.Number = number;
        }


        public bool IsCanceled { get; set; }
         
        public string Number { get; set; }

        /// <summary>
        /// A canceled certificate shows in parentheses, so "12" becomes "(12)". Active numbers are
        /// shown unchanged.
        /// </summary>
        public string FormattedNumber
        { 
            get
            {
                if ( IsCanceled) return "("+Number+")";
                else return Number;
            
            }
        }

    }
    #endregion

}
