// Namespaces under OBVATO.DataImporter that other parts import (using) and that hold none of the
// program's types: each is declared here, empty, so that those using directives resolve.
namespace OBVATO.DataImporter.Rules { }
namespace OBVATO.DataImporter.UI { }
