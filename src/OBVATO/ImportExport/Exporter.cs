#region Imports

using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.DataContracts;

using OBVATO.Utilities.Logging;
using System.Xml;
using System.Runtime.Serialization;

#endregion
namespace OBVATO.ImportExport
{
  public class Exporter
  {
    #region Data containers
    protected ConverterContext m_Context;
    #endregion
    #region Logging
    private OBVATO.Utilities.Logging.Logger m_logger;
    #endregion

    #region Constructor(s)
    public Exporter(Context context, string externalId = "")
    {
      System.Diagnostics.Debug.Assert(context != null);
      m_Context = new ConverterContext(context);
      ExternalId = externalId;
      ExportClassifications = true;
    }
    #endregion

    #region Properties
    public string ExternalId { get; set; }

    public bool ExportClassifications { get; set; }
    #endregion

    #region Export in XML files methods
    /// <summary>
    /// Exports matters of a list using the current context.
    /// </summary>
    /// <param name="fileName">Where to export</param>
    /// <param name="matters">Matters to export</param>
    /// <returns>True if export is successful</returns>
    public bool ExportMatters(string fileName, IEnumerable<Matter> matters, JCProgress progress = null)
    {
      DCJCDataContainer container = ExportMatters(matters, progress);
      if (container != null)
      {
        WriteContainerXML(fileName, container, progress);
        return true;
      }
      else
        return false;
    }
    #endregion
    #region Export methods
    /// <summary>
    /// Exports a single matter using the current context.
    /// </summary>
    /// <param name="matter">Matter to export</param>
    /// <returns>The filled data container; otherwise null.</returns>
    public DCJCDataContainer ExportMatter(Matter matter, JCProgress progress = null)
    {
      return ExportMatters(new Matter[] { matter }, progress);
    }

    /// <summary>
    /// Export matters of a list using the current context.
    /// </summary>
    /// <param name="matters">List of matters to export</param>
    /// <returns>The filled data container; otherwise null.</returns>
    public DCJCDataContainer ExportMatters(IEnumerable<Matter> matters, JCProgress progress = null)
    {
      // Factory registration is done before any converter is created below; the file-writing
      // overload reaches it too, through this method.
      OBVATO.Utilities.Singleton<ConverterFactories>.Instance.Initialise();

      string externalId = ExternalId;
      // Without an external ID there is nothing to name the container with, so null is returned
      // and the file overload writes nothing and reports false.
      if (String.IsNullOrEmpty(externalId))
        return null;
      if (progress != null)
      {
        progress.Reset("Exporting matters...");
      }
      using (OBVATO.Utilities.Logging.LoggerHelper.CreateMethodLogger(this.Log, "ExportMatter(Matter matter, ...)"))
      {
        if (m_Context != null)
        {
          // Export tags each object with its business object Id; an importer whose ExternalId
          // matches InstanceName switches to the same mode.
          m_Context.UseBusinessObjectlId = true;
          DCJCDataContainer container = new DCJCDataContainer()
          {
            InstanceName = externalId
          };
          List<IClassificableObject> classificableObjects = new List<IClassificableObject>();

          // Actors come from intervenors, from the targets of intervenor relations, and from the
          // actor of a corporate book matter; keying by Id leaves one entry per actor.
          IEnumerable<Actor> matterActors = GetMatterActors(matters, progress);
          // Load all actors realted to them (PhysicalActor to MoralActor; Contact to Actor)
          ICollection<Actor> sortedActors = GetRelatedActors(matterActors).Values;
          // Contacts are taken only from the matter actors, not from the related actors added just
          // above.
          List<Contact> relatedContacts = GetActorsContacts(matterActors);
          // This and the next line are lazy iterators; they run again each time they are
          // enumerated, here for the classifications and again when contacts and clients are read.
          IEnumerable<Intervenor> matterIntervenors = GetMatterIntervenors(matters, progress);
          IEnumerable<IntervenorRelation> matterIntervenorRelations = GetIntervenorRelations(matterIntervenors, progress);
          IEnumerable<ClientBO> matterClients = GetMatterClients(sortedActors);

          // Intervenors and their relations always add their classifications; only actors, matters
          // and clients depend on this flag.
          if (ExportClassifications)
          {
            classificableObjects.AddRange(sortedActors);
            classificableObjects.AddRange(matters);
          }

          classificableObjects.AddRange(matterIntervenors);
          classificableObjects.AddRange(matterIntervenorRelations);

          if (ExportClassifications)
          {
            classificableObjects.AddRange(matterClients);
          }

          // Classifications are written first so the file holds the definitions and items before
          // the records that refer to them, matching the import order.
          DoExportClassifications(container, classificableObjects, progress);
          DoExportActors(container, sortedActors, progress);
          DoExportContacts(container, relatedContacts, progress);
          DoExportClients(container, matterClients, progress);
          DoExportMatters(container, matters, progress);

          return container;
        }

      }

      return null;
    }
    /// <summary>
    /// Exports actors of a list using the current context.
    /// </summary>
    /// <param name="fileName">What file to write the export results</param>
    /// <param name="actors">Actors to export</param>
    /// <returns>True if export is successful</returns>
    public bool ExportActors(string fileName, IEnumerable<Actor> actors, JCProgress progress = null)
    {
      DCJCDataContainer container = ExportActors(actors, progress);
      if (container != null)
      {
        WriteContainerXML(fileName, container, progress);
        return true;
      }
      else
        return false;
    }
    /// <summary>
    /// Exports a single actor using the current context.
    /// </summary>
    /// <param name="actor">Actor to export</param>
    /// <returns>The filled data container; otherwise null.</returns>
    public DCJCDataContainer ExportActor(Actor actor, JCProgress progress = null)
    {
      return ExportActors(new Actor[] { actor }, progress);
    }
    /// <summary>
    /// Export actors of a list using the current context.
    /// </summary>
    /// <param name="actors">List of actors to export</param>
    /// <returns>The filled data container; otherwise null.</returns>
    public DCJCDataContainer ExportActors(IEnumerable<Actor> actors, JCProgress progress = null)
    {
      OBVATO.Utilities.Singleton<ConverterFactories>.Instance.Initialise();

      string externalId = ExternalId;
      if (String.IsNullOrEmpty(externalId))
        return null;
      if (progress != null)
      {
        progress.Reset("Exporting actors...");
      }
      using (OBVATO.Utilities.Logging.LoggerHelper.CreateMethodLogger(this.Log, "ExportActors(string fileName, ...)"))
      {
        if (m_Context != null)
        {
          m_Context.UseBusinessObjectlId = true;
          DCJCDataContainer container = new DCJCDataContainer()
          {
            InstanceName = externalId
          };

          // Load all actors realted to them (PhysicalActor to MoralActor; Contact to Actor)
          ICollection<Actor> sortedActors = GetRelatedActors(actors).Values;
          List<Contact> relatedContacts = GetActorsContacts(actors);

          if (ExportClassifications)
          {
            // When ExportClassifications is off, ClassificationItems and ClassificationDefs are
            // never assigned and stay whatever the new container holds by default.
            DoExportClassifications(container, sortedActors, progress);
          }

          DoExportActors(container, sortedActors, progress);
          DoExportContacts(container, relatedContacts, progress);

          return container;
        }
      }

      return null;
    }
    #endregion

    #region Export to XML file
    /// <summary>
    /// Writes the data container domain objects to an XML file.
    /// </summary>
    /// <param name="fileName">File name.</param>
    /// <param name="dataContainer">Container to save.</param>
    /// <param name="progress">Show progress, if any.</param>
    protected void WriteContainerXML(string fileName, DCJCDataContainer dataContainer, JCProgress progress = null)
    {
      XmlWriterSettings settings = new XmlWriterSettings()
      {
        Indent = true,
        IndentChars = "  ",
        NewLineChars = "\r\n",
        NewLineHandling = NewLineHandling.Replace
      };
      if (progress != null)
      {
        progress.Details = string.Format("Writing XML : {0} ...", fileName);
      }
      // XmlWriter.Create overwrites an existing file. An exception from the serializer propagates
      // to the caller, and the writer is still disposed.
      using (XmlWriter xml = XmlWriter.Create(fileName, settings))
      {
        DataContractSerializer serializer = new DataContractSerializer(dataContainer.GetType());
        serializer.WriteObject(xml, dataContainer);
      }
      if (progress != null)
      {
        // The progress value moves by one for the whole file, not once per object.
        progress.IncrementValue(null, null);
      }
    }
    #endregion

    #region Data containers Converters
    /// <summary>
    /// Convert classifications into DCJCDataContainer object.
    /// </summary>
    /// <param name="dataContainer">Object to insert result into.</param>
    /// <param name="classificableObjects">List of objects to get classification from.</param>
    protected void DoExportClassifications(DCJCDataContainer dataContainer, IEnumerable<IClassificableObject> classificableObjects, JCProgress progress = null)
    {
      // Load all classification links
      List<ClassificationItemLink> classificationItemLinks = GetClassificationItemLinks(classificableObjects).ToList();

      // Load all classification items/defs
      Dictionary<int, ClassificationItem> usedClassificationItems = GetUsedClassificationitems(classificationItemLinks);
      ClassificationItemConverter itemConverter = new ClassificationItemConverter(m_Context);
      // A link whose item did not load gives a null entry; it is skipped here and is also left out
      // of the definitions that follow.
      dataContainer.ClassificationItems = usedClassificationItems.Values.Where(x => x != null).Select(x => itemConverter.Convert(x)).ToList();

      Dictionary<int, ClassificationDef> usedClassificationDefs = GetUsedClassificationDefs(usedClassificationItems.Values.Where(x => x != null));
      ClassificationDefConverter defConverter = new ClassificationDefConverter(m_Context);
      dataContainer.ClassificationDefs = usedClassificationDefs.Values.Select(x => defConverter.Convert(x)).ToList();
    }

    /// <summary>
    /// Convert OBVATO actors into DCJCDataContainer object.
    /// </summary>
    /// <param name="dataContainer">Object to insert result into.</param>
    /// <param name="actors">List of actors to convert.</param>
    protected void DoExportActors(DCJCDataContainer dataContainer, IEnumerable<Actor> actors, JCProgress progress = null)
    {
      ActorConverter actorConverter = new ActorConverter(m_Context);
      // Actors that are neither moral nor physical are dropped. If the converter returns another
      // type, the "as" cast leaves a null entry in the list.
      dataContainer.MoralActors = actors.Where(actor => actor is MoralActor).Select(actor => actorConverter.Convert(actor) as DCMoralActor).ToList();
      dataContainer.PhysicalActors = actors.Where(actor => actor is PhysicalActor).Select(actor => actorConverter.Convert(actor) as DCPhysicalActor).ToList();

      // Converters still fill Classifications, so the lists are emptied after conversion when
      // classifications are not exported. A null field and an empty list can mean different things
      // in the file.
      if (!ExportClassifications)
      {
        if (dataContainer.PhysicalActors != null)
        {
          foreach (DCPhysicalActor actor in dataContainer.PhysicalActors)
          {
            actor.Classifications = null;
          }
        }
        if (dataContainer.MoralActors != null)
        {
          foreach (DCMoralActor actor in dataContainer.MoralActors)
          {
            actor.Classifications = null;
          }
        }
      }
    }

    private void DoExportContacts(DCJCDataContainer dataContainer, IEnumerable<Contact> contacts, JCProgress progress = null)
    {
      ContactConverter converter = new ContactConverter(m_Context);

      dataContainer.Contacts = contacts.Select(x => converter.Convert(x)).ToList();
    }

    private void DoExportClients(DCJCDataContainer dataContainer, IEnumerable<ClientBO> clients, JCProgress progress = null)
    {
      ClientConverter converter = new ClientConverter(m_Context);
      dataContainer.Clients = clients.Select(x => converter.Convert(x)).ToList();

      if (!ExportClassifications)
      {
        if (dataContainer.Clients != null)
        {
          // The loop variable is called matter but holds a client.
          foreach (DCClient matter in dataContainer.Clients)
          {
            matter.Classifications = null;
          }
        }
      }
    }

    private void DoExportMatters(DCJCDataContainer dataContainer, IEnumerable<Matter> matters, JCProgress progress)
    {
      MatterConverter converter = new MatterConverter(m_Context);

      dataContainer.Matters = matters.Select(x => converter.Convert(x)).ToList();

      if (!ExportClassifications)
      {
        if (dataContainer.Matters != null)
        {
          foreach (DCMatter matter in dataContainer.Matters)
          {
            matter.Classifications = null;
          }
        }
      }
    }
    #endregion

    #region Domain
    protected List<Contact> GetActorsContacts(IEnumerable<Actor> actors)
    {
      List<Contact> result = new List<Contact>();

      foreach (Actor actor in actors)
      {
        // Contacts are not deduplicated; a contact reachable from two actors in the input appears
        // twice.
        if (actor.Contacts.Count > 0)
          result.AddRange(actor.Contacts);
      }

      return result;
    }
    /// <summary>
    /// Loads ClientBO objects from a list of actors.
    /// </summary>
    /// <param name="actors">List of matter's actors.</param>
    /// <returns>Clients linked to the actors.</returns>
    protected IEnumerable<ClientBO> GetMatterClients(IEnumerable<Actor> actors)
    {
      ClientBOCollection result = new ClientBOCollection(m_Context);

      // An empty actor list skips the query and returns an empty collection, since an In criterion
      // with no values may not be valid.
      if (actors != null && actors.Any())
      {
        // The two 0u arguments are passed to Load unchanged, so no paging values are set here.
        result.Load(new Criterion(MatterEntity.ClientBO, ClientBOAttributes.ActorId,
            actors.Select(x => x.Id).ToArray(), Criterion.Operators.In, null), 0u, 0u);
      }

      return result;
    }
    /// <summary>
    /// Returns a list distinct actors merged with their related actors.
    /// </summary>
    /// <param name="actors">Current actors list.</param>
    /// <returns>Updated based on original actors with actor relations</returns>
    protected Dictionary<int, Actor> GetRelatedActors(IEnumerable<Actor> actors)
    {
      // ToDictionary throws ArgumentException if the input holds the same actor Id twice; callers
      // must pass distinct actors.
      Dictionary<int, Actor> result = actors.ToDictionary(x => x.Id);

      // Only one level is followed: the company of a related actor, or the contacts of a company
      // that was added, are not pulled in.
      foreach (Actor actor in actors)
      {
        if (actor is PhysicalActor)
        {// Adds parent company
          MoralActor company = (actor as PhysicalActor).Company;
          if (company != null)
          {
            if (!result.ContainsKey(company.Id))
            {
              result.Add(company.Id, company);
            }
          }
        }
        // Add related actors from contact's list.
        IEnumerable<Actor> relatedActors = actor.Contacts.Select(x => x.Actor);
        foreach (Actor relatedActor in relatedActors)
        {
          if (!result.ContainsKey(relatedActor.Id))
          {
            result.Add(relatedActor.Id, relatedActor);
          }
        }
      }
      return result;
    }

    private IEnumerable<Actor> GetMatterActors(IEnumerable<Matter> matters, JCProgress progress)
    {
      Dictionary<int, Actor> matterActors = new Dictionary<int, Actor>();

      foreach (Matter matter in matters)
      {
        foreach (Actor actor in matter.Intervenors.Select(x => x.Actor))
        {
          // Assigning by key instead of calling Add lets the same actor occur in several matters
          // and roles without raising an error.
          matterActors[actor.Id] = actor;
        }
        IntervenorRelationCollection allIntervenorRelations =
          matter.Intervenors.LoadRelatedRelations(null);
        foreach (Actor actor in allIntervenorRelations.Select(x => x.RelatedTo))
        {
          matterActors[actor.Id] = actor;
        }
        if (matter is CorporateBookMatter)
        {
          CorporateBookMatter matterCB = matter as CorporateBookMatter;
          matterActors[matterCB.ForActorId] = matterCB.ForActor;
        }
      }
      ActorCollection result = new ActorCollection(m_Context);

      // Tracking is stopped so that adding already-loaded actors to this collection does not mark
      // them as new or changed.
      result.Tracker.Stop();
      result.AddRange(matterActors.Values);
      // Addresses, classifications, contacts, e-mails, phones and properties are fetched in bulk
      // for the whole set so the converters do not load them one actor at a time.
      result.FetchAddresses();
      result.FetchClassifications();
      result.FetchContacts();
      result.FetchEmails();
      result.FetchPhones();
      result.FetchProperties();

      return result;
    }

    private IEnumerable<IntervenorRelation> GetIntervenorRelations(IEnumerable<Intervenor> intervenors, JCProgress progress)
    {
      foreach (Intervenor intervenor in intervenors)
      {
        foreach (IntervenorRelation relation in intervenor.Relations)
        {
          yield return relation;
        }
      }
    }

    private IEnumerable<Intervenor> GetMatterIntervenors(IEnumerable<Matter> matters, JCProgress progress)
    {
      foreach (Matter m in matters)
      {
        foreach (Intervenor intervenor in m.Intervenors)
        {
          yield return intervenor;
        }
      }
    }
    /// <summary>
    /// List all classification links of a list of objects.
    /// </summary>
    /// <param name="classificableObjects">List of classificable objects.</param>
    /// <returns></returns>
    protected IEnumerable<ClassificationItemLink> GetClassificationItemLinks(IEnumerable<IClassificableObject> classificableObjects)
    {
      foreach (IClassificableObject c in classificableObjects)
      {
        foreach (ClassificationItemLink itemLink in c.Classifications)
        {
          yield return itemLink;
        }
      }
    }
    /// <summary>
    /// List all classification items used via their links.
    /// </summary>
    /// <param name="classificationItemLinks"></param>
    /// <returns></returns>
    protected Dictionary<int, ClassificationItem> GetUsedClassificationitems(IEnumerable<ClassificationItemLink> classificationItemLinks)
    {
      Dictionary<int, ClassificationItem> result =
       new Dictionary<int, ClassificationItem>();

      foreach (ClassificationItemLink itemLink in classificationItemLinks)
      {
        // Only the first link for each item Id is kept; every later link to that item adds
        // nothing.
        if (!result.ContainsKey(itemLink.ClassificationItemId))
        {
          result.Add(itemLink.ClassificationItemId, itemLink.ClassificationItem);
        }
      }
      return result;
    }
    /// <summary>
    /// List all classification definitions used via their item.
    /// </summary>
    /// <param name="classificationItems"></param>
    /// <returns></returns>
    protected Dictionary<int, ClassificationDef> GetUsedClassificationDefs(IEnumerable<ClassificationItem> classificationItems)
    {
      Dictionary<int, ClassificationDef> result =
       new Dictionary<int, ClassificationDef>();

      foreach (ClassificationItem item in classificationItems)
      {
        if (!result.ContainsKey(item.ClassificationDefId))
        {
          // Definitions are found only through items, so a definition with no used item is never
          // exported.
          result.Add(item.ClassificationDefId, item.Definition);
        }
      }
      return result;
    }
    #endregion    
    #region Logging
    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.ImportExport.Exporter");
        return m_logger;
      }
    }
    #endregion
  }
}
