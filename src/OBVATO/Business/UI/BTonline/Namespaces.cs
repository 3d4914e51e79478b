// The namespaces under OBVATO.Business.UI that files of the program import (using) and that hold none of the
// program's types: an import of a namespace that no file declares does not compile, so each is declared
// here, empty. Namespaces whose last name is also a type's name are left out (they would hide the type).
namespace OBVATO.Business.UI.BTonline { }
namespace OBVATO.Business.UI.BusinessReport.ES { }
namespace OBVATO.Business.UI.Converters { }
namespace OBVATO.Business.UI.FinanceEdit { }
// Imported by LedgerHelper beside OBVATO.Business.UI; no type of the program is in them.
namespace OBVATO.Business.Retriever { }
namespace OBVATO.Business.Retriever.Criteria { }
namespace JCBusinessClientUI.Strings { }
