/*
 * Flattens a lawyer relation into report fields: the related actor's names and title, its company
 * as office, a first phone number, and the name and role of the intervenor it represents. When a
 * physical actor has no phone of its own, the company's first phone is used.
 */
using OBVATO.Core.DataObjects;
using OBVATO.ValriRio.Fields;
using OBVATO.Reporting.BusinessTools;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpLawyerItem
    {

        public int Id { get; set; }
        public string FullName { get; set; }
        public string Title { get; set; }
        public string FirstAndLastName { get; set; }
        public string Office { get; set; }
        public string Phone { get; set; }

        public string RepOf { get; set; }
        public string RepOfRole { get; set; }


        /// <summary>
        /// Title stays null when RelatedTo is neither a physical nor a moral actor, and Office and
        /// Phone stay null when no company or phone is found.
        /// </summary>
        public RpLawyerItem(IntervenorRelation lawyer)
        {
            Id = lawyer.Id;
            FullName = lawyer.RelatedTo.DisplayName;
            FirstAndLastName = BTRpData.GetFirstAndLastName(lawyer.RelatedTo, false);

            // Takes the actor's first phone regardless of its type or end date.
            Phone firstPhone = lawyer.RelatedTo.Phones.FirstOrDefault();


            if (lawyer.RelatedTo is PhysicalActor)
            {
                PhysicalActor person = (lawyer.RelatedTo as PhysicalActor);

                // Title
                if (person.Title != null)
                {
                    Title = person.Title.SystemId != PhysicalActorTitleSystemIds.None ? person.Title.ToString() : "";
                }
                else
                {
                    Title = "";
                }

                // Office
                if (person.Company != null)
                {
                    Office = person.Company.DisplayName;
                    // The company's phone is used only when the person has none.
                    if (firstPhone == null)
                        firstPhone = person.Company.Phones.FirstOrDefault();
                }

            }
            else if (lawyer.RelatedTo is MoralActor)
            {
                Title = "";
            }
            if (firstPhone != null)
            {
                Phone = firstPhone.Number.ToString(lawyer.Context.ApplicationSettings.PhoneNumberFormat);
            }

            // RepOf names the represented intervenor's actor, and RepOfRole is the text of its
            // role, or an empty string when there is none.
            RepOf = BTRpData.GetFirstAndLastName(lawyer.Intervenor.Actor, false);
            RepOfRole = lawyer.Intervenor.Role != null ? lawyer.Intervenor.Role.Value.ToString() : "";
        }

    }
}
