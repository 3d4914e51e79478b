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
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/ReportTemplateAccess.tt SourceHash:1c10cb491443c844c01f97e6802026ca Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ReportTemplateAccessAttributes
	{
		/// <summary>
		/// The object class and object id together name the template, and UserId is the user the
		/// visibility applies to.
		/// </summary>
		ObjectId = 0, //ObjectId
		
		ObjectClassId = 1, //ObjectClassId
		
		UserId = 2, //UserId
		
		IsVisible = 3, //IsVisible
	}
}
