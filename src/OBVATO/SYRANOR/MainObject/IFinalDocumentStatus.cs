/*
 * Contract for objects that expose a list of final documents together with an integer status.
 */
using System.Collections.Generic;

namespace OBVATO.SYRANOR.MainObject;

public interface IFinalDocumentStatus
{
	List<JCCRACFinalDocument> FinalDocument { get; set; }

	int Status { get; set; }
}
