namespace OBVATO.ImportExport
{
    /// <summary>
    /// Creates the converter for the data contract types it registers with ConverterFactories.
    /// Every concrete factory needs a public parameterless constructor (ConverterFactories
    /// creates them by reflection).
    /// </summary>
    public interface IConverterFactory
    {
        IObjectConverter Create(ConverterContext context);

        /// <summary>
        /// Adds this factory to Singleton&lt;ConverterFactories&gt; for each contract type it serves.
        /// </summary>
        void Register();
    }
}
