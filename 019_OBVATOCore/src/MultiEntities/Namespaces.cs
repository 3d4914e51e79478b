// The namespaces outside OBVATO.Core that files of part 019 import (using) and that hold none of the
// program's types: an import of a namespace that no file declares does not compile, so each is declared
// here, empty. Left out: names that would hide another namespace used by its simple name (Logging,
// Types, Globalization, Directory, Filter).
namespace OBVATO.HubManagement.Service { }
namespace OBVATO.HubManagement.Tools { }
namespace OBVATO.WebApi.Common.DataAnnotations { }
namespace OBVATO.WebApi.Client.LicensingServer { }
namespace OBVATO.WebApi.DataContracts.Data.ClientScriptRunner { }
namespace OBVATO.Dll.Interface { }
