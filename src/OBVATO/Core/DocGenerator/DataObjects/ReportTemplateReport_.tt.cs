using OBVATO.Core.BusinessObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/ReportTemplateReport.tt SourceHash:f8978add0fa452e7262a512b072658ee Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ReportTemplateReportAttributes
	{
		/// <summary>
		/// BuildCriteria searches Name and Description, so those values must keep matching their
		/// fields.
		/// </summary>
		Name = 0, //Name
		
		ClassId = 1, //ClassId
		
		Description = 2, //Description
		
		LibraryName = 3, //LibraryName
		
		Filename = 4, //Filename
		
		SystemId = 5, //SystemId
		
		IsInactive = 6, //IsInactive
		
		Version = 7, //Version
		
		FamilySystemId = 8, //FamilySystemId
		
		FamilyName = 9, //FamilyName
		
		/// <summary>
		/// Deleted is the last index.
		/// </summary>
		Deleted = 10, //Deleted
	}
}
