/*
 * Produces InitialReturnData objects for ThirdPartyDataCreator. Register adds this instance to the
 * factory's DerivedCreators list. CanCreate is true only when the attributes' Type equals the
 * class id of InitialReturnData, and Create builds the object from those attributes and the
 * context.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class InitialReturnDataCreator : IDerivedBusinessObjectCreator<ThirdPartyData>, IRegister
    {
        #region Implementation du IDerivedBusinessObjectCreator
        public ThirdPartyData Create(JCAttributeCollection attributes, Context context)
        {
            return new InitialReturnData(attributes, context);
        }
        #endregion

        #region Implementation du IRegister
        public void Register()
        {
            ThirdPartyDataCreator.Instance.DerivedCreators.Add(this);
        }
        #endregion

        #region Can Create Method
        public bool CanCreate(JCAttributeCollection attributes)
        {
            // Equality goes through object.Equals, so equal values in distinct objects match, and
            // a single null side gives false.
            if (object.Equals(attributes[ThirdPartyDataAttributes.Type], ClassIds.Get(typeof(InitialReturnData))))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
