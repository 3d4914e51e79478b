/*
 * Plain data classes for organisation records in the H33 format. There is a summary item, a detail
 * record, and the contact and address entries that the detail record holds in lists. The classes
 * carry properties only; nothing here reads, checks or converts their values. In the summary,
 * dates stay as text, while the detail, contact and address types use nullable DateTime values.
 */
using System;
using System.Collections.Generic;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core;


namespace OBVATO.ImportExport.H33
{
    /// <summary>
    /// Summary form of an organisation. DateDerniereModification is a string here but a DateTime?
    /// in the detail record, so the two are not directly comparable.
    /// </summary>
    public class H33OrganismeItem
    {
        public string CodeDesignation { get; set; }
        public string DateDerniereModification { get; set; }
        public string DescriptionDesignation { get; set; }
        public string CodeGeographique { get; set; }
        public string CodeGeographiqueMrc { get; set; }
        public string NomOfficiel { get; set; }
        public string NomOfficielMrc { get; set; }
    }

    /// <summary>
    /// Full record for one organisation. Its dates are nullable, so a missing value stays null
    /// rather than defaulting to DateTime.MinValue.
    /// </summary>
    public class H33OrganismeDetail
    {
        public string CodeGeographique { get; set; }
        public string CodeGeographiqueMrc { get; set; }
        public string CodeNumeriqueDesignation { get; set; }
        public string Courriel { get; set; }
        public DateTime? DateDebutOrganisme { get; set; }
        public DateTime? DateDerniereModification { get; set; }
        public DateTime? DateFinOrganisme { get; set; }
        public string DescriptionDesignation { get; set; }
        public string Fax { get; set; }
        public string IndiceBillingue { get; set; }
        public string NoRegionAdministrative { get; set; }
        public string NomLegal { get; set; }
        public string NomLegalMrc { get; set; }
        public string NomOrganisme { get; set; }
        public string NomOrganismeMrc { get; set; }
        public string NomRegionAdministrative { get; set; }
        public string Telephone { get; set; }
        /// <summary>
        /// These three lists are not initialised here and may be null, so callers should check
        /// before iterating.
        /// </summary>
        public List<H33OrganismeAdresse> ListeAdressePhysique { get; set; }
        public List<H33OrganismeAdresse> ListeAdressePostale { get; set; }
        public List<H33OrganismeContact> ListeContactRessource { get; set; }
        public string CodeDesignation { get; set; }
    }

    /// <summary>
    /// One contact person listed in an organisation's detail record, with optional start and end
    /// dates.
    /// </summary>
    public class H33OrganismeContact
    {
        public string CodePoste { get; set; }
        public string Courriel { get; set; }
        public string DescriptionPoste { get; set; }
        public string NoPosteTelephone { get; set; }
        public DateTime? DateDebut { get; set; }
        public DateTime? DateFin { get; set; }
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public string Sexe { get; set; }
        public string Telephone { get; set; }
    }

    /// <summary>
    /// One physical or postal address entry, with optional start and end dates.
    /// </summary>
    public class H33OrganismeAdresse
    {
        public string Adresse { get; set; }
        public string CodePostal { get; set; }
        public DateTime? DateDebut { get; set; }
        public DateTime? DateFin { get; set; }
    }    
}
