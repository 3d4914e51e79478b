// The CRM namespaces that other files import (using) and that hold none of the
// program's types: an import of a namespace that no file declares does not compile, so each is
// declared here, empty.
namespace OBVATO.CRM.Model { }
