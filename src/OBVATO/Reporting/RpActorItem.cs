using OBVATO.Core.DataObjects;
using OBVATO.ValriRio.Fields;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Flat, report-ready view of one actor. Every property may be left null when the source actor
    /// is null, so templates must tolerate empty fields.
    /// </summary>
    public class RpActorItem
    {

        public int Id { get; set; }
        public string FullName { get; set; }
        public string Title { get; set; }
        public string FirstAndLastName { get; set; }

        /// <summary>
        /// Correspond à la liste d'adresses téléphonique de l'acteur.
        /// </summary>
        public RpActorCardRowCollection Phones { get; set; }

        /// <summary>
        /// Correspond au premier téléphone dans la liste d'adresses
        /// téléphonique de l'acteur dont la date de fin est pas définie
        /// (encore valide).
        /// </summary>
        public string FirstPhone
        {
            get
            {
                RpActorCardRow result = null;

                if (Phones != null)
                {
                    // A row counts as current only when End is null. Phones are added without
                    // dates, so in practice this returns the first phone in list order, or an
                    // empty string when there is none.
                    result = Phones.FirstOrDefault(x => x.End.HasValue == false);
                }

                return result != null ? result.Value : "";
            }
        }

        /// <summary>
        /// Correspond à la liste des courriels de l'acteur.
        /// </summary>
        public RpActorCardRowCollection Emails { get; set; }

        /// <summary>
        /// Correspond au premier courriel dans la liste d'adresse courriel que possède l'acteur
        /// dont la date de fin est pas définie (encore valide).
        /// </summary>
        public string FirstEmail
        {
            get
            {
                RpActorCardRow result = null;

                if (Emails != null)
                {
                    // Emails are added without dates as well, so this is the first email in the
                    // actor's own order. For an office, that is the preferred email moved to index
                    // 0.
                    result = Emails.FirstOrDefault(x => x.End.HasValue == false);
                }

                return result != null ? result.Value : "";
            }
        }

        /// <summary>
        /// Correspond au premier fax de l'acteur dans la liste de téléphone prenant en compte
        /// le type du téléphone de la collection.
        /// </summary>
        public string FirstFax { get; set; }

        /// <summary>
        /// Correspond à la liste des adresses actuelles (début/fin)
        /// de l'acteur.
        /// </summary>
        public RpActorCardRowCollection Addresses { get; set; }

        /// <summary>
        /// Correspond à la première adresse dans la liste d'adresses que possède l'acteur
        /// dont la date de fin est pas définie (encore valide).
        /// </summary>
        private string m_FirstAddress;
        public string FirstAddress
        {
            get
            {
                // The value is computed once and then cached. Replacing Addresses afterwards does
                // not refresh it unless the setter is called with null.
                if(m_FirstAddress == null)
                {
                    RpActorCardRow result = null;

                    if (Addresses != null)
                    {
                        result = Addresses.FirstOrDefault(x => x.End.HasValue == false);
                    }

                    m_FirstAddress = result != null ? result.Value : "";
                }
               
                return m_FirstAddress;
            }
            set
            {
                m_FirstAddress = value;
            }


        }


        public RpActorItem() { }


        /// <summary>
        /// Initilise un nouvel object <see cref="RpActorItem"/> à à partir d'un acteur
        /// du modèle d'objet.
        /// </summary>
        /// <param name="actor"></param>
        public RpActorItem(Actor actor)
        {
            // A null actor yields an item whose properties all stay null.
            if (actor != null)
            {
                InitCommon(actor);

                // Gérer le Person NameStructure
                FirstAndLastName = BTRpData.GetFirstAndLastName(actor, false);

                // Initilisation du titre (M. Me)
                if (actor is PhysicalActor)
                {
                    PhysicalActor person = actor as PhysicalActor;

                    if (person.Title != null)
                    {
                        // The None title is rendered as an empty string, so no placeholder text
                        // reaches the report.
                        Title = person.Title.SystemId != PhysicalActorTitleSystemIds.None ? person.Title.ToString() : "";
                    }
                    else
                    {
                        Title = "";
                    }

                }
                else if (actor is MoralActor)
                {
                    Title = "";
                }
            }

        }

        /// <summary>
        /// Initilise un nouvel object <see cref="RpActorItem"/> à à partir d'un bureau
        /// du modèle d'objet.
        /// </summary>
        public RpActorItem(InfoBureau office, bool changeInOffice = false)
        {
            if (office != null)
            {
                // With changeInOffice, the office's own ActorRef is reordered in place. Otherwise
                // a freshly created actor is reordered, which leaves the shared one untouched.
                var actor = changeInOffice ? office.ActorRef
                    : Singleton<ActorCreator>.Instance.Create(office.ActorId, office.Context);


                if (actor != null)
                {
                    // Moves the office's chosen address to index 0 so that FirstAddress picks it.
                    if (office.AddressId > 0)
                    {
                        var address = actor.Addresses.FirstOrDefault(x => x.Id == office.AddressId);
                        if (address != null) actor.Addresses.Move(actor.Addresses.IndexOf(address), 0);
                    }

                    Phone phone = null;
                    Phone fax = null;

                    if (office.PhoneId > 0) phone = actor.Phones.FirstOrDefault(x => x.Id == office.PhoneId);

                    if (office.FaxId > 0)
                    {
                        fax = actor.Phones.FirstOrDefault(x => x.Id == office.FaxId);
                    }

                    // The phone must be moved before the fax. Moving the fax to index 1 afterwards
                    // keeps the phone at index 0. If both IDs point to the same entry, it ends up
                    // at index 1.
                    if (phone != null && fax != null)
                    {
                        actor.Phones.Move(actor.Phones.IndexOf(phone), 0);
                        actor.Phones.Move(actor.Phones.IndexOf(fax), 1);
                    }
                    else if (phone != null)
                    {
                        actor.Phones.Move(actor.Phones.IndexOf(phone), 0);
                    }
                    else if (fax != null)
                    {
                        actor.Phones.Move(actor.Phones.IndexOf(fax), 0);
                    }


                    if (office.EmailId > 0)
                    {
                        var email = actor.Emails.FirstOrDefault(x => x.Id == office.EmailId);
                        if (email != null) actor.Emails.Move(actor.Emails.IndexOf(email), 0);
                    }

                    // This must run after the reordering, because InitCommon copies the lists in
                    // their current order.
                    InitCommon(actor);
                    // Gérer le Person NameStructure
                    FirstAndLastName = BTRpData.GetFirstAndLastName(actor, false);

                    // Initilisation du titre (M. Me)
                    if (actor is PhysicalActor)
                    {
                        PhysicalActor person = actor as PhysicalActor;

                        if (person.Title != null)
                        {
                            Title = person.Title.SystemId != PhysicalActorTitleSystemIds.None ? person.Title.ToString() : "";
                        }
                        else
                        {
                            Title = "";
                        }
                    }
                    else if (actor is MoralActor)
                    {
                        Title = "";
                    }
                }
            }

        }


        private void InitCommon(Actor actor)
        {
            // Simple initilisation de base
            Id = actor.Id;
            FullName = actor.DisplayName; 

            // Initialisation des téléphones
            Phones = new RpActorCardRowCollection();
            // Every phone is copied, faxes included, in the actor's order. Start and End are not
            // carried over.
            foreach (var phone in actor.Phones)
            {
                Phones.Add(phone.Number.ToString(actor.Context.ApplicationSettings.PhoneNumberFormat), phone.Type.ToString());
            }

            //Initialisation des fax
            Phone firstFax = null;
            // Fax types are tested through the moral or physical SystemId set that matches the
            // actor's kind. Any other actor kind gets no FirstFax.
            if (actor is MoralActor)
            {
                firstFax = actor.Phones.FirstOrDefault(x => MoralPhoneSystemIds.IsFax(x.Type.SystemId));
            }
            else if (actor is PhysicalActor)
            {
                firstFax = actor.Phones.FirstOrDefault(x => PhysicalPhoneSystemIds.IsFax(x.Type.SystemId));

            }

            if (firstFax != null)
                FirstFax = firstFax.Number.ToString(actor.Context.ApplicationSettings.PhoneNumberFormat);

            // Initialisation des courriels
            Emails = new RpActorCardRowCollection();
            foreach (var email in actor.Emails)
            {
                Emails.Add(email.Address, email.Type.ToString());
            }

            // Initilisation des adresses actuelles
            Addresses = new RpActorCardRowCollection();
            // Expired addresses are left out, so FirstAddress can only come from the current ones.
            foreach (var address in actor.Addresses.Where(x => x.IsExpired == false))
            {
                Addresses.Add(BTRpData.FormatAddress(address), address.Type.ToString(), address.Start, address.End);
            }
        }

        /// <summary>
        /// Initilise un nouvel object <see cref="RpActorItem"/> à à partir d'un id 
        /// d'acteur du modèle d'objet.
        /// </summary>
        public RpActorItem(int id, Context context) : this(Singleton<ActorCreator>.Instance.Create(id, context))
        {
        }

        /// <summary>
        /// The key is built from the actor ID and context, so a cached item built from older actor
        /// data is returned until the entry expires.
        /// </summary>
        public static RpActorItem CreateWithCache(Actor actor)
        {
            var key = Singleton<JCCache>.Instance
               .ComputeKey(typeof(RpActorItem), actor.Id.ToString(), actor.Context);

            return Singleton<JCCache>.Instance
                .AddOrGetExisting(key, 5, () => { return new RpActorItem(actor); });
        }

        public static RpActorItem CreateWithCache(int id, Context context)
        {
            var key = Singleton<JCCache>.Instance
                .ComputeKey(typeof(RpActorItem), id.ToString(), context);

            return Singleton<JCCache>.Instance
                .AddOrGetExisting(key, 5, () => { return new RpActorItem(id, context); });
        }
    }


    /// <summary>
    /// Correspond à une collection d'acteur ou d'acteur moral.
    /// </summary>
    public class RpActorItemCollection : List<RpActorItem>
    {
        public RpActorItemCollection(IEnumerable<Actor> actors)
        {
            foreach (var actor in actors)
            {
                Add(new RpActorItem(actor));
            }
        }
    }

}
