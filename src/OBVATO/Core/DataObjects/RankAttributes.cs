/*
 * Names the single Rank attribute, which may be left null.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum RankAttributes
	{
		// optional -> null
		Rank,
	}
}
