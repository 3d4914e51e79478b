using OBVATO.Core.BusinessObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/IndexedContent.tt SourceHash:73c9fce22f824cab0148f9bb82f25a36 Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum IndexedContentAttributes
	{
		/// <summary>
		/// ElemType sits where ContentBase has ContentType, and the numbering differs from
		/// ContentBase.
		/// </summary>
		Name = 0, //Name
		
		Description = 1, //Description
		
		ElemType = 2, //ElemType
		
		Library = 3, //Library
		
		LicenceCode = 4, //LicenceCode
		
		IsInactive = 5, //IsInactive
		
		/// <summary>
		/// The classification id attributes come last, after the base fields.
		/// </summary>
		ClassificationDefIds = 6, //ClassificationDefIds
		
		ClassificationItemIds = 7, //ClassificationItemIds
	}
	
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum IndexedExcelTemplateAttributes
	{
		/// <summary>
		/// The first four match ExcelTemplateAttributes, and the classification ids follow at 4 and
		/// 5.
		/// </summary>
		Name = 0, //Name
		
		Description = 1, //Description
		
		DataType = 2, //DataType
		
		FilePath = 3, //FilePath
		
		ClassificationDefIds = 4, //ClassificationDefIds
		
		ClassificationItemIds = 5, //ClassificationItemIds
	}
}
