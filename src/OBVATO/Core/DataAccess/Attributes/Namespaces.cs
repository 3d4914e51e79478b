// Namespaces of the data access and storage that files of the program import (using) but in which
// no type of the program is declared: an import of a namespace that nothing declares does not
// compile, so each is declared here, empty.
namespace OBVATO.Core.DataAccess.Attributes { }
namespace OBVATO.Core.DataAccess.DataTableExtensions { }
namespace OBVATO.Core.DataAccess.DbInterface { }
namespace OBVATO.Core.DataAccess.Exceptions { }
namespace OBVATO.Core.DataAccess.Interface { }
namespace OBVATO.Core.DataAccess.JCRP { }
namespace OBVATO.Core.DataAccess.Providers { }
namespace OBVATO.Core.DataAccess.SQL.Postgre { }
namespace OBVATO.Core.Database { }
namespace OBVATO.Core.Storage.Parameters { }
