// Namespaces that files of the Jaltetro transfer import (using) and that hold none of the program's
// types: each is declared here, empty, so that those using directives resolve.
namespace OBVATO.Enums { }
namespace OBVATO.Enums.DataObjects { }
namespace OBVATO.Jaltetro.JuridocCatalog { }
