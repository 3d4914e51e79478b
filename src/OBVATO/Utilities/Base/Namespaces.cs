// Namespaces that files of the first commit import (using) and that hold no type any of them uses:
// each is declared here, empty, so that those using directives resolve. A type that is later found
// to belong to one of them goes into its own file, in that namespace, as usual.
// Left out on purpose: names that would hide a type of the same simple name for the code of the
// OBVATO.Utilities namespaces (Logger, Log, Exception, File, Thread, Text, Action, Enum,
// Extensions.System): their few using lines were dropped from the files instead.
namespace OBVATO.Utilities.Base { }
namespace OBVATO.Utilities.BusinessObjects { }
namespace OBVATO.Utilities.BusinessTools { }
namespace OBVATO.Utilities.Cache { }
namespace OBVATO.Utilities.Caching { }
namespace OBVATO.Utilities.Collection { }
namespace OBVATO.Utilities.Collections { }
namespace OBVATO.Utilities.Commands { }
namespace OBVATO.Utilities.Common { }
namespace OBVATO.Utilities.CommonModels { }
namespace OBVATO.Utilities.Compare { }
namespace OBVATO.Utilities.Compatibility { }
namespace OBVATO.Utilities.Configuration { }
namespace OBVATO.Utilities.Conversion { }
namespace OBVATO.Utilities.Converters { }
namespace OBVATO.Utilities.Crud { }
namespace OBVATO.Utilities.DB { }
namespace OBVATO.Utilities.DBDriver { }
namespace OBVATO.Utilities.Data { }
namespace OBVATO.Utilities.DataAccess { }
namespace OBVATO.Utilities.DataBaseTools { }
namespace OBVATO.Utilities.DataSource { }
namespace OBVATO.Utilities.DateTimeUtil { }
namespace OBVATO.Utilities.Diagnostics { }
namespace OBVATO.Utilities.Enums { }
namespace OBVATO.Utilities.Errors { }
namespace OBVATO.Utilities.Events { }
namespace OBVATO.Utilities.ExceptionHandling { }
namespace OBVATO.Utilities.Exceptions { }
namespace OBVATO.Utilities.ExtensionMethods { }
namespace OBVATO.Utilities.Extensions.SystemTypes { }
namespace OBVATO.Utilities.Extensions.XtraRichEdit { }
namespace OBVATO.Utilities.Extern { }
namespace OBVATO.Utilities.Files { }
namespace OBVATO.Utilities.Helpers.Diagnostic { }
namespace OBVATO.Utilities.Helpers.IO { }
namespace OBVATO.Utilities.Helpers.ModulesContainers { }
namespace OBVATO.Utilities.IO { }
namespace OBVATO.Utilities.InstanceToStringConversion { }
namespace OBVATO.Utilities.Interception { }
namespace OBVATO.Utilities.Interface { }
namespace OBVATO.Utilities.Interfaces { }
namespace OBVATO.Utilities.Invocation { }
namespace OBVATO.Utilities.Json { }
namespace OBVATO.Utilities.Licensing.Declarations { }
namespace OBVATO.Utilities.Localization { }
namespace OBVATO.Utilities.Logs { }
namespace OBVATO.Utilities.Mail { }
namespace OBVATO.Utilities.Message { }
namespace OBVATO.Utilities.Observer { }
namespace OBVATO.Utilities.Options { }
namespace OBVATO.Utilities.Plugin { }
namespace OBVATO.Utilities.Providers.TaskQueue { }
namespace OBVATO.Utilities.Reflection { }
namespace OBVATO.Utilities.RegularExpressions { }
namespace OBVATO.Utilities.Resources { }
namespace OBVATO.Utilities.Security { }
namespace OBVATO.Utilities.Services { }
namespace OBVATO.Utilities.Sources { }
namespace OBVATO.Utilities.Sql.Query { }
namespace OBVATO.Utilities.StringResource { }
namespace OBVATO.Utilities.Tools { }
namespace OBVATO.Utilities.Tools.Collections { }
namespace OBVATO.Utilities.Trace { }
namespace OBVATO.Utilities.Types { }
namespace OBVATO.Utilities.Types.Progression { }
namespace OBVATO.Utilities.UI.Helpers { }
namespace OBVATO.Utilities.UserException { }
namespace OBVATO.Utilities.Validation { }
namespace OBVATO.Utilities.WPF.ViewModels.Attributes { }
namespace OBVATO.Utilities.Web { }
namespace OBVATO.Utilities.Windows { }
namespace OBVATO.Utilities.Windows.WPF.Dialogs { }
// Targets of alias using lines that the files never use (JCLocalizableStringRelationsModel.cs,
// BTEntity.JurisZone.cs).
namespace OBVATO.Utilities.Queue { }
namespace OBVATO.Utilities.BO.Scheduler.Command.CopyFile { }
namespace OBVATO.Utilities.BO.Process.Command.RunProc { }
