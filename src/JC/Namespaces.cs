// Namespaces that files of the AlvoBex client import (using) and that hold none of the program's types:
// each is declared here, empty, so that those using directives resolve.
namespace JC { }
namespace AlvoBex.Business { }
namespace AlvoBex.Utilities { }
namespace AlvoBex.Client.Security { }
