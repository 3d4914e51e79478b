/*
 * Extends the matter aging row with a payor. The given Actor is wrapped in an RpActor at
 * construction and exposed through flat read-only Actor properties.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
	public class RpARMatterPayorAgingItem: RpARMatterAgingItem
    #region Constructors

	{
		public RpARMatterPayorAgingItem(Matter matter, Actor payor) : base(matter)
		{
			Actor = new RpActor(payor);
		}
		#endregion

		#region Actor

		internal RpActor Actor { get; set; }
		public int ActorId
		{
			get { return Actor.Id; }
		}
		
		public string ActorFullName
		{
			get { return Actor.FullName; }
		}
		
		public string ActorInitial
		{
			get { return Actor.Initial; }
		}
		#endregion
	}
}
