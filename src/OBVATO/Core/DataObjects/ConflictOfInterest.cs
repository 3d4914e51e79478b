using System;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// One hit of a conflict of interest search (BTConflictOfInterest): an actor found in a matter,
    /// a matter whose description holds the searched words, or a client among the found actors.
    /// FakeId is the position of the hit in its own list (1-based), not a stored id.
    /// </summary>
    public class ConflictOfInterest
    {
        /// <summary>
        /// An actor found in a matter, with his relations to it.
        /// </summary>
        public ConflictOfInterest(int id, ActorMatterReportItem item)
        {
            FakeId = id.ToString();
            Source = ConflictOfInterestSource.MatterActor;
            ActorId = item.ActorId;
            MatterId = item.MatterId;
            Name = item.ActorName;
            Result = string.IsNullOrEmpty(item.OtherResult) ? item.ActorName : item.OtherResult;
            Number = item.Attributes[ActorMatterReportAttributes.MatterNumber].CastTo<string>();
            Relations = item.Relations;
            RelationsTypes = item.RelationsTypes;
            Open = item.Attributes[ActorMatterReportAttributes.MatterStart].CastTo<DateTime?>();
            End = item.Attributes[ActorMatterReportAttributes.MatterEnd].CastTo<DateTime?>();
            IsMoralActor = item.Actor != null && item.Actor.Type == ActorType.Moral;

            // The roles of the actor in the matter tell whether he is its client or an adverse party.
            int[] roleIds = item.Attributes[ActorMatterReportAttributes.RelationsClassItemIds] as int[];
            if (roleIds != null && roleIds.Length > 0)
            {
                ClassificationDef roles = BTClassification.GetClassificationDef(item.Context, ClassificationSystemIds.IntervenorRole, true);
                ClassificationItem client = roles?.Items.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.Client);
                ClassificationItem adverse = roles?.Items.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.AdverseParty);
                IsClient = client != null && roleIds.Contains(client.Id);
                IsPartyAdverse = adverse != null && roleIds.Contains(adverse.Id);
                ClientOrPartyAdverse = IsClient ? client.ToString() : IsPartyAdverse ? adverse.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// A matter whose description holds the searched words.
        /// </summary>
        public ConflictOfInterest(int id, Matter matter)
        {
            FakeId = id.ToString();
            Source = ConflictOfInterestSource.MatterDescription;
            MatterId = matter.Id;
            Number = matter.Number;
            Name = matter.Description;
            Result = matter.Description;
            Information = matter.Description;
            Open = matter.Start;
            End = matter.End;
        }

        /// <summary>
        /// A client among the found actors, with the name of his responsible (ERC).
        /// </summary>
        public ConflictOfInterest(int id, IndexedActor client, string associate)
        {
            FakeId = id.ToString();
            Source = ConflictOfInterestSource.Client;
            ActorId = client.Id;
            Name = client.Name;
            Result = client.Name;
            Number = client.ClientNumber;
            Associate = associate;
            Open = client.Start;
            End = client.End;
            IsMoralActor = client.Type == ActorType.Moral;
            IsClient = true;
        }

        public string FakeId { get; }
        public ConflictOfInterestSource Source { get; }
        public int ActorId { get; }
        public int MatterId { get; }
        public string Name { get; }
        /// <summary>
        /// The text that matched the search.
        /// </summary>
        public string Result { get; }
        /// <summary>
        /// The matter number, or the client number of a client hit.
        /// </summary>
        public string Number { get; }
        /// <summary>
        /// The responsible of a client (ERC).
        /// </summary>
        public string Associate { get; }
        public string Relations { get; }
        public int[] RelationsTypes { get; }
        public string Information { get; }
        public DateTime? Open { get; }
        public DateTime? End { get; }
        public bool IsMoralActor { get; }
        public bool IsClient { get; }
        public bool IsPartyAdverse { get; }
        public string ClientOrPartyAdverse { get; }
    }
}
