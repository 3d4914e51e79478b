/*
 * Converts actors in both directions between data contracts and business objects by overriding the
 * ObjectConverter hooks. CreateObject picks the concrete type from the other side's subtype:
 * physical maps to physical, and everything else maps to moral. On import, DoConvert runs the base
 * conversion and copies the dates. It then fills the subtype fields and the language, converts
 * every child collection with the actor as parent, and finally checks validity. Export mirrors
 * this, but copies language and dates only when they are set and writes the subtype fields last.
 */
using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Linq;
using System.Text;

namespace OBVATO.ImportExport
{
    /// <summary>
    /// Converts people (physical) and organisations (moral) together with their child collections.
    /// </summary>
    public class ActorConverter : ObjectConverter<DCActor, Actor>
    {
        #region Constructors

        /// <summary>
        /// The context is kept by the base class and is reused as Context by every created object
        /// and child conversion.
        /// </summary>
        public ActorConverter(ConverterContext context) : base(context) { }

        #endregion

        #region ObjectConverter Members

        /// <summary>
        /// The parent is not used. A null contract fails the DCPhysicalActor test, so it also
        /// yields a MoralActor.
        /// </summary>
        protected override Actor CreateObject(DCActor dcActor, BusinessObject parent)
        {
            Actor actor = null;

            if (dcActor is DCPhysicalActor)
            {
                actor = new PhysicalActor(Context);
            }
            else
            {
                actor = new MoralActor(Context);
            }

            return actor;
        }

        /// <summary>
        /// Any actor that is not a PhysicalActor, including null, exports as a DCMoralActor.
        /// </summary>
        protected override DCActor CreateObject(Actor actor)
        {
            DCActor dcActor = null;

            if (actor is PhysicalActor)
            {
                dcActor = new DCPhysicalActor();
            }
            else
            {
                dcActor = new DCMoralActor();
            }

            return dcActor;
        }

        /// <summary>
        /// Loads an existing actor by id through the shared ActorCreator, bound to this converter's
        /// context.
        /// </summary>
        protected override Actor LoadObject(int id)
        {
            return Singleton<ActorCreator>.Instance.Create(id, Context);
        }

        protected override bool DoConvert(DCActor dcActor, Actor actor, BusinessObject parent)
        {
            // The base result is kept, and later steps can only turn it false; the base call runs
            // outside the method logger.
            bool success = base.DoConvert(dcActor, actor, parent);

            using (LoggerHelper.CreateMethodLogger(Log, "DoConvert(DCActor dcActor, Actor actor)"))
            {
                // Unlike addresses, Start and End are always copied, so null in the contract
                // clears the dates.
                actor.Start = dcActor.Start;
                actor.End = dcActor.End;

                if (dcActor is DCPhysicalActor)
                {
                    // The subtype overloads rely on the business object having the same subtype as
                    // the contract, as CreateObject guarantees.
                    DoConvert((dcActor as DCPhysicalActor), (actor as PhysicalActor));
                }
                else
                {
                    DoConvert((dcActor as DCMoralActor), (actor as MoralActor));
                }

                // With no language given, the two-letter language of the context culture is used.
                if (!string.IsNullOrEmpty(dcActor.Language))
                {
                    actor.Language = new Core.DataObjects.JCLanguage(dcActor.Language);
                }
                else
                {
                    actor.Language = new Core.DataObjects.JCLanguage(Context.Culture.TwoLetterISOLanguageName);
                }

                // Children get the actor as parent, so their converters, such as address, can
                // attach notifications to it.
                ConvertHelpers.Convert(dcActor.Addresses, actor.Addresses, actor, Context);
                ConvertHelpers.Convert(dcActor.Phones, actor.Phones, actor, Context);
                ConvertHelpers.Convert(dcActor.Emails, actor.Emails, actor, Context);
                ConvertHelpers.Convert(dcActor.Properties, actor.Properties, actor, Context);
                ConvertHelpers.Convert(dcActor.Notes, actor.Notes, actor, Context);

                ConvertHelpers.Convert(dcActor.IdNumbers, actor.IdNumbers, actor, Context);
                ConvertHelpers.Convert(dcActor.Classifications, actor.Classifications, actor, Context);

                // An invalid actor only marks failure; the fields and children set above stay
                // assigned on the object.
                if (!actor.IsValid())
                {
                    success = false;
                }
            }

            return success;
        }

        protected override void DoConvert(Actor actor, DCActor dcActor)
        {
            // Language and dates are copied only when present, so an unset value leaves the
            // contract's own default untouched.
            base.DoConvert(actor, dcActor);

            if (actor.Language != null)
            {
                dcActor.Language = actor.Language.Code;
            }

            if (actor.Start.HasValue)
            {
                dcActor.Start = actor.Start;
            }

            if (actor.End.HasValue)
            {
                dcActor.End = actor.End;
            }

            var addresses = ConvertHelpers.Convert<DCAddress>(actor.Addresses, Context);
            // When the helper returns null, both address lists stay as they were. For example, two
            // international addresses and one North American address give IntAddresses 2 and
            // NAAddresses 1.
            if (addresses != null)
            {
                // Addresses are split by contract subtype into two lists; other subtypes are
                // dropped.
                dcActor.IntAddresses = addresses.Where(x => x is DCInternationalAddress).
                    Cast<DCInternationalAddress>().ToList();

                dcActor.NAAddresses = addresses.Where(x => x is DCNorthAmericanAddress).
                    Cast<DCNorthAmericanAddress>().ToList();
            }

            dcActor.Phones = ConvertHelpers.Convert<DCPhone>(actor.Phones, Context);
            dcActor.Emails = ConvertHelpers.Convert<DCEmail>(actor.Emails, Context);
            dcActor.Properties = ConvertHelpers.Convert<DCProperty>(actor.Properties, Context);
            dcActor.Classifications = ConvertHelpers.Convert<DCClassificationItemLink>(actor.Classifications, Context);
            dcActor.Notes = ConvertHelpers.Convert<DCNote>(actor.Notes, Context);
            dcActor.IdNumbers = ConvertHelpers.Convert<DCIdNumber>(actor.IdNumbers, Context);

            // Subtype fields are written after all collections, using the same subtype pairing as
            // import.
            if (actor is PhysicalActor)
            {
                DoConvert((actor as PhysicalActor), (dcActor as DCPhysicalActor));
            }
            else
            {
                DoConvert((actor as MoralActor), (dcActor as DCMoralActor));
            }
        }

        #endregion

        private void DoConvert(DCPhysicalActor dcActor, PhysicalActor actor)
        {
            actor.FirstName = dcActor.FirstName;
            actor.LastName = dcActor.LastName;
            // Any gender other than Male imports as Female.
            actor.Gender = dcActor.Gender == DataContracts.Gender_1.Male ? Core.DataObjects.Gender.Male : Core.DataObjects.Gender.Female;
            // The title is resolved from its system id through the physical_actor_title strings of
            // the context.
            actor.Title = ConvertHelpers.ConvertLocalizableString(dcActor.TitleSystemId, "physical_actor_title", Context);

            // The company id is resolved as an actor id. Zero or a negative result clears the
            // company link.
            int id = GetId(dcActor.CompanyActorId, GetClassId());
            if (id > 0)
            {
                actor.CompanyId = id;
            }
            else
            {
                actor.Company = null;
            }
        }

        /// <summary>
        /// Both names are copied as they are, including null or empty values.
        /// </summary>
        private void DoConvert(DCMoralActor dcActor, MoralActor actor)
        {
            actor.Name = dcActor.Name;
            actor.NameEn = dcActor.NameEn;
        }

        private void DoConvert(PhysicalActor actor, DCPhysicalActor dcActor)
        {
            dcActor.LastName = actor.LastName;
            dcActor.FirstName = actor.FirstName;
            // Gender None exports as Male, so None does not survive a round trip.
            dcActor.Gender = (actor.Gender == Core.DataObjects.Gender.Male || 
                actor.Gender == Core.DataObjects.Gender.None ? DataContracts.Gender_1.Male : DataContracts.Gender_1.Female);
            // A missing title exports as system id 0.
            dcActor.TitleSystemId = actor.Title != null ? actor.Title.SystemId : 0;

            // A zero or negative CompanyId leaves CompanyActorId unset on the contract.
            if (actor.CompanyId > 0)
            {
                dcActor.CompanyActorId = actor.CompanyId.ToString();
            }
        }

        private void DoConvert(MoralActor actor, DCMoralActor dcActor)
        {
            dcActor.Name = actor.Name;
            dcActor.NameEn = actor.NameEn;
        }

        #region Private Variables

        /// <summary>
        /// The logger is created on first access and reused afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.ImportExport.ActorConverter");

                return m_logger;
            }
        }

        private Logger m_logger;

        #endregion
    }
}
