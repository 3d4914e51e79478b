using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Builds a request as its own type: the creators of the request types (registered at start)
    /// are asked in turn, and a plain ThirdPartyData is built when none knows the stored class.
    /// </summary>
    public class ThirdPartyDataCreator : Singleton<ThirdPartyDataCreator>, IBusinessObjectCreator<ThirdPartyData>, IInheritableBusinessObjectCreator<ThirdPartyData>
    {
        private readonly DerivedBusinessObjectCreators<ThirdPartyData> m_DerivedCreators = new DerivedBusinessObjectCreators<ThirdPartyData>();

        public DerivedBusinessObjectCreators<ThirdPartyData> DerivedCreators
        {
            get { return m_DerivedCreators; }
        }

        /// <summary>
        /// Null when the request can't be loaded.
        /// </summary>
        public ThirdPartyData Create(int id, Context context = null)
        {
            var probe = new ThirdPartyData(id, context);
            if (probe.Load() != Status.Success)
                return null;
            return Create(probe.Attributes, context);
        }

        public ThirdPartyData Create(JCAttributeCollection attributes, Context context = null)
        {
            return m_DerivedCreators.Create(attributes, context) ?? new ThirdPartyData(attributes, context);
        }
    }
}
