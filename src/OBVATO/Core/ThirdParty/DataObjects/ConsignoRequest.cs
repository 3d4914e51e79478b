/*
 * Third-party data for a signing request whose only own field is an optional matter id, kept in
 * the attribute collection rather than in a metadata payload.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class ConsignoRequest : ThirdPartyData
	{

		public ConsignoRequest(Context context = null) : this(0, context)
		{
		}


		public ConsignoRequest(int internalId, Context context = null) : base(internalId, context)
		{
		}

		public ConsignoRequest(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
		{
		}

		/// <summary>
		/// The matter whose documents are signed; null when none.
		/// </summary>
		public int? MatterId
		{
			// The stored attribute is converted to a nullable int on every read.
			get { return Attributes[ThirdPartyDataAttributes.MatterId].CastTo<int?>(); }
			// The property name is passed along with the value so the base class can tie the
			// change to MatterId.
			set { SetNullableAttribute(ThirdPartyDataAttributes.MatterId, value, nameof(MatterId)); }
		}
	}
}
