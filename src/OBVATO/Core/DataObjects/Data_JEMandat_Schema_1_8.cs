namespace OBVATO.Core.DataObjects
{
    using OBVATO.Core.BusinessTools;
    using OBVATO.Core.DataAccess;
    using OBVATO.Core.Storage;
    using OBVATO.Core.Types;
    using OBVATO.Utilities;
    using OBVATO.Utilities.Logging;
    using Newtonsoft.Json;

    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class Data_JEMandat_Schema_1_8 : Schema
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        public Data_JEMandat_Schema_1_8()
            : base("data_je_mandat")
        { AddParent("Data_JEMandat_Schema_1_7"); }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        { return new DAData_JEMandat_Schema_1_8(storage); }

        /// <summary>
        /// Migrate to this version. The version's creation has already been planned and previous versions upgraded.
        /// </summary>
        /// <param name="storage">The DB Server.</param>
        /// <param name="progress">The progress.</param>
        /// <returns>The status of the operation</returns>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // Runs under a fixed migration user and in migration mode, so the label it seeds is
            // created by the updater and not by a signed-in user.
            Context context = new Context() { Storage = storage };
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            var status = Status.Success;

            // Create the email localized string
            var lsm = Singleton<LocalizableStringManager>.Instance;
            // Every locale gets the same text, including "sys". The last argument ties the label
            // to the Identification email type id, and the boolean flag is passed through
            // unchanged.
            lsm.CreateLocalisableString("physical_email_type", new System.Collections.Generic.Dictionary<string, string>() {
                { "fr", "Identification" },
                { "en", "Identification" },
                { "sys", "Identification" }
            }, context, true, PhysicalActorEmailSystemIds.Identification);

            // Success is returned whatever the call above did, because its result is never
            // checked.
            return status;
        }

        /// <summary>
        /// The log interface
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                // The logger is created on first use and then reused. Nothing is locked, so two
                // threads reading at once may each create one, and the last one assigned is kept.
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEMandat_Schema_1_8");
                return m_logger;
            }
        }

        private OBVATO.Utilities.Logging.Logger m_logger;
    }
}
