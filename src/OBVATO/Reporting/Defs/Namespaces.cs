// Namespaces under OBVATO.Reporting that other parts import (using) and that hold none of the
// program's types: each is declared here, empty, so that those using directives resolve.
namespace OBVATO.Reporting.Defs { }
namespace OBVATO.Reporting.Reports { }
namespace OBVATO.Reporting.PluginFileInformation { }
namespace OBVATO.Reporting.Model.Classes { }
namespace OBVATO.Reporting.UI.Utility { }
namespace OBVATO.Reporting.Builder.General.ColParameters { }
