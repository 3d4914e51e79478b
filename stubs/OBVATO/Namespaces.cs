// Stand-ins compiled into the OBVATO assembly (see OBVATO/OBVATO.csproj): outside libraries' namespaces that
// files of the program import (using) but from which they use no type. An import of a namespace that nothing
// declares does not compile, and an empty namespace exists only in the compilation that declares it, so each
// is declared here, empty.

// Stimulsoft reporting (stubs/Stimulsoft.Report holds the types the program uses)
namespace Stimulsoft.Base.Context { }
namespace Stimulsoft.Base.ServiceContracts.Setting { }
namespace Stimulsoft.Pdf { }
namespace Stimulsoft.Pdf.Security { }
namespace Stimulsoft.Report.Blocks { }
namespace Stimulsoft.Report.Blocks.Headers { }

// AWSoft PDF, WPF Toolkit charting, Infragistics grids, Windows API Code Pack, EWS autodiscover
namespace AWSoft.EPDF.Core.IO { }
namespace System.Windows.Controls.DataVisualization { }
namespace System.Windows.Controls.DataVisualization.Charting { }
namespace Infragistics.Collections { }
namespace Infragistics.Controls.Grids { }
namespace Microsoft.WindowsAPICodePack.Shell { }
namespace Microsoft.Exchange.WebServices.Autodiscover { }

// Other vendors' libraries: no file of the program declares or uses a type of these
namespace Dalvirel.Common.Reporting.Go { }
namespace Dalvirel.Common.Writers.Excel { }
namespace Dalvirel.JBusinessClient { }
namespace ezLivre.DataAccess { }
namespace ezLivre.DataObjects { }
namespace FenvaRia.Core.Classification { }
namespace GddModel { }
namespace Gollos { }
namespace Jmr.Core.DaoFramework { }
