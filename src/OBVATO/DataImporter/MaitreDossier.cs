/*
 * Record of one dossier row and its linked contacts. The constructor starts Intervenors as an
 * empty list of MaitreDossierContact entries, and scalar properties hold the row's columns. Three
 * string properties sit beside the int IDs for type of right, type of dossier and currency, and
 * both forms can be set freely.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.DataImporter
{
    public class MaitreDossier
    {
        /// <summary>
        /// With an empty list in place, intervenors can be added at once; the public setter still
        /// allows replacing it, even with null.
        /// </summary>
        public MaitreDossier()
        {
            this.Intervenors = new List<MaitreDossierContact>();
        }
        public int ID { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// The client is kept both as ClientID and ClientCode; nothing here keeps the two
        /// consistent.
        /// </summary>
        public int ClientID { get; set; }
        public string ClientCode { get; set; }
        /// <summary>
        /// Actif, Langue, TaxableTPS, TaxableTVQ, DemandeurDefendeur and Interet are shorts and
        /// Facturable is a byte, so none is limited to two values.
        /// </summary>
        public short Actif { get; set; }
        public string Descr { get; set; }
        public int AvocatResponsableID { get; set; }
        /// <summary>
        /// DateOuverture, DateFermeture and DatePrescription are nullable, so each can stay null
        /// when unknown.
        /// </summary>
        public DateTime? DateOuverture { get; set; }
        public DateTime? DateFermeture { get; set; }
        public short Langue { get; set; }
        public int TypeDroitID { get; set; }
        public int TypeDossierID { get; set; }
        public string LocationPhysique { get; set; }
        public short TaxableTPS { get; set; }
        public short TaxableTVQ { get; set; }
        public double MontantCause { get; set; }
        public string NumeroCour { get; set; }
        public short DemandeurDefendeur { get; set; }
        public double Forfait { get; set; }
        public DateTime? DatePrescription { get; set; }
        public int AvocatRespFactID { get; set; }
        public string ReferenceClient { get; set; }
        public string Commentaire { get; set; }
        public int AvocatSuperviseurID { get; set; }
        public Byte Facturable { get; set; }
        public int BureauID { get; set; }
        public int pAvocatSourceID { get; set; }
        public int pDeviseID { get; set; }
        public string CommentaireFact { get; set; }
        public short Interet { get; set; }

        /// <summary>
        /// Text companions to TypeDroitID, TypeDossierID and pDeviseID; nothing here derives one
        /// form from the other.
        /// </summary>
        public string TypeDroitString { get; set; }
        public string TypeDossierString { get; set; }
        public string DeviseString { get; set; }

        public List<MaitreDossierContact> Intervenors { get; set; }
    }
}
