/*
 * Keeps a fixed table, built once when the singleton is constructed, that maps a class id to the
 * places where objects of that class are referenced by id from other entities. Each
 * MetaDataDependency names the entity, the attribute holding the data, the property that carries
 * the id and a discriminator, and it can also name an attribute with class ids that narrow which
 * records apply. Get looks the table up by class id and can filter by discriminator. Only
 * FinancialTemplate is registered, with four entries.
 */
using OBVATO.Utilities;
using OBVATO.Utilities.Base;
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core
{
  /// <summary>
  /// Class that represents meta data persistent entries that are used in other entities.
  /// Example: FinancialTemplate meta data class holds the name of the template. It can be used in Matter, Client, etc.
  /// It is important that other objects do not hold hard dependency on these objects, i.e do not store the real name
  /// in this example, since it can be changed and it would be automatically refreshed on every object where it 
  /// can be used.
  /// </summary>
  public class MetaDataDependencies : Singleton<MetaDataDependencies>
  {
    private Dictionary<int, IEnumerable<MetaDataDependency>> m_Dependencies;

    private void Initialize()
    {
      // Tracked entities here
      // 1. Financial template

      m_Dependencies = new Dictionary<int, IEnumerable<MetaDataDependency>>();

      // Statement and invoice template ids in metadata objects are narrowed by ObjectClassId:
      // statements to InfoBureau, and invoices to the ids from GetDerivedClassIds for Matter plus
      // InfoBureau. The same two ids in client data are not filtered.
      m_Dependencies[ClassIds.Get(typeof(FinancialTemplate))] = new MetaDataDependency[] {
                                                                             new MetaDataDependency(BusinessEntity.MetaData,
                                                                                                    MetaDataAttributes.MetaDataObject,
                                                                                                    "AccountStatementTemplateId", FinancialTemplateType.Statement,
                                                                                                    MetaDataAttributes.ObjectClassId, new object[] { ClassIds.Get(typeof(InfoBureau)) }),
                                                                             new MetaDataDependency(BusinessEntity.MetaData,
                                                                                                    MetaDataAttributes.MetaDataObject,
                                                                                                    "InvoiceTemplateId", FinancialTemplateType.Invoice,
                                                                                                    MetaDataAttributes.ObjectClassId, 
                                                                                                    new object[] { ClassIds.GetDerivedClassIds(typeof(Matter), true), ClassIds.Get(typeof(InfoBureau)) }),
                                                                             new MetaDataDependency(MatterEntity.ClientBO,
                                                                                                    ClientBOAttributes.ClientData,
                                                                                                    "AccountStatementTemplateId", FinancialTemplateType.Statement),
                                                                             new MetaDataDependency(MatterEntity.ClientBO,
                                                                                                    ClientBOAttributes.ClientData,
                                                                                                    "InvoiceTemplateId", FinancialTemplateType.Invoice)
                                                                       };
	}

    private MetaDataDependencies()
    {
      Initialize();
    }

    public IEnumerable<MetaDataDependency> Get(int objectClassId, object discriminator = null)
    {
      IEnumerable<MetaDataDependency> dependencies = null;
      // An unknown class id returns null, not an empty sequence.
      if (!m_Dependencies.TryGetValue(objectClassId, out dependencies))
      {
          return null;
      }
      // The match uses Equals, so the argument must have the stored type:
      // FinancialTemplateType.Invoice finds the two invoice entries, while a boxed int of the same
      // value finds none. A filtered call returns a new array; an unfiltered one returns the
      // stored sequence.
      if (discriminator != null)        
        return dependencies.Where(x => x.Discriminator != null
                                       && x.Discriminator.Equals(discriminator)).ToArray();

      return dependencies;
    }
  }

  public class MetaDataDependency
  {
    /// <summary>
    /// Leaves every property null.
    /// </summary>
    public MetaDataDependency() { }

    /// <summary>
    /// Leaves ClassIdsAttribute and ClassIdsFilter null, meaning no class narrowing.
    /// </summary>
    public MetaDataDependency(Enum dependentEntity, Enum attribute, string propertyName, object discriminator)
      : this(dependentEntity, attribute, propertyName, discriminator, null, null) { }

    public MetaDataDependency(Enum dependentEntity, Enum attribute, string propertyName, object discriminator, 
                              Enum classIdAttribute, params object[] filterClassIds)
    {
      Entity = dependentEntity;
      Attribute = attribute;
      PropertyName = propertyName;
      Discriminator = discriminator;
      // The filter is set only when an attribute and at least one id argument are given; otherwise
      // both properties stay null.
      if (classIdAttribute != null && filterClassIds != null && filterClassIds.Length > 0)
      {
        ClassIdsAttribute = classIdAttribute;

        var ids = new HashSet<int>();

        // Each argument may be an int or an IEnumerable<int>, which is flattened through CastTo;
        // any other type is skipped, and duplicates collapse in the HashSet, so passing {[5,7], 5}
        // gives ids 5 and 7.
        foreach (var classId in filterClassIds)
        {
            if (classId is IEnumerable<int>)
            {
                foreach (var id in classId.CastTo<IEnumerable<int>>())
                {
                    ids.Add(id);
                }
            }
            else if (classId is int)
            {
                ids.Add(classId.CastTo<int>());
            }

        }
        ClassIdsFilter = ids.ToArray();
      }
    }    

    public object Discriminator { get; set; }
    public Enum Entity { get; set; }
    public Enum Attribute { get; set; }
    public int[] ClassIdsFilter { get; set; }
    public Enum ClassIdsAttribute { get; set; }    
    public string PropertyName { get; set; }    
  }
}
