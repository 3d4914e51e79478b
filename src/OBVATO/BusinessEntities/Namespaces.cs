// Namespaces that files of the ImportExport part import (using) and that hold none of the program's
// types: each is declared here, empty, so that those using directives resolve.
namespace OBVATO.BusinessEntities { }
namespace OBVATO.BusinessEntities.Fees { }
namespace OBVATO.BusinessEntities.Ledger { }
namespace OBVATO.BusinessEntities.Management { }
namespace OBVATO.DataContracts.DataObjects { }
namespace OBVATO.DataContracts.Errors { }
namespace OBVATO.ImportExport.Interop { }
