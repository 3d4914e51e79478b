// Namespaces that files of the first commit import (using) and that hold no type any of them uses:
// each is declared here, empty, so that those using directives resolve. A type that is later found
// to belong to one of them goes into its own file, in that namespace, as usual.
namespace OBVATO.Classes.AssertOrAssume { }
namespace OBVATO.Classes.AssertOrAssume.Templates { }
namespace OBVATO.Classes.BotInterface { }
namespace OBVATO.Classes.Buffer { }
namespace OBVATO.Classes.Classes { }
namespace OBVATO.Classes.CloseEvents { }
namespace OBVATO.Classes.Constants { }
namespace OBVATO.Classes.DTO { }
namespace OBVATO.Classes.EmailClasses { }
namespace OBVATO.Classes.Extensions { }
namespace OBVATO.Classes.Formating { }
namespace OBVATO.Classes.Helpers { }
namespace OBVATO.Classes.Logging { }
namespace OBVATO.Classes.Logic { }
namespace OBVATO.Classes.Objects { }
namespace OBVATO.Classes.ObjectsBase { }
namespace OBVATO.Classes.PDF { }
namespace OBVATO.Classes.Progress { }
namespace OBVATO.Classes.Protocol.Interfaces { }
namespace OBVATO.Classes.Reflection { }
namespace OBVATO.Classes.SearchCriterias { }
namespace OBVATO.Classes.ValriRio.Documents.Events { }
namespace OBVATO.Classes.Workflow.DataObjects { }
namespace OBVATO.DataContracts.ImportExport.Core.Version100.DataAccess.Data { }
