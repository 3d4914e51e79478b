/*
 * Pairs a classification name with an item string; nothing is validated.
 */
namespace OBVATO.ImportExport.Poco
{
	public class ClassificationPoco
	{
		public string Name { get; set; }
		public string Item { get; set; }
	}
}
