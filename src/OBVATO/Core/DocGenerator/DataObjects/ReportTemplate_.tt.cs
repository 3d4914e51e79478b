using OBVATO.Core.BusinessObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/ReportTemplate.tt SourceHash:ace1768dea7000c16b8c82aa47b401e1 Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ReportTemplateAttributes
	{
		/// <summary>
		/// The indexes differ from ReportTemplateReportAttributes, so never cast between the two.
		/// </summary>
		Name = 0, //Name
		
		LibraryName = 1, //LibraryName
		
		SystemId = 2, //SystemId
		
		Filename = 3, //Filename
		
		Version = 4, //Version
		
		IsInactive = 5, //IsInactive
		
		ViewSystemId = 6, //ViewSystemId
		
		CustomParams = 7, //CustomParams
		
		ExportWord = 8, //ExportWord
		
		ExportExcel = 9, //ExportExcel
		
		MaxCount = 10, //MaxCount
		
		/// <summary>
		/// FamilySystemId comes before Description here but after it in the report view.
		/// </summary>
		FamilySystemId = 11, //FamilySystemId
		
		Description = 12, //Description
		
		Type = 13, //Type

		// The name InitializeEntityModel (OBVATO.Business.Model) gives the system id of the report a template belongs to (e.g. 206, the check card).
		ParentId = SystemId,
	}
}
