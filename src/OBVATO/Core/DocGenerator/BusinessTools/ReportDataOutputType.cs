namespace OBVATO.Core.DocGenerator.BusinessTools
{
    /// <summary>
    /// à synchroniser avec SynkronWebUI.ReportDataOutputType
    /// </summary>
    public enum ReportDataOutputType
    {
        /// <summary>
        /// Données des requêtes dans un fichier Mrt à afficher.
        /// </summary>
        MRTData = 0,
        /// <summary>
        /// Values must stay the same as the UI enum named in the summary, so add at the end and
        /// never renumber.
        /// </summary>
        Excel = 1,
        PDF = 2,
        Word = 3,
        PDFSave = 4,
        /// <summary>
        /// Sauve dans la table externalReportData pour usage ultérieur en fonction du ReportTemplateId
        /// </summary>
        Database = 5
    }
}
