/*
 * Builds a client report row from an IndexedClient. It creates the full actor through the
 * ActorCreator singleton, wraps it in an RpActorItem, copies the client number and two related
 * actor names, and gathers the actor's classifications. The Actor* properties read through to
 * Actor, so they rely on the constructor having set it.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    public class RpClientItem
    {
        public RpActorItem Actor { get; set; }

        public string ClientNumber { get; set; }

        public string ERDName { get; set; }

        public string AttentionOfName { get;  set; }
        /// <summary>
        /// These pass-through properties read Actor on every access, so they reflect any later
        /// reassignment of Actor.
        /// </summary>
        public string ActorName
        {
            get { return this.Actor.FirstAndLastName; }
        }
        public string ActorFirstPhone
        {
            get { return this.Actor.FirstPhone; }
        }
        public string ActorFirstEmail
        {
            get { return this.Actor.FirstEmail; }
        }
        public string ActorFirstAddress
        {
            get { return this.Actor.FirstAddress; }
        }

        public RpActorCardRowCollection ActorClassifications { get; set; }
       
        public RpClientItem(IndexedClient client)
        {
            var actor = Singleton<ActorCreator>.Instance.Create(client.ActorId, client.Context);
            
            Actor = new RpActorItem(actor);
            ClientNumber = client.Number;
            ERDName = client.ResponsibleActorName;
            AttentionOfName = client.AttentionActorName;

            ActorClassifications = new RpActorCardRowCollection();
            // Each classification adds one row holding the item value and the definition name, in
            // the order of actor.Classifications.
            foreach (var classification in actor.Classifications)
            {
                ActorClassifications.Add(classification.ClassificationItem.Value.ToString(), classification.ClassificationItem.Definition.Name.ToString());
            }
        }

    }
}
