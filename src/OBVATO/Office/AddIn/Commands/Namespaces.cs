// The add-in namespaces that files of the Office add-ins import (using) and that hold none of the program's
// types: an import of a namespace that no file declares does not compile, so each is declared here, empty.
namespace OBVATO.Office.Addin.Commands { }
namespace OBVATO.Office.Addin.PowerPoint.Wizard { }
namespace OBVATO.Office.Addin.PropertyAdapters { }
namespace OBVATO.Office.Addin.Services { }
namespace OBVATO.Office.Addin.Utils { }
namespace OBVATO.Office.AddIn.Outlook.Web.Ribbon { }
