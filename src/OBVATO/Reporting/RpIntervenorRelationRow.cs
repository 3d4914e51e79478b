/*
 * Flattens one intervenor relation into a report row. The row holds the related actor's name,
 * reference number and joined relation statuses, plus its lowest-ranked address and its phones and
 * emails in rank order. For a physical person it also holds the linked company and that company's
 * first-ranked phone. Every lookup runs once, in the constructor.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpIntervenorRelationRow
    {
        #region Properties

        public string Name { get; set; }

        public string AllRelations { get; set; }

        public string AddressType { get; set; }

        public string Address { get; set; }

        public List<RpPhone> Phones { get; set; }

        public List<RpEmail> Emails { get; set; }

        public string Societe { get; set; }

        public string SocietePhone { get; set; }

        public string ReferenceNumber { get; set; }

        #endregion

        #region Constructeur

        /// <summary>
        /// Phones and Emails stay null, not empty, when the actor has none; Societe and
        /// SocietePhone stay null unless the actor is a PhysicalActor with a Company.
        /// </summary>
        public RpIntervenorRelationRow(IntervenorRelation relation, Matter matter)
        {
            this.Name = relation.RelatedTo.DisplayName;
            this.ReferenceNumber = BTIntervenor.GetIntervenorRelationReferenceNumber(relation.RelatedToId, relation.IntervenorId, matter);
            // Statuses are joined with a comma and a space, so two statuses A and B become "A, B".
            this.AllRelations = string.Join(", ", BTIntervenor.GetAllIntervenorRelationStatus(relation.RelatedToId, relation.IntervenorId, matter.Context));

            Actor actor = relation.RelatedTo;
            
            // Adresse
            if (actor.Addresses.Count > 0)
            {
                // The lowest Rank wins: addresses ranked 2 and 1 give the rank 1 address.
                Address address = actor.Addresses.OrderBy(x => x.Rank).First();

                if (address != null)
                {
                    this.Address = BTRpData.FormatAddress(address, false);
                    this.AddressType = address.Type.Value;
                }
            }

            // Téléphones
            if (actor.Phones.Count > 0)
                this.Phones = actor.Phones.OrderBy(x => x.Rank).Select(x => new RpPhone(x)).ToList();

            // Emails
            if (actor.Emails.Count > 0)
                this.Emails = actor.Emails.OrderBy(x => x.Rank).Select(x => new RpEmail(x)).ToList();

            // Company

            if (actor is PhysicalActor && (actor as PhysicalActor).Company != null)
            {
                PhysicalActor p = actor as PhysicalActor;

                this.Societe = p.Company.DisplayName;

                // SocietePhone is the text form of the company phone with the lowest Rank, and
                // stays null when the company has no phones.
                if (p.Company.Phones.Count > 0)
                    this.SocietePhone = p.Company.Phones.OrderBy(x => x.Rank).First().ToString();
            }
        }

        #endregion

    }
}
