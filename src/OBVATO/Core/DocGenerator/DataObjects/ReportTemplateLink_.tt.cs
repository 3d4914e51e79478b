using OBVATO.Core.BusinessObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Licensing.BusinessObjects;
using OBVATO.Licensing.BusinessTools;
using OBVATO.Licensing.DataObjects.Core;
using OBVATO.Core.DocGenerator.DataObjects;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/ReportTemplateLink.tt SourceHash:ff65e5198ea40e992d3d321b4c29b39a Refactoring:OK[tt 1.01]TypesOK[cs 1.01]Namespace:OK[Toolbox]Functions:OK[1.41]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ReportTemplateLinkAttributes
	{
		/// <summary>
		/// A link holds one user's saved parameters for one report.
		/// </summary>
		UserId = 0, //UserId
		
		ReportId = 1, //ReportId
		
		/// <summary>
		/// The saved report parameters are kept as a single value.
		/// </summary>
		ReportLinkParams = 2, //ReportLinkParams
		
		Name = 3, //Name
		
		Description = 4, //Description
	}
}
