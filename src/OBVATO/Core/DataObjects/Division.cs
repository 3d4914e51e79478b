/*
 * Division is a Territory tied to one country. The country id is a stored attribute, and the
 * Country object is read lazily by that id through the country creator. Setting the id resets the
 * lazy country and raises a change for Country, so id and object stay in step. A division's name
 * id is resolved in the state name list.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A division of a country (province, state); its name is an entry of the state name list.
    /// </summary>
    public class Division : Territory
    {
        private LazyBusinessObject<Country> m_Country;

        /// <summary>
        /// With no id given, the base receives 0 as the internal id.
        /// </summary>
        public Division(Context context = null) : base(0, context)
        {
        }

        public Division(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Division(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Country = new LazyBusinessObject<Country>(Singleton<CountryCreator>.Instance, this, DivisionAttributes.CountryId, false, Context);
        }

        protected override LocalizableString GetName(int nameId)
        {
            return Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.StateName, nameId, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DADivision(Context.Storage);
        }

        public int CountryId
        {
            // A missing attribute reads as 0, since Convert.ToInt32 of null is 0.
            get { return Convert.ToInt32(Attributes[DivisionAttributes.CountryId]); }
            set
            {
                if (SetAttribute(DivisionAttributes.CountryId, value))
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
    }
}
