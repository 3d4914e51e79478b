/*
 * Links a physical actor to a country by two ids, each with a lazy reference to the object it
 * names, resolved through the CountryCreator and ActorCreator singletons. Setting an id resets its
 * reference and also raises a change notice for the matching object property. Setting an object
 * goes through SetObjectProperty instead. ToString shows the country.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A country of citizenship of a physical actor.
    /// </summary>
    public class Citizenship : BusinessObject
    {
        private LazyBusinessObject<Country> m_Country;
        private LazyBusinessObject<Actor> m_Actor;

        public Citizenship(Context context = null) : base(context)
        {
        }

        public Citizenship(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Citizenship(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// The lazy references are built here, after the base is set up; no constructor builds
        /// them.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            m_Country = new LazyBusinessObject<Country>(Singleton<CountryCreator>.Instance, this, CitizenshipAttributes.CountryId, false, Context);
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, CitizenshipAttributes.ActorId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DACitizenship(Context.Storage);
        }

        public override string ToString()
        {
            // Reading Country may load it. A citizenship whose country does not resolve shows as
            // an empty string.
            return Country?.ToString() ?? string.Empty;
        }

        public int CountryId
        {
            // Convert.ToInt32 turns a missing (null) attribute into 0.
            get { return Convert.ToInt32(Attributes[CitizenshipAttributes.CountryId]); }
            set
            {
                // The lazy country is reset and its notice raised only when SetAttribute reports a
                // change, so writing the same id again does nothing more.
                if (SetAttribute(CitizenshipAttributes.CountryId, value))
                {
                    m_Country.Reset();
                    NotifyPropertyChanged(nameof(Country));
                }
            }
        }

        public Country Country
        {
            get { return m_Country.Value; }
            set { SetObjectProperty(nameof(Country), m_Country, value); }
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[CitizenshipAttributes.ActorId]); }
            set
            {
                if (SetAttribute(CitizenshipAttributes.ActorId, value))
                {
                    m_Actor.Reset();
                    NotifyPropertyChanged(nameof(Actor));
                }
            }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }
    }
}
