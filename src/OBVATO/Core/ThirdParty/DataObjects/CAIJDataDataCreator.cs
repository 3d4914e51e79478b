/*
 * Builds CAIJData objects for the ThirdPartyDataCreator factory. Register adds this instance to
 * that factory's DerivedCreators list, CanCreate tests whether the attributes' Type value matches
 * the class id of CAIJData, and Create wraps the same attributes and context in a new CAIJData.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class CAIJDataDataCreator : IDerivedBusinessObjectCreator<ThirdPartyData>, IRegister
    {
        #region Implementation du IDerivedBusinessObjectCreator
        public ThirdPartyData Create(JCAttributeCollection attributes, Context context)
        {
            return new CAIJData(attributes, context);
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
            // object.Equals uses the stored value's own Equals rather than reference identity, and
            // gives false when exactly one side is null.
            if (object.Equals(attributes[ThirdPartyDataAttributes.Type], ClassIds.Get(typeof(CAIJData))))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
