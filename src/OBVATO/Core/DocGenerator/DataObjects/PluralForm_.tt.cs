using OBVATO.Core.BusinessObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DocGenerator.DataObjects
{
	// version:1.1.0013.0010 p:1.00 SourceFileToolbox:DocGeneratorToolbox/DataObjects/PluralForm.tt SourceHash:b1e42c683de13e337cced47de05ba91b Refactoring:OK[tt 1.01]TypesOK[cs 1.00]Namespace:OK[Toolbox]Functions:OK[1.21]Attributes:OK[3.00]Comments:OK[2.00]BlankLines:OK[0.00] Usings:OK[2.02]Delimit:OK[1.11][4.01] 
  
	//DataObject_00_Enum
	//definition des attributs des DataObjectBase et derivés.
	public enum PluralFormAttributes
	{
		/// <summary>
		/// The four gender and number forms of a word, with ExtraKey after them.
		/// </summary>
		MasculineSingular = 0, //MasculineSingular
		
		FeminineSingular = 1, //FeminineSingular
		
		MasculinePlural = 2, //MasculinePlural
		
		FemininePlural = 3, //FemininePlural
		
		ExtraKey = 4, //ExtraKey
	}
}
