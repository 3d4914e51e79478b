// Namespaces of the RENBEDOR part that files of the program import (using) and that hold none of
// the program's types: each is declared here, empty, so that those using directives resolve.
// Left out: OBVATO.RENBEDOR.Core and OBVATO.RENBEDOR.Classes, which would hide OBVATO.Core and
// OBVATO.Classes from the code of OBVATO.RENBEDOR that writes them partly qualified.
namespace OBVATO.RENBEDOR.BusinessTool.Rules { }
namespace OBVATO.RENBEDOR.Client { }
namespace OBVATO.RENBEDOR.DataObjects { }
namespace OBVATO.RENBEDOR.Exceptions { }
namespace OBVATO.RENBEDOR.Extensions { }
namespace OBVATO.RENBEDOR.UI { }
