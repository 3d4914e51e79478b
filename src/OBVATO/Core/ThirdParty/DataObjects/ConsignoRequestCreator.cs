/*
 * Builds ConsignoRequest objects for ThirdPartyDataCreator. Register puts this instance into the
 * factory's DerivedCreators list. CanCreate accepts attributes whose Type equals the class id of
 * ConsignoRequest, and Create then builds the request from those attributes and the given context.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class ConsignoRequestCreator : IDerivedBusinessObjectCreator<ThirdPartyData>, IRegister
    {
        #region Implementation du IDerivedBusinessObjectCreator
        public ThirdPartyData Create(JCAttributeCollection attributes, Context context)
        {
            return new ConsignoRequest(attributes, context);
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
            // Comparing through object.Equals matches equal values held in different objects, and
            // a null Type attribute gives false unless the class id is null too.
            if (object.Equals(attributes[ThirdPartyDataAttributes.Type], ClassIds.Get(typeof(ConsignoRequest))))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
