/*
 * Stores documents as plain file copies under the BasePath of a shared JaltetroTransfertContext,
 * addressing each one by its PhysicalKey relative to that path. Each single-file operation catches
 * every exception and reports it only as a false result. The batch methods use the same position
 * pairing and failure collection as JaltetroTransfertChunk, and the Move variants delegate to the
 * plain copies.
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
using System.IO;
using OBVATO.Core.Storage;
using OBVATO.Enums;
using OBVATO.Core.Types;
using OBVATO.Core.UI.Progress;
using OBVATO.Utilities.Logging;
using OBVATO.Enums.DataObjects;
using OBVATO.Jaltetro.Common.JaltetroTransfertService;

namespace OBVATO.Jaltetro.Common
{
   internal class JaltetroTransfertLocal :  IJaltetroTransfert
   {
      public JaltetroTransfertLocal(string config, string db)
      {
         // The context comes from the shared cache. Every instance on the same configuration and
         // database, or on the same connection string, therefore draws names from one group
         // counter.
         FTC = JaltetroTransfertContexts.GetFileTransfertContext(config,db);
      }
      JaltetroTransfertContext FTC { get; set; }

      public bool UploadFile(JaltetroDoc doc, string filename)
      {
         Boolean bRes = false;
         try
         {
            // A key is generated only when missing, and before the copy. A document therefore
            // keeps its new key even if the copy fails, and a retry writes to the same path. An
            // existing key has its stored file overwritten in place.
            if (String.IsNullOrEmpty(doc.PhysicalKey))
            {
               doc.PhysicalKey = FTC.GenerateNewFileName();
            }

            var destFileName = Path.Combine(FTC.BasePath, doc.PhysicalKey);
            File.Copy(filename, destFileName, true);
            // The size is taken from the source file, and only after the copy succeeded.
            doc.Size = new FileInfo(filename).Length;
            bRes = true;

         }
         catch (System.Exception)
         { }
         return bRes;
      }

      public bool DownloadFile(JaltetroDoc doc, string filename)
      {
         Boolean bRes = false;
         try
         {
            // A missing PhysicalKey makes Path.Combine throw, which ends up as a false result.
            var destFileName = Path.Combine(FTC.BasePath, doc.PhysicalKey);
            File.Copy(destFileName, filename, true);
            bRes = true;

         }
         catch (System.Exception)
         { }
         return bRes;
      }

      public bool DeleteFile(JaltetroDoc doc)
      {
         Boolean bRes = false;
         try
         {
            var destFileName = Path.Combine(FTC.BasePath, doc.PhysicalKey);
            // File.Delete does not throw when the file is absent, so deleting a document whose
            // file is already gone still returns true.
            File.Delete(destFileName);
            bRes = true;
         }
         catch (System.Exception)
         { }
         return bRes;
      }


      public IEnumerable<string> UploadFiles(IEnumerable<JaltetroDoc> docs, IEnumerable<string> filenames, Action<JaltetroDoc> OnSingleUpload = null)
      {
         var res = new List<string>();

         var Ldocs = docs.ToList();
         var Lfilenames = filenames.ToList();
         // Mismatched counts skip every upload and return an empty list.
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
