using OBVATO.Core.BusinessObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/RepeaterParam.tt SourceHash:1aacf485f312ddbb0ef793e098b4002f Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum RepeaterParamAttributes
	{
		/// <summary>
		/// Each repeater parameter belongs to the doc given by DocId.
		/// </summary>
		DocId = 0, //DocId
		
		RepeatType = 1, //RepeatType
		
		RepeatFormat = 2, //RepeatFormat
		
		TableColumn = 3, //TableColumn
	}
}
