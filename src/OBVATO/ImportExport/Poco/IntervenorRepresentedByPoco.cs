/*
 * Ties a representing actor to the role it acts in.
 */
namespace OBVATO.ImportExport.Poco
{
	public class IntervenorRepresentedByPoco
	{
		public string Role { get; set; }
		public ActorPoco Person { get; set; }
	}
}
