using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum ShareAccountAttributes
	{
		/// <summary>
		/// ShareholderId is obsolete. New code uses CorpoActorId.
		/// </summary>
		[Obsolete("Use CorpoActorId instead.")]
		ShareholderId,
		ShareCategoryId,
		CorpoActorId,

		// Other names callers give the same values.
		CategoryId = ShareCategoryId,
		Category = ShareCategoryId,
		Actor = CorpoActorId,
	}
}
