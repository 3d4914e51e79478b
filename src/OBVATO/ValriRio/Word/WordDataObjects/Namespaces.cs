// The namespaces under OBVATO.ValriRio.Word that files of the program import (using) and that hold none of the
// program's types: an import of a namespace that no file declares does not compile, so each is declared here, empty.
namespace OBVATO.ValriRio.Word.WordDataObjects { }
