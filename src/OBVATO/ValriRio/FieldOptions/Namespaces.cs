// Namespaces that files of the ValriRio parts import (using, or an alias) and that hold none of the
// program's types: each is declared here, empty, so that those directives resolve.
namespace OBVATO.ValriRio.FieldOptions { }
namespace OBVATO.ValriRio.Fields.Objects { }
namespace OBVATO.Core.DataObjects.JurisDocuments { }
