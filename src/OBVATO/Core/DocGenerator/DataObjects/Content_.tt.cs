using OBVATO.Core.BusinessObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.Resources;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/Content.tt SourceHash:5bea30ef3ca026f7ce6d43120b4e0156 Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ContentPartsAttributes
	{
		/// <summary>
		/// These values are ordinal attribute indexes, so renumbering changes which field is read
		/// or written.
		/// </summary>
		ParentId = 0, //ParentId
		
		ContentId = 1, //ContentId
		
		Position = 2, //Position
	}
	
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ContentBaseAttributes
	{
		/// <summary>
		/// The order follows the record's fields, and a new attribute takes the next free number.
		/// </summary>
		Name = 0, //Name
		
		Description = 1, //Description
		
		ContentType = 2, //ContentType
		
		Library = 3, //Library
		
		Version = 4, //Version
		
		TutorialHelpId = 5, //TutorialHelpId
		
		LicenceCode = 6, //LicenceCode
		
		IsInactive = 7, //IsInactive
		
		UniqueGuid = 8, //UniqueGuid
	}
	
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ContentDocAttributes
	{
		/// <summary>
		/// Numbering starts again at 0 in each attribute enum and does not run on from ContentBase.
		/// </summary>
		DocPath = 0, //DocPath
		
		IsRepeat = 1, //IsRepeat
	}
	
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ContentTextAttributes
	{
		/// <summary>
		/// The values are indexes within the text record only.
		/// </summary>
		Text = 0, //Text
		
		NoConfirmation = 1, //NoConfirmation
	}
	
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ContentPaperAttributes
	{
		/// <summary>
		/// The single attribute sits at index 0.
		/// </summary>
		PaperPath = 0, //PaperPath
	}
	
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ContentTemplateAttributes
	{
		/// <summary>
		/// PaperId ties a template record to its paper record.
		/// </summary>
		PaperId = 0, //PaperId
		
		TemplatePath = 1, //TemplatePath
		
		UserImported = 2, //UserImported
	}
	
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum ContentEmailAttributes
	{
		/// <summary>
		/// The values are indexes within the email record only.
		/// </summary>
		EmailText = 0, //EmailText
		
		EmailSubject = 1, //EmailSubject
	}

	public enum ContentType
	{
		/// <summary>
		/// Each value has a localized label resource, so a new kind needs a new resource key too.
		/// </summary>
		[LocalizableDescription("ContentTypeDoc", typeof(JCDocGeneratorStrings))]
		Doc = 0,

		[LocalizableDescription("ContentTypeText", typeof(JCDocGeneratorStrings))]
		Text = 1,

		[LocalizableDescription("ContentTypeGroup", typeof(JCDocGeneratorStrings))]
		Group = 2,

		[LocalizableDescription("ContentTypePaper", typeof(JCDocGeneratorStrings))]
		Paper = 3,

		[LocalizableDescription("ContentTypeTemplate", typeof(JCDocGeneratorStrings))]
		Template = 4,

		[LocalizableDescription("ContentTypeChain", typeof(JCDocGeneratorStrings))]
		Chain = 5,

		[LocalizableDescription("ContentTypeEmail", typeof(JCDocGeneratorStrings))]
		Email = 6,
	}
}
