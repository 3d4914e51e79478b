/*
 * Ties a courthouse's actor to a judicial district and to an optional jurisdiction. Each link is
 * stored as an id in Attributes and loaded on demand through its own LazyBusinessObject wrapper
 * created in Initialize. Setting an id resets the matching wrapper and announces the object
 * property. Only the jurisdiction link may be null, and it is stored through SetNullableAttribute.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A courthouse: its actor (the court's moral actor, with its address and phones) tied to a
    /// judicial district and to the jurisdiction it serves; no jurisdiction means every one
    /// (BTJudicialDistrict's import).
    /// </summary>
    public class Courthouse : BusinessObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObject<JudicialDistrict> m_JudicialDistrict;
        private LazyBusinessObject<Jurisdiction> m_Jurisdiction;

        public Courthouse(Context context = null) : base(context)
        {
        }

        public Courthouse(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Courthouse(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Each wrapper gets its creator singleton and the attribute key it reads. DistrictId
            // is the key behind JudicialDistrict, even though the id property is named
            // JudicialDistrictId.
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, CourthouseAttributes.ActorId, false, Context);
            m_JudicialDistrict = new LazyBusinessObject<JudicialDistrict>(Singleton<JudicialDistrictCreator>.Instance, this, CourthouseAttributes.DistrictId, false, Context);
            m_Jurisdiction = new LazyBusinessObject<Jurisdiction>(Singleton<JurisdictionCreator>.Instance, this, CourthouseAttributes.JurisdictionId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DACourthouse(Context.Storage);
        }

        public int ActorId
        {
            // A null attribute reads as 0 through Convert.ToInt32.
            get { return Convert.ToInt32(Attributes[CourthouseAttributes.ActorId]); }
            set
            {
                // The wrapper is reset and Actor announced only when SetAttribute returns true, so
                // listeners of Actor also learn of a new id.
                if (SetAttribute(CourthouseAttributes.ActorId, value))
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

        public int JudicialDistrictId
        {
            // Reads the DistrictId attribute; a null value reads as 0.
            get { return Convert.ToInt32(Attributes[CourthouseAttributes.DistrictId]); }
            set
            {
                if (SetAttribute(CourthouseAttributes.DistrictId, value))
                {
                    m_JudicialDistrict.Reset();
                    NotifyPropertyChanged(nameof(JudicialDistrict));
                }
            }
        }

        public JudicialDistrict JudicialDistrict
        {
            get { return m_JudicialDistrict.Value; }
            set { SetObjectProperty(nameof(JudicialDistrict), m_JudicialDistrict, value); }
        }

        public int? JurisdictionId
        {
            // A null attribute stays null instead of turning into 0. For example, a stored 7 reads
            // as 7, while a missing value reads as null, the every-jurisdiction case.
            get { return Attributes[CourthouseAttributes.JurisdictionId] == null ? (int?)null : Convert.ToInt32(Attributes[CourthouseAttributes.JurisdictionId]); }
            set
            {
                // SetNullableAttribute lets null be stored to clear the link. On a true result the
                // Jurisdiction wrapper is reset and announced.
                if (SetNullableAttribute(CourthouseAttributes.JurisdictionId, value))
                {
                    m_Jurisdiction.Reset();
                    NotifyPropertyChanged(nameof(Jurisdiction));
                }
            }
        }

        public Jurisdiction Jurisdiction
        {
            get { return m_Jurisdiction.Value; }
            set { SetObjectProperty(nameof(Jurisdiction), m_Jurisdiction, value); }
        }
    }
}
