/*
 * Implements IJaltetroTransfert with single-file operations that touch no storage. UploadFile and
 * DownloadFile return false for every document, and DeleteFile returns true. The batch methods
 * call these once per item and collect the failures. As a result, UploadFiles returns every
 * filename, DownloadFiles returns every document, and DeleteFiles returns an empty list while
 * invoking its callback for each document. The Move variants delegate to the plain operations.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.ListControl;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Transfert;
using System.ServiceModel;
using OBVATO.ServiceClient;
using OBVATO.Core.UI;
using OBVATO.Core;
using OBVATO.Utilities;
using OBVATO.Core.Storage;
using OBVATO.Enums;
using OBVATO.Core.Types;
using OBVATO.Core.UI.Progress;
using OBVATO.Utilities.Logging;
using OBVATO.Enums.DataObjects;
using OBVATO.Jaltetro.Common.JaltetroTransfertService;

namespace OBVATO.Jaltetro.Common
{
   internal class JaltetroTransfertChunk :  IJaltetroTransfert
   {
      public JaltetroTransfertChunk()
      {
      }

      public bool UploadFile(JaltetroDoc doc, string filename)
      {
         return false;
      }

      public bool DownloadFile(JaltetroDoc doc, string filename)
      {
         return false;
      }

      public bool DeleteFile(JaltetroDoc doc)
      {
         return true;
      }


      /// <summary>
      /// Both sequences are materialised once and paired by position. If their counts differ,
      /// nothing is attempted and an empty list comes back, which looks the same as every upload
      /// succeeding. The result holds the filenames whose upload failed, and OnSingleUpload fires
      /// only for successes.
      /// </summary>
      public IEnumerable<string> UploadFiles(IEnumerable<JaltetroDoc> docs, IEnumerable<string> filenames, Action<JaltetroDoc> OnSingleUpload = null)
      {
         var res = new List<string>();

         var Ldocs = docs.ToList();
         var Lfilenames = filenames.ToList();
         if (Ldocs.Count == Lfilenames.Count)
         {
            for (int i = 0; i < Ldocs.Count; i++)
            {
               if (!UploadFile(Ldocs[i], Lfilenames[i]))
               {
                  res.Add(Lfilenames[i]);
               }
               else
               {
                  OnSingleUpload?.Invoke(Ldocs[i]);
               }
            }
         }
         return res;
      }

      /// <summary>
      /// Uses the same pairing rule as UploadFiles, but failures are returned as documents and the
      /// callback receives each document with its filename.
      /// </summary>
      public IEnumerable<JaltetroDoc> DownloadFiles(IEnumerable<JaltetroDoc> docs, IEnumerable<string> filenames, Action<JaltetroDoc, string> OnSingleDownload = null)
      {
         var res = new List<JaltetroDoc>();

         var Ldocs = docs.ToList();
         var Lfilenames = filenames.ToList();
         if (Ldocs.Count == Lfilenames.Count)
         {
            for (int i = 0; i < Ldocs.Count; i++)
            {
               if (!DownloadFile(Ldocs[i], Lfilenames[i]))
               {
                  res.Add(Ldocs[i]);
               }
               else
               {
                  OnSingleDownload?.Invoke(Ldocs[i], Lfilenames[i]);
               }
            }
         }
         return res;
      }

      /// <summary>
      /// There is no pairing here: each document is tried in turn, and those that DeleteFile
      /// rejects are returned.
      /// </summary>
      public IEnumerable<JaltetroDoc> DeleteFiles(IEnumerable<JaltetroDoc> docs, Action<JaltetroDoc> OnSingleDelete = null)
      {
         var res = new List<JaltetroDoc>();

         foreach (var doc in docs)
         {
            if (!DeleteFile(doc))
            {
               res.Add(doc);
            }
            else
            {
               OnSingleDelete?.Invoke(doc);
            }
         }

         return res;
      }



      public bool UploadOrMoveFile(JaltetroDoc doc, string filename)
      {
         return UploadFile(doc, filename);
      }

      public bool DownloadOrMoveFile(JaltetroDoc doc, string filename)
      {
         return DownloadFile(doc, filename);
      }
   }
}
