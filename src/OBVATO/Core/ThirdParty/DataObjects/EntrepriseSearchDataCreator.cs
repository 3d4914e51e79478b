/*
 * Supplies EntrepriseSearchData objects to ThirdPartyDataCreator. After Register adds this
 * instance to the factory's DerivedCreators list, CanCreate reports whether the attributes' Type
 * matches the class id of EntrepriseSearchData, and Create builds a new instance from those
 * attributes and the context.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class EntrepriseSearchDataCreator : IDerivedBusinessObjectCreator<ThirdPartyData>, IRegister
    {
        #region Implementation du IDerivedBusinessObjectCreator
        public ThirdPartyData Create(JCAttributeCollection attributes, Context context)
        {
            return new EntrepriseSearchData(attributes, context);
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
            // object.Equals compares the values through the stored object's Equals, not by
            // reference, and gives false when only one side is null.
            if (object.Equals(attributes[ThirdPartyDataAttributes.Type], ClassIds.Get(typeof(EntrepriseSearchData))))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
