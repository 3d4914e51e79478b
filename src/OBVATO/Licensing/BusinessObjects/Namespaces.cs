// The licensing namespaces that files of the program import (using) and that hold none of the program's
// types: an import of a namespace that no file declares does not compile, so each is declared here, empty.
namespace OBVATO.Licensing.BusinessObjects { }
namespace OBVATO.Licensing.BusinessTools { }
namespace OBVATO.Licensing.DataObjects.Core { }
namespace OBVATO.Licensing.Management { }
namespace OBVATO.Licensing.Management.DataObjects { }
namespace OBVATO.Licensing.Modules { }
namespace OBVATO.Licensing.Web { }
namespace OBVATO.Libs.Licensing { }
namespace OBVATO.Core.Licensing.LicenseObjects { }
