using OBVATO.Core.BusinessObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/ExternalReportData.tt SourceHash:02ea81e7689f81c8f4a1f9ec35d04962 Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ExternalReportDataAttributes
	{
		/// <summary>
		/// Holds saved report data keyed by report template, stored when output is Database.
		/// </summary>
		ReportTemplateId = 0, //ReportTemplateId
		
		ReportData = 1, //ReportData
		
		UserFilter = 2, //UserFilter
	}
}
