using System.Data.SqlTypes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty.DataAccess;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.ThirdParty.DataObjects
{
	/// <summary>
	/// Implicit values from 0; keep the member order stable.
	/// </summary>
	public enum SYRANORIncorporationAttributes
	{
		ActorId,
		IncorporationData,
		CreatedToSYRANOR,
		IncorporationSended,
		RefNumber,
		State,
		Provincial,
		UserId,
		MatterId
	}

	/// <summary>
	/// Member order differs from SYRANORIncorporationAttributes, so the same name maps to different
	/// numbers.
	/// </summary>
	public enum RENBEDORIncorporationAttributes
	{
		ActorId, 
		IncorporationData,
		SentRENBEDOR,
		UserId,
		MatterId,
		State,
		RefNumber,
	}
}
