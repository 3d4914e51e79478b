/*
 * Names the template guide report columns: whether it has a guide, and the name.
 */
namespace OBVATO.Core.DataObjects
{
	public enum TemplateGuideReportAttributes
	{
		HasGuide,
		Name
	}
}
