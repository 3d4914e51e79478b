// Namespaces that files of the conflict parts import (using) and that hold none of the program's types:
// each is declared here, empty, so that those using directives resolve.
namespace OBVATO.ConflictModule.Extensions { }
