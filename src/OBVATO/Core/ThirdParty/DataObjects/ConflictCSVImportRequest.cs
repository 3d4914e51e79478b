/*
 * Adds no members to ThirdPartyData; the constructors only forward an internal id or attribute
 * collection and an optional context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class ConflictCSVImportRequest : ThirdPartyData
    {
        /// <summary>
        /// Chains to the id constructor with id 0.
        /// </summary>
        public ConflictCSVImportRequest(Context context = null) : this(0, context) { }
        public ConflictCSVImportRequest(int internalId, Context context = null) : base(internalId, context) { }
        public ConflictCSVImportRequest(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }
    }
}
