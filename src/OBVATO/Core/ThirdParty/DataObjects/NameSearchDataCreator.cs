/*
 * Makes NameSearchData objects for the ThirdPartyDataCreator factory. Register adds this instance
 * to the factory's DerivedCreators list. CanCreate tests the attributes' Type value against the
 * class id of NameSearchData, and Create builds a new instance from those attributes and the given
 * context.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class NameSearchDataCreator : IDerivedBusinessObjectCreator<ThirdPartyData>, IRegister
    {
        #region Implementation du IDerivedBusinessObjectCreator
        public ThirdPartyData Create(JCAttributeCollection attributes, Context context)
        {
            return new NameSearchData(attributes, context);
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
            // object.Equals uses the stored value's Equals instead of reference identity and
            // returns false when only one side is null.
            if (object.Equals(attributes[ThirdPartyDataAttributes.Type], ClassIds.Get(typeof(NameSearchData))))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
