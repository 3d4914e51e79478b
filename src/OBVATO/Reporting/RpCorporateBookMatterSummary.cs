/*
 * Builds the report summary for a corporate book matter. For a corporate book matter it makes a
 * card for the client actor and loads that actor's corporation record by actor id. It then sets
 * one legal-form flag from the form's SystemId and copies the director counts. For any other
 * matter it only makes a client card from the client intervenor.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Reporting.Resources;

using OBVATO.Core.BusinessTools;

namespace OBVATO.Reporting
{
	public class RpCorporateBookMatterSummary : RpMatterSummary
	{


		public RpCorporateBookMatterSummary(Matter matter)
			: base(matter)
		{
            if(matter is CorporateBookMatter)
            {
               
                var client = (matter as CorporateBookMatter).ForActor;
                if (client != null)
                {
                    this.ClientActorCard = new RpActorCard(client);
                    var corp = new CorporationInfo(0, client.Context);
                    // The record is created empty and then filled by Load, using a criterion that
                    // matches its ActorId to the client's Id.
                    corp.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, client.Id));
                    if (corp != null)
                    {
                        // Each case sets exactly one flag, so at most one is true. A SystemId
                        // outside 0 to 8 leaves all nine false.
                        switch (corp.LegalForm.SystemId)
                        {
                            case 6:
                                this.IsAssociation = true;
                                break;
                            case 0:
                                this.IsSocietePerAction = true;
                                break;
                            case 2:
                                this.IsCooperative = true;
                                break;
                            case 1:
                                this.IsOBNL = true;
                                break;
                            case 4:
                                this.IsSEC = true;
                                break;
                            case 3:
                                this.IsSENC = true;
                                break;
                            case 5:
                                this.IsFiducie = true;
                                break;
                            case 8:
                                this.IsAutre = true;
                                break;
                            case 7:
                                this.IsSyndicatDeCopropriete = true;
                                break;
                        }
                        this.MinDirectorNumber = corp.MinDirectorNumber;
                        this.MaxDirectorNumber = corp.MaxDirectorNumber;
                        this.FixedDirectorNumber = corp.FixedDirectorNumber;
                        // True exactly when a fixed count is present, independent of the min and
                        // max values. For example, a FixedDirectorNumber of 5 gives true and null
                        // gives false.
                        this.IsFixedDirectionNumber = corp.FixedDirectorNumber.HasValue;
                    }
                }
                              



            }
            else
            {
                // Other matter types get only the client card; the legal-form flags and director
                // counts stay false and null.
                var client = BTIntervenor.GetClient(matter);
                if (client != null && client.Actor != null)
                    this.ClientActorCard = new RpActorCard(client.Actor);
            }
        }


        /// <summary>
        /// Stays null when no client actor is found on either path.
        /// </summary>
        public RpActorCard ClientActorCard { get; set; }

        public bool IsSocietePerAction { get; set; }

        public bool IsOBNL { get; set; }

        public bool IsCooperative { get; set; }

        public bool IsFiducie { get; set; }

        public bool IsSENC { get; set; }

        public bool IsSEC { get; set; }

        public bool IsAssociation { get; set; }

        public bool IsAutre { get; set; }

        public bool IsSyndicatDeCopropriete { get; set; }

        public int? MinDirectorNumber { get; set; }

        public int? MaxDirectorNumber { get; set; }

        public bool IsFixedDirectionNumber { get; set; }

        public int? FixedDirectorNumber { get; set; }
    }
}
