/*
 * Reads a DCJCDataContainer from an XML file with DataContractSerializer, or takes one directly,
 * and writes its contents to storage as business objects. Import(DCJCDataContainer) runs DoImport
 * through m_Context.Storage.Transaction. DoImport walks the container's lists in a fixed order and
 * stops at the first non-Ok status. Each list goes through Import(IList), which converts every
 * data contract with ConvertHelpers.Convert, saves dirty results and throws
 * XMLImportFailedException when a save fails. Every step shares the one ConverterContext, which
 * holds the import mode, external name, ID mappings and the classification-values flag.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Text;

using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.Core.Types;
using OBVATO.Core.Storage;
using System.Collections;
using OBVATO.Utilities;
using System.IO;

using System.Runtime.Serialization;

#endregion
namespace OBVATO.ImportExport
{
  public class Importer
  {

    #region Constants
    /// <summary>
    /// Context key for UpdateClassificationValues; the flag lives in the shared context, not in a
    /// field, so it goes with whatever context Context points to.
    /// </summary>
    public const string c_UpdateClassificationValuesParam = "Importer.UpdateClassificationValues";
    #endregion

    #region Data containers
    private ConverterContext m_Context;
    #endregion
    #region Logging
    private OBVATO.Utilities.Logging.Logger m_logger;
    #endregion
    #region Constructor(s)
    /// <summary>
    /// Sets the mode to Import and stores the flag in the new context; assigning a different
    /// Context later drops both unless that context already carries them.
    /// </summary>
    public Importer(Context context, string externalId = "")
    {
      System.Diagnostics.Debug.Assert(context != null);
      // Sets the new context.
      m_Context = new ConverterContext(context);
      // Set mode to register in IdMatcher external IDs
      m_Context.Mode = OBVATO.Core.DataObjects.ContextMode.Import;
      ExternalId = externalId;
      UpdateClassificationValues = true;
    }
    #endregion

    public JCProgress Progress
    {
      get;
      set;
    }

    #region Properties
    public string FileName { get; set; }
    /// <summary>
    /// Context to use when importing data.
    /// </summary>
    public ConverterContext Context
    {
      get
      {
        return m_Context;
      }
      set
      {
        // Plain reference swap; the mode and flag set by the constructor are not copied to the new
        // context.
        if (m_Context != value)
        {
          m_Context = value;
        }
      }
    }

    public string ExternalId { get; set; }

    public bool UpdateClassificationValues
    {
      // A missing or non-bool entry reads as true, so a fresh context without the key imports
      // classification values.
      get { return (m_Context[c_UpdateClassificationValuesParam] as bool?).GetValueOrDefault(true); }
      set { m_Context[c_UpdateClassificationValuesParam] = value; }
    }
    #endregion

    #region Import methods
    /// <summary>
    /// Reads a file and imports the data in it using the current context.
    /// </summary>
    /// <param name="fileName">File name.</param>
    /// <returns>True if the import succeeded; otherwise false.</returns>
    public bool Import(string fileName)
    {
      bool result = false;
      using (MethodLogger log = LoggerHelper.CreateMethodLogger(this.Log, "Import(string fileName, ConverterContext context)"))
      {
        // XMLImportFailedException goes on to the caller; any other failure, such as a missing
        // file or bad XML, is only logged and the method returns false.
        try
        {
          DCJCDataContainer dataContainer = GetDataContainer(fileName);
          if (dataContainer != null)
          {
            result = Import(dataContainer);
          }
        }
        catch (XMLImportFailedException imported)
        {
          throw imported;
        }
        catch (Exception e)
        {
          log.Error(e.Message, new object[] { });
        }
      }
      return result;
    }



    public bool Import(DCJCDataContainer dataContainer)
    {
      bool result = false;
      using (MethodLogger log = LoggerHelper.CreateMethodLogger(this.Log, "Import(DCJCDataContainer dataContainer, ConverterContext context)"))
      {
        try
        {
          OBVATO.Utilities.Singleton<ConverterFactories>.Instance.Initialise();
          // True only when the transaction reports Status.Ok; a failed save throws out of DoImport
          // and is rethrown below instead of returning false.
          Status status = m_Context.Storage.Transaction(
              () =>
              {
                return DoImport(dataContainer);
              }, true, true);
          if (status == Status.Ok)
          {
            result = true;
          }
        }
        catch (XMLImportFailedException imported)
        {
          throw imported;
        }
        catch (Exception e)
        {
          log.Error(e.Message, new object[] { });
        }
      }
      return result;

    }

    public DCJCDataContainer GetDataContainer(string fileName)
    {
      DCJCDataContainer dataContainer = null;
      DataContractSerializer serializer = new DataContractSerializer(typeof(DCJCDataContainer));
      // FileMode.Open throws if the file does not exist; if the XML holds another root type, the
      // 'as' cast yields null and Import(string) returns false.
      using (Stream inStream = new FileStream(fileName, FileMode.Open))
      {
        dataContainer = serializer.ReadObject(inStream) as DCJCDataContainer;
      }
      return dataContainer;
    }
    #endregion

    #region Domain importers
    protected virtual Status DoImport(DCJCDataContainer dataContainer)
    {
      // Definitions come before items and moral actors before physical ones, which matches the
      // exporter's links from items to definitions and from a physical actor to its company.
      Status result = Status.Ok;

      using (MethodLogger log = LoggerHelper.CreateMethodLogger(this.Log, "DoImport"))
      {
        // Sets the container name so ' isn't necessary to pass it in contexts
        m_Context.ExternalName = dataContainer.InstanceName;

        string externalId = ExternalId;
        // The exporter writes ExternalId into InstanceName, so importing a file back under the
        // same ID keeps business object IDs; nothing here resets the flag to false.
        if (externalId == m_Context.ExternalName)
        {// If external ID is the same as the DCOntainer external name, use the businessobject.Id
          m_Context.UseBusinessObjectlId = true;
        }
        if (Progress != null)
        {
          Progress.Reset("Importing...");
          // Each null list counts as zero; e.g. 2 definitions, 5 items, 3 matters and all other
          // lists null give a maximum of 10, matching the one Value increment per object in
          // Import(IList).
          Progress.Maximum =
            (dataContainer.PhysicalActors != null ? dataContainer.PhysicalActors.Count : 0) +
            (dataContainer.MoralActors != null ? dataContainer.MoralActors.Count : 0) +
            (dataContainer.Contacts != null ? dataContainer.Contacts.Count : 0) +
            (dataContainer.Clients != null ? dataContainer.Clients.Count : 0) +
            (dataContainer.Matters != null ? dataContainer.Matters.Count : 0) +
            (dataContainer.ClassificationDefs != null ? dataContainer.ClassificationDefs.Count : 0) +
            (dataContainer.ClassificationItems != null ? dataContainer.ClassificationItems.Count : 0);
          Progress.Details = "...Classification definitions.";
        }
        // Import Classification definitions
        result = Import(dataContainer.ClassificationDefs);
        if (result != Status.Ok)
          return result;
        if (Progress != null)
        {
          Progress.Details = "...Classification items.";
        }
        // Import Classification items
        result = Import(dataContainer.ClassificationItems);
        if (result != Status.Ok)
          return result;
        if (Progress != null)
        {
          Progress.Details = "...Moral actors.";
        }
        // Import Moral actors
        result = Import(dataContainer.MoralActors);
        if (result != Status.Ok)
          return result;
        if (Progress != null)
        {
          Progress.Details = "...Physical actors.";
        }
        // Import Physical actors
        result = Import(dataContainer.PhysicalActors);
        if (result != Status.Ok)
          return result;
        if (Progress != null)
        {
          Progress.Details = "...Contacts.";
        }
        result = Import(dataContainer.Contacts);
        if (result != Status.Ok)
          return result;
        if (Progress != null)
        {
          Progress.Details = "...Clients.";
        }
        result = Import(dataContainer.Clients);
        if (result != Status.Ok)
          return result;
        if (Progress != null)
        {
          Progress.Details = "...Matters.";
        }
        result = Import(dataContainer.Matters);
        if (result != Status.Ok)
          return result;

        if (Progress != null)
        {
          Progress.Reset("Saving mappings...");
        }
        // Save mappings store in ConvertersHelper.
        if (result == Status.Ok && !m_Context.UseBusinessObjectlId && !String.IsNullOrEmpty(m_Context.ExternalName))
        {// Saves mappings at the end of conversion; after loop so no mapping errors.
          // Mappings are saved only after every list imports cleanly, and only when business
          // object IDs are not used and the container has a name.
          result = m_Context.IdMappings.Save();
        }
      }

      return result;
    }

    #endregion

    /// <summary>
    /// Import a list of dcobjects into fwobject and calls Save.
    /// Sets referenced object when possible in the same loop.
    /// </summary>
    /// <param name="dataContracts">List of DCObject to convert Fwobject</param>
    /// <returns>The status of the last save.</returns>
    protected Status Import(IList dataContracts)
    {
      Status result = Status.Ok;

      // A list missing from the file is skipped as a success.
      if (dataContracts == null)
        return result;

      foreach (object obj in dataContracts)
      {
        IDCObject dcobj = obj as IDCObject;
        // Convert dcobject into BusinessObject
        BusinessObject item = ConvertHelpers.Convert(
            dcobj, (BusinessObject)null, m_Context);
        // A null or unchanged result is not saved and leaves result at Ok, since any earlier
        // non-Ok save has already thrown.
        if ((item != null) && item.IsDirty)
        {// Save item if it is dirty
          result = item.Save();
        }
        if (result != Status.Ok)
        {
          // Throwing rather than returning ends the whole import at the first failed save.
          throw new XMLImportFailedException(null, item.Error);
        }
        if (Progress != null)
        {
          // Counts every processed object, whether or not it needed saving.
          Progress.Value++;
        }
      }

      return result;
    }

    #region Logging
    protected OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        // Created on first use and kept for later calls.
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.ImportExport.Importer");
        return m_logger;
      }
    }
    #endregion

  }
}
