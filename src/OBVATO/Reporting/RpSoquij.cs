/*
 * Pairs a block of report content with identifying details of one matter: its number, description,
 * court number and the display name of its first client. Clients are fetched from the underlying
 * matter by the client role ids.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using OBVATO.Business.Model;

namespace OBVATO.Reporting
{
    public class RpSoquij
    {


        #region Properties


        public string CourtNumber { get; set; }

        public string MatterNumber { get; set; }

        public string ClientName { get; set; }

        public string MatterDescription { get; set; }

        #endregion Properties


        #region Constructors


        public RpSoquij(string content, MatterModel matter)
        {

            Content = content;

            MatterNumber = matter.Number;

            MatterDescription = matter.Description;

            CourtNumber = matter.GetCourtNumber();

            IList<Intervenor> clients = OBVATO.Core.BusinessTools.BTMatter.GetIntervenorFromMatterBySystemId(matter.GetMatter(), IntervenorRoleSystemIds.ClientsRoleIds);

            // With no client, ClientName stays null. Only the first client is shown, and a client
            // with no actor gives an empty name.
            if (clients.Count > 0)
            {
                Actor clientActor = clients.First().Actor;

                ClientName = clientActor != null ? clientActor.DisplayName : string.Empty;
            }
        }

        public string Content { get; set; }

        #endregion Constructors
    }
}
