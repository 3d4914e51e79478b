/*
 * Declares a range filter over a comparable value type, with an entity and a SetHasMatches step
 * over result collections. The struct constraint is what allows Min and Max to be Nullable<T>.
 */
using OBVATO.Core.DataAccess;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.Filter
{
	public interface IDateRangeFilter<T> where T : struct, IComparable 
	{
		Nullable<T> Min { get; set; }
		Nullable<T> Max { get; set; }

		Enum Entity { get; }

		void SetHasMatches(List<JCAttributeCollection> results);
	}
}
