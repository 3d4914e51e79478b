using OBVATO.Utilities.Extensions;

using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Read-only report row for an application environment and the infrastructure hosting it. No
    /// value is cached here: every property looks up its key from AppEnvReportAttributes in the
    /// inherited Attributes and converts it with CastTo on each read, so a getter reflects the
    /// collection when it is called. A new column needs both a key there and a getter here.
    /// </summary>
    public class AppEnvReportItem : BaseReportItem
    {
        #region Constructor
        /// <summary>
        /// Adds nothing of its own; the attribute collection and context are passed straight to the
        /// base class.
        /// </summary>
        public AppEnvReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets the key of the application environment.
        /// </summary>
        /// <remarks>
        /// The key of the application environment.
        /// </remarks>
        public string AppEnvKey => Attributes[AppEnvReportAttributes.AppEnvKey].CastTo<string>();

        /// <summary>
        /// Gets the name of the application environment.
        /// </summary>
        /// <remarks>
        /// The name of the application environment.
        /// </remarks>
        public string Name => Attributes[AppEnvReportAttributes.Name].CastTo<string>();

        /// <summary>
        /// Gets the running state of the application environment.
        /// </summary>
        /// <remarks>
        /// The running state of the application environment.
        /// </remarks>
        public AppEnvState RunningState => Attributes[AppEnvReportAttributes.RunningState].CastTo<AppEnvState>();

        /// <summary>
        /// Gets the version of the application environment.
        /// </summary>
        /// <remarks>
        /// The version of the application environment.
        /// </remarks>
        public string AppVersion => Attributes[AppEnvReportAttributes.AppVersion].CastTo<string>();

        /// <summary>
        /// Gets a value indicating whether the application environment supports scheduled updates.
        /// </summary>
        /// <remarks>
        /// True if the application environment supports scheduled updates, false otherwise.
        /// </remarks>
        public bool SupportScheduledUpdates => Attributes[AppEnvReportAttributes.SupportScheduledUpdates].CastTo<bool>();

        /// <summary>
        /// Gets the name of the infrastructure environment.
        /// </summary>
        /// <remarks>
        /// The name of the infrastructure environment.
        /// </remarks>
        public string InfraName => Attributes[AppEnvReportAttributes.InfraName].CastTo<string>();

        /// <summary>
        /// Gets the key of the infrastructure environment.
        /// </summary>
        /// <remarks>
        /// The key of the infrastructure environment.
        /// </remarks>
        public string InfraKey => Attributes[AppEnvReportAttributes.InfraKey].CastTo<string>();

        /// <summary>
        /// Gets the Web API URL of the infrastructure environment.
        /// </summary>
        /// <remarks>
        /// The Web API URL of the infrastructure environment.
        /// </remarks>
        public string InfraWebApi => Attributes[AppEnvReportAttributes.InfraWebApi].CastTo<string>();
        #endregion
    }
}
