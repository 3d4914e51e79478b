/*
 * Lets ThirdPartyDataCreator build IncorporationData. Register adds this creator to the
 * singleton's derived creators. CanCreate tests whether a row's stored type equals
 * IncorporationData's class id, and Create wraps the attributes and the context in a new
 * IncorporationData.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Factory for IncorporationData, chosen when the stored type attribute equals its class id.
    /// </summary>
    public class IncorporationDataCreator : IDerivedBusinessObjectCreator<ThirdPartyData>, IRegister
    {
        #region Implementation du IDerivedBusinessObjectCreator
        public ThirdPartyData Create(JCAttributeCollection attributes, Context context)
        {
            return new IncorporationData(attributes, context);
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
            // object.Equals compares without dereferencing, so a missing type value causes no
            // exception.
            return object.Equals(attributes[ThirdPartyDataAttributes.Type], ClassIds.Get(typeof(IncorporationData)));
        }
        #endregion
    }
}
