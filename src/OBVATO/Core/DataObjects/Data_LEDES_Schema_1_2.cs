namespace OBVATO.Core.DataObjects
{
    using OBVATO.Core.DataAccess;
    using OBVATO.Core.Storage;

    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class Data_LEDES_Schema_1_2 : Schema
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        public Data_LEDES_Schema_1_2()
            : base("data_ledes")
            { AddParent("Data_LEDES_Schema_1_1"); }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
            { return new DAData_LEDES_Schema_1_2(storage); }
    }
}
