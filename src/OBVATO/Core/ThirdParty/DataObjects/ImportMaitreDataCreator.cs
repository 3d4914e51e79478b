/*
 * Provides ImportMaitreData objects to ThirdPartyDataCreator. Register adds this creator to the
 * factory's DerivedCreators list. CanCreate matches the attributes' Type value against the class
 * id of ImportMaitreData, and Create builds the object from the attributes and the context.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class ImportMaitreDataCreator : IDerivedBusinessObjectCreator<ThirdPartyData>, IRegister
    {
        #region Implementation du IDerivedBusinessObjectCreator
        public ThirdPartyData Create(JCAttributeCollection attributes, Context context)
        {
            return new ImportMaitreData(attributes, context);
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
            // A null Type attribute gives false unless the class id is also null; otherwise the
            // stored value's Equals decides.
            if (object.Equals(attributes[ThirdPartyDataAttributes.Type], ClassIds.Get(typeof(ImportMaitreData))))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
