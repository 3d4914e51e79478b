// The namespaces that some files of OBVATO.Core import (using) and that hold none of the
// program's types: an import of a namespace that no file declares does not compile, so each is declared
// here, empty. Left out: names that would hide a type or namespace that other code uses by its simple
// name (OBVATO.Logging, OBVATO.Core.Directory, OBVATO.Core.MultiEntities.Filter, OBVATO.ImportExport.CsvUtils):
// the files that import those drop the import instead. The last two names are the targets of
// unused aliases of BTEntity.JurisZone.cs.
namespace OBVATO.HubManagement.Service { }
namespace OBVATO.HubManagement.Tools { }
namespace OBVATO.WebApi.Common.DataAnnotations { }
namespace OBVATO.WebApi.Client.LicensingServer { }
namespace OBVATO.WebApi.DataContracts.Data.ClientScriptRunner { }
namespace OBVATO.Dll.Interface { }
namespace OBVATO.Types.StateMachine { }
namespace OBVATO.Globalization { }
namespace OBVATO.ImportExport.Interface { }
namespace OBVATO.ImportExport.ImportDataIntegration { }
namespace OBVATO.Core.DataObjects.Helpers { }
namespace OBVATO.Expressions.Elements.Property { }
namespace OBVATO.Core.Storage.Command.ExecuteSqlFile { }
