/*
 * Hands out relative storage names for files kept in a shared wall directory, grouping them into
 * subdirectories of at most 1000 files. The constructor builds a Context from the configuration
 * file and database. It then reads the base path and current group from the wall module, creates
 * the group directory if needed and counts the files already in it. GenerateNewFileName bumps that
 * count, and passing the limit switches to a newly generated group that is written back to the
 * wall module. JaltetroTransfertContexts caches instances per configuration and database, and
 * shares one instance among all keys that resolve to the same connection string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;


namespace OBVATO.Jaltetro.Common
{
   public class JaltetroTransfertContext
   {
      private const int c_MaxFileInGroup = 1000;

      public JaltetroTransfertContext(string configFile, String db = null)
      {
         ConfigFile = configFile;
         Database = db;
         Initialize();
      }
      public String ConfigFile { get; set; }
      public String Database { get; set; }
      public String ConnectionString { get; set; }

      public Context Context { get; set; }


      public String BasePath { get; private set; }

      string m_GroupKey;
      /// <summary>
      /// Setting a different value creates the group directory under BasePath and then records the
      /// group in the wall module. Setting the same value does nothing.
      /// </summary>
      protected string GroupKey
      {
         get => m_GroupKey;
         set
         {
            if (m_GroupKey != value)
            {
               m_GroupKey = value;
               Directory.CreateDirectory(Path.Combine(BasePath, GroupKey));
               var mWall = JaltetroWallModule.GetJaltetroWallModule(this.Context);
               mWall?.SetLockGroup(value);
            }
         }
      }

      int m_KeysInGroup;
      /// <summary>
      /// A value above c_MaxFileInGroup resets the count to 1 and switches GroupKey, so the file
      /// that crossed the limit becomes the first file of the new group.
      /// </summary>
      protected int KeysInGroup
      {
         get => m_KeysInGroup;
         set
         {
            if (m_KeysInGroup != value)
            {
               if (value > c_MaxFileInGroup)
               {
                  m_KeysInGroup = 1;
                  GroupKey = NameGenerator.Generate("{du,8}");
               }
               else
               {
                  m_KeysInGroup = value;
               }
            }
         }
      }
      private void Initialize()
      {
         Context = ContextHelper.CreateContext(ConfigFile, Database, (x) => new JCDb(x, true));

         if (Context != null)
         {
            ConnectionString = this.Context.Storage.ConnectionString;


            JaltetroWallModule mWallModule = JaltetroWallModule.GetJaltetroWallModule(this.Context);
            if (mWallModule != null)
            {
               BasePath = mWallModule.GetLockPath();
               // Assigned to the field rather than the property, so reading the stored group does
               // not write it back to the wall module.
               m_GroupKey = mWallModule.GetLockGroup();

               if (String.IsNullOrEmpty(BasePath))
               {
                  throw new Exception("Wall Path not initialized");
               }

               if (!Directory.Exists(BasePath))
               {
                  throw new Exception("Wall Path doesn't exists");
               }

               if (String.IsNullOrEmpty(GroupKey))
               {
                  GroupKey = NameGenerator.Generate("{du,8}");
               }
               else
               {
                  if (!Directory.Exists(Path.Combine(BasePath, GroupKey)))
                  {
                     Directory.CreateDirectory(Path.Combine(BasePath, GroupKey));
                  }
               }
            }
            // Seeds the count from files already present. With 1200 files, for example, the setter
            // rolls over to a new group straight away.
            KeysInGroup = Directory.EnumerateFiles(Path.Combine(BasePath, GroupKey)).Count();
         }
      }


      object m_lock = new object();
      public string GenerateNewFileName()
      {
         String physicalKey = null;
         lock (m_lock)
         {
            // Incrementing before building the path makes a rollover take effect first. At 1000
            // files this sets 1001, the count becomes 1 and the name lands in the new group. The
            // lock keeps count and group consistent for all threads sharing this instance.
            KeysInGroup += 1;
            physicalKey = Path.Combine(GroupKey, Guid.NewGuid().ToString());
         }
         return physicalKey;
      }


   }
   public static class JaltetroTransfertContexts
   {
      static Object m_lock = new object();
      static Dictionary<String, JaltetroTransfertContext> m_Dict = new Dictionary<string, JaltetroTransfertContext>();
      public static JaltetroTransfertContext GetFileTransfertContext(string configFile, String db = "")
      {
         JaltetroTransfertContext mRes = null;
         // Upper-casing makes the lookup case-insensitive on both parts.
         String key = configFile.ToUpper() + "\\" + db.ToUpper();
         lock (m_lock)
         {
            if (!m_Dict.TryGetValue(key, out mRes))
            {
               // The new context is fully initialized before the connection-string check, even
               // when an existing instance is reused and this one is dropped. Every key on one
               // database then shares a single file counter.
               var mFTC = new JaltetroTransfertContext(configFile, db);
               String connection = mFTC.ConnectionString;
               mRes = m_Dict.Select(x => x.Value).FirstOrDefault(x => x.ConnectionString == connection);
               if (mRes == null)
               {
                  mRes = mFTC;
               }

               m_Dict[key] = mRes;
            }
         }
         return mRes;
      }

   }
}
