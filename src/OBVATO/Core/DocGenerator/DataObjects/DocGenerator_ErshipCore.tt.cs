/*
 * Numbers the document generator's entity kinds in three separate enumerations. It also gives the
 * attribute ordinals of object text values and document templates. Each member's value is written
 * out, so the numbers stay fixed whatever the order of declaration.
 */
using OBVATO.Core.BusinessObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Licensing.BusinessObjects;
using OBVATO.Licensing.BusinessTools;
using OBVATO.Licensing.DataObjects.Core;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.Resources;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/DocGenerator_ErshipCore.tt SourceHash:35c7ce96b0f94681bb61e3675f473fd6 Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	public enum DocGeneratorEntity
	{
		/// <summary>
		/// Values run without gaps from 0 to 16. ReportTemplate is 14 here but 3 in
		/// DocGeneratorEntity2, so a stored number means something only together with its
		/// enumeration.
		/// </summary>
		Keyword = 0,
		KeywordLink = 1,
		PluralForm = 2,
		ContentBase = 3,
		ContentDoc = 4,
		ContentText = 5,
		ContentGroup = 6,
		ContentPaper = 7,
		ContentTemplate = 8,
		ContentChain = 9,
		ContentParts = 10,
		RepeaterParam = 11,
		ObjectTextValue = 12,
		ContentEmail = 13,
		ReportTemplate = 14,
		ExcelTemplate = 15,
		ExternalReportData = 16,
	}

	public enum DocGeneratorEntity2
	{
		ReportTemplateAccess = 0,
		ReportTemplateLink = 1,
		ReportTemplateFamily = 2,
		ReportTemplate = 3,
	}

	public enum DocGeneratorIndexedEntity
	{
		/// <summary>
		/// Content and ExcelTemplate number the indexed kinds from 0. ExcelTemplate is 1 here and
		/// 15 in DocGeneratorEntity, so the two sets must not be mixed.
		/// </summary>
		Content = 0,
		ExcelTemplate = 1,
	}

	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ObjectTextValueAttributes
	{
		/// <summary>
		/// Attribute ordinals start at 0 in declaration order, matching the pattern of the other
		/// attribute enumerations.
		/// </summary>
		ContentId = 0, //ContentId
		
		ObjectClassId = 1, //ObjectClassId
		
		ObjectId = 2, //ObjectId
		
		ObjectValue = 3, //ObjectValue
	}
	
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum DocTemplateAttributes
	{
		Name = 0, //Name
		
		Description = 1, //Description
		
		ContentGroupId = 2, //ContentGroupId
	}
}
