using OBVATO.Core.BusinessObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/ExcelTemplate.tt SourceHash:fdab9b98a5b86a8a3396e17d713d9329 Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ExcelTemplateAttributes
	{
		/// <summary>
		/// The attribute order must keep matching the record's field indexes.
		/// </summary>
		Name = 0, //Name
		
		Description = 1, //Description
		
		DataType = 2, //DataType
		
		FilePath = 3, //FilePath
	}
}
