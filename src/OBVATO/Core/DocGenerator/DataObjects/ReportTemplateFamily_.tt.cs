using OBVATO.Core.BusinessObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/ReportTemplateFamily.tt SourceHash:98b13712dfb2b600c16ab8be07b076ee Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ReportTemplateFamilyAttributes
	{
		/// <summary>
		/// The family system id is kept apart from the record's own key.
		/// </summary>
		SystemId = 0, //SystemId
		
		Name = 1, //Name
		
		Description = 2, //Description
	}
}
