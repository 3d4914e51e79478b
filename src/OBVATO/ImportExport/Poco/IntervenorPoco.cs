/*
 * Ties an actor to a role, with representatives that stay null until assigned.
 */
using System.Collections.Generic;

namespace OBVATO.ImportExport.Poco
{
	public class IntervenorPoco
	{
		public string Role { get; set; }
		public ActorPoco Person { get; set; }
		public List<IntervenorRepresentedByPoco> RepresentedBy { get; set; }
	}
}
