// Namespaces of the SYRANOR and REQ parts that files of the program import (using) and that hold
// none of the program's types: each is declared here, empty, so that those using directives resolve.
namespace OBVATO.SYRANOR.Access.Lists { }
namespace OBVATO.SYRANOR.BLL.SYRANORBuilders.GLAndActivity { }
namespace OBVATO.SYRANOR.BusinessObjects { }
namespace OBVATO.SYRANOR.BusinessTools { }
namespace OBVATO.SYRANOR.DataObjects { }
namespace OBVATO.SYRANOR.Main { }
namespace OBVATO.SYRANOR.PanghuAdapter.BTools { }
namespace OBVATO.SYRANOR.Resources { }
