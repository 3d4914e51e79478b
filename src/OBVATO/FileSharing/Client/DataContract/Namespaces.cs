// Namespaces that files import (using) from the file sharing part and that hold none of the program's
// types: each is declared here, empty, so that those using directives resolve.
namespace OBVATO.FileSharing.Client.DataContract { }
