namespace OBVATO.Jaltetro.Common
{
    using System;
    using System.Collections.Generic;
    using OBVATO.Core.DataObjects;

    /// <summary>
    /// Interface that defines the methods in charge of transfering files from local file system to its remote location
    /// </summary>
    internal interface IJaltetroTransfert
    {
        /// <summary>
        /// Uploads the file to remote location but stores the properties in the existing instance of JaltetroDoc. Should be faster than UploadFile.
        /// </summary>
        /// <param name="doc">the document</param>
        /// <param name="filename">path to the file</param>
        /// <returns>True if the upload was successful</returns>
        bool UploadOrMoveFile(JaltetroDoc doc, string filename);

        /// <summary>
        /// Downloads the file to local location. Should be faster than DownloadFile.
        /// </summary>
        /// <param name="doc">the document</param>
        /// <param name="filename">path to the file</param>
        /// <returns>True if the download was successful</returns>
        bool DownloadOrMoveFile(JaltetroDoc doc, string filename);

        /// <summary>
        /// Uploads the file to remote location. The properties are stored in the existing instance of JaltetroDoc. The method displays a progress dialog box.
        /// </summary>
        /// <param name="doc">the document</param>
        /// <param name="filename">path to the file</param>
        /// <returns>True if the upload was successful</returns>
        bool UploadFile(JaltetroDoc doc, string filename);

        /// <summary>
        /// Downloads the file to local location. The method displays a progress dialog box.
        /// </summary>
        /// <param name="doc">the document</param>
        /// <param name="filename">path to the file</param>
        /// <returns>True if the download was successful</returns>
        bool DownloadFile(JaltetroDoc doc, string filename);

        /// <summary>
        /// Deletes the file in remote location.
        /// </summary>
        /// <param name="doc">the document</param>
        /// <returns>True if the deletion was successful</returns>
        bool DeleteFile(JaltetroDoc doc);

        /// <summary>
        /// Uploads the files in parameters as separate JaltetroDoc instances. Each file is inserted into the database. Every successful upload triggers the OnSingleUpload call.
        /// </summary>
        /// <param name="docs">the documents</param>
        /// <param name="filenames">the paths of the files to upload</param>
        /// <param name="OnSingleUpload">an optional action executed after each single upload</param>
        /// <returns>The failed uploads if any</returns>
        IEnumerable<string> UploadFiles(IEnumerable<JaltetroDoc> docs, IEnumerable<string> filenames, Action<JaltetroDoc> OnSingleUpload = null);

        /// <summary>
        /// Downloads remote files corresponding to the documents in parameters as separate JaltetroDoc instances. Every successful download triggers the onSingleDownload call.
        /// </summary>
        /// <param name="docs">The documents</param>
        /// <param name="filenames">The paths where to download the files</param>
        /// <returns>The failed downloads if any</returns>
        IEnumerable<JaltetroDoc> DownloadFiles(IEnumerable<JaltetroDoc> docs, IEnumerable<string> filenames, Action<JaltetroDoc, string> onSingleDownload = null);

        /// <summary>
        /// Deletes remote files corresponding to the documents in parameters as separate JaltetroDoc instances. Every successful deletion triggers the OnSingleDelete call.
        /// </summary>
        /// <param name="docs">The documents</param>
        /// <returns>The documents that were not deleted</returns>
        IEnumerable<JaltetroDoc> DeleteFiles(IEnumerable<JaltetroDoc> docs, Action<JaltetroDoc> OnSingleDelete = null);
    }
}
