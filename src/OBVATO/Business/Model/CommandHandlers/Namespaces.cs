// The namespaces under OBVATO.Business.Model that files of the program import (using) and that hold none of the
// program's types: an import of a namespace that no file declares does not compile, so each is declared
// here, empty. Namespaces whose last name is also a type's name are left out (they would hide the type).
namespace OBVATO.Business.Model.CommandHandlers { }
namespace OBVATO.Business.Model.Component { }
namespace OBVATO.Business.Model.Enumerators { }
namespace OBVATO.Business.Model.Enums { }
namespace OBVATO.Business.Model.FirmAccounting { }
namespace OBVATO.Business.Model.Forms.Metro { }
namespace OBVATO.Business.Model.Ledger { }
namespace OBVATO.Business.Model.Lookups { }
namespace OBVATO.Business.Model.Lookups.SYRANOR { }
namespace OBVATO.Business.Model.MatterFields { }
namespace OBVATO.Business.Model.Pdf { }
namespace OBVATO.Business.Model.Publication { }
namespace OBVATO.Business.Model.Reporting { }
namespace OBVATO.Business.Model.Timesheet { }
namespace OBVATO.Business.Model.Validation { }
namespace OBVATO.Business.Model.ValidationManagers { }
namespace OBVATO.Business.Model.ValriRio { }
