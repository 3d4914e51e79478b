/*
 * Moves file contents to and from a remote transfer service over WCF. Every operation opens a new
 * client with the GetBinding binding and calls ConnectContext with the configuration file name and
 * database name before issuing its request. Uploads and downloads stream data in chunks, keep a
 * running CRC32 and pass it to the service when they terminate. Failures are shown in a message
 * box and returned as an empty name or false; only MoveRemoteFile lets one exception type escape.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Transfert;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Enums.DataObjects;
using OBVATO.Jaltetro.Common.JaltetroTransfertService;
using OBVATO.ServiceClient;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace OBVATO.Jaltetro.Common
{
   public static class JaltetroTransfertServiceHelper
   {
      /// <summary>
      /// This is the upload chunk size. It is also the binding's MaxArrayLength, so a full 64 KiB
      /// chunk fits in one array.
      /// </summary>
      public const int c_max_bufferSize = 65536;

      static Logger m_logger;
      public static Binding GetBinding()
      {
		 WSHttpBinding binding = new WSHttpBinding();

		 binding.OpenTimeout = new TimeSpan(0, 0, 15);
         binding.Security.Mode = SecurityMode.None;
         binding.ReliableSession.Enabled = true;
         binding.MessageEncoding = WSMessageEncoding.Mtom;
         binding.SendTimeout = new System.TimeSpan(0, 3, 0);
         binding.ReaderQuotas.MaxArrayLength = c_max_bufferSize;
         // 10 × 64 × 1024 = 655,360 bytes, ten times one chunk, is the cap on any received
         // message.
         binding.MaxReceivedMessageSize = 10 * 64 * 1024;
         return binding;
      }
      /// <summary>
      /// Opens the client before returning it. Any failure is logged at Fatal and replaced by a
      /// generic exception, so the caller's message box never shows the original message.
      /// </summary>
      static JaltetroTransfertServiceClient GetClient(Context context)
      {
         try
         {
            var mClient = ClientFactory.CreateClient<JaltetroTransfertServiceClient>(context, GetBinding());

            mClient.Open();
            return mClient;
         }
         catch (Exception e)
         {
            LoggerHelper.Exception(Log, e, Logger.Level.Fatal);
            throw new Exception("Impossible de communiquer avec le server");
         }
      }
      public static String UploadFile(Context context, string localFileName, string remoteName = "", IJCProgress progress = null, string fileDescription = "")
      {
         String sFileName = "";
         try
         {
            // Sharing Read, Write and Delete lets other handles keep using the file while it is
            // being read. The length passed to UploadStart is read once, before any data is sent.
            using (FileStream tSrc = new FileStream(localFileName, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
            {
               if (progress != null)
               {
                  progress.Reset(fileDescription);
                  progress.Maximum = tSrc.Length;
               }
               using (JaltetroTransfertServiceClient mClient = GetClient(context))
               {
                  mClient.ConnectContext(context.Configuration.FileName, context.Storage.DbDescriptor.Name);
                  // An empty name skips the transfer and is returned as is.
                  sFileName = mClient.UploadStart(tSrc.Length, remoteName);
                  if (!String.IsNullOrEmpty(sFileName))
                  {
                     UInt32 nCrc = 0;
                     byte[] oBuffer = new byte[c_max_bufferSize];
                     for (; ; )
                     {
                        // For example, a 100,000-byte file sends one full 65,536-byte chunk, then
                        // reads 34,464 bytes, shrinks the buffer to that size, sends it and stops.
                        // A 131,072-byte file sends two full chunks and ends on a zero-byte read.
                        int nBytesRead = tSrc.Read(oBuffer, 0, c_max_bufferSize);
                        if (progress != null)
                        {
                           progress.Value += c_max_bufferSize;
                        }
                        if (nBytesRead == 0)
                        {
                           break;  // End of file was reached
                        }
                        if (nBytesRead < c_max_bufferSize)
                        {
                           // We were to read the last amount of data in the file.
                           Array.Resize(ref oBuffer, nBytesRead);
                           mClient.UploadData(oBuffer);
                           // The previous value is complemented before each chunk. DownloadFile
                           // chains the same way, so both directions compute the checksum
                           // identically before handing it to the terminate call.
                           nCrc = Crc32.Compute(~nCrc, oBuffer);
                           break; // The number of bytes read indicates that this is the last bit of data in the file.
                        }
                        mClient.UploadData(oBuffer);
                        nCrc = Crc32.Compute(~nCrc, oBuffer);
                     }
                     if (progress != null)
                     {
                        progress.Reset(null);
                     }
                     mClient.UploadTerminate(nCrc);
                  }
               }
            }
         }
         catch (Exception e)
         {
            // Clears any name UploadStart already returned, so a failure at any point yields an
            // empty string.
            sFileName = "";
            JCMsgBox.ShowError(e.Message);
         }
         return sFileName;
      } // UploadFile

      public static bool DownloadFile(Context context, string localFileName, string remoteName, IJCProgress progress = null, string fileDescription = "")
      {
         bool bRes = false;
         try
         {
            if (!Directory.Exists(Path.GetDirectoryName(localFileName)))
            {
               Directory.CreateDirectory(Path.GetDirectoryName(localFileName));
            }
            // OpenOrCreate does not truncate, which is why the length is set after the loop.
            using (FileStream tSrc = new FileStream(localFileName, FileMode.OpenOrCreate, FileAccess.Write))
            {

               if (progress != null)
               {
                  progress.Reset(fileDescription);
                  // Maximum stays at 1 until DownloadStart reports the size.
                  progress.Maximum = 1;
               }
               using (JaltetroTransfertServiceClient mClient = GetClient(context))
               {


                  mClient.ConnectContext(context.Configuration.FileName, context.Storage.DbDescriptor.Name);


                  UInt32 lComputed = 0;
                  long lTaille = mClient.DownloadStart(remoteName);
                  // A size of zero or less skips both the data loop and the terminate call, so the
                  // result stays false, even for a zero-length remote file.
                  if (lTaille > 0)
                  {
                     if (progress != null)
                     {
                        progress.Maximum = lTaille;
                     }
                     for (; ; )
                     {
                        // Chunks keep arriving until the service returns null, and each chunk has
                        // whatever size the service sends.
                        byte[] oData = mClient.DownloadData();
                        if (oData != null)
                        {
                           if (progress != null)
                           {
                              progress.Value += oData.Length;
                           }

                           tSrc.Write(oData, 0, oData.Length);
                           lComputed = Crc32.Compute(~lComputed, oData);
                        }
                        else
                        {
                           break; // End of transfert
                        }
                     }
                     // An older, longer file is cut after the new data; a failed start leaves it whole.
                     tSrc.SetLength(tSrc.Position);


                     if (progress != null)
                     {
                        progress.Reset(null);
                     }
                     // The method returns whatever DownloadTerminate answers for the checksum
                     // computed from the received bytes.
                     bRes = mClient.DownloadTerminate(lComputed);
                  }

               }
            }
         }
         catch (Exception e)
         {
            JCMsgBox.ShowError(e.Message);
         }
         return bRes;
      }

      public static bool DeleteFile(Context context, string remoteName)
      {
         bool bRes = false;
         try
         {
            using (JaltetroTransfertServiceClient sv = GetClient(context))
            {
               sv.ConnectContext(context.Configuration.FileName, context.Storage.DbDescriptor.Name);
               // Returns the service's answer. Any exception is shown and gives false.
               bRes = sv.DeleteRemoteFile(remoteName);
            }
         }
         catch (Exception e)
         {
            JCMsgBox.ShowError(e.Message);
         }
         return bRes;
      }


      public static String MoveRemoteFile(Context context, string srcFileName, string destName = "", IJCProgress progress = null, string fileDescription = "")
      {
         String bRes = "";
         try
         {
            if (progress != null)
            {
               progress.Reset(fileDescription);
            }

            using (JaltetroTransfertServiceClient sv = GetClient(context))
            {
               sv.ConnectContext(context.Configuration.FileName, context.Storage.DbDescriptor.Name);
               bRes = sv.MoveRemoteFile(srcFileName, destName);
            }
         }
         catch (ActionNotSupportedException e)
         {
            // Only this exception is logged and rethrown to the caller instead of being shown.
            // Every other failure becomes an empty string.
            LoggerHelper.Exception(Log, e, Logger.Level.Fatal);
            throw;
         }
         catch (Exception e)
         {
            bRes = "";
            JCMsgBox.ShowError(e.Message);
         }
         return bRes;
      }

      /// <summary>
      /// The logger is created on first use and kept in m_logger.
      /// </summary>
      private static Logger Log
      {
         get
         {
            if (m_logger == null)
               m_logger = Logger.GetLogger("OBVATO.Jaltetro.Common.JaltetroTransfertServiceHelper");
            return m_logger;
         }
      }
   }
}
