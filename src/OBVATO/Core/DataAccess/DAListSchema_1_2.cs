/*
 * Declares list schema 1.2 on top of 1.1, with its own table and stored-procedure script, four
 * extra definition flags and an item code. Both mapping overrides call the 1.1 method first, so
 * the new columns follow the existing ones on the same mapper.
 */
using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.List;

namespace OBVATO.Core.DataAccess
{
  public class DAListSchema_1_2 : DAListSchema_1_1
  {
    private Logger m_logger;

    public DAListSchema_1_2(DbStorage storage)
      : this(new Version(1, 2), storage)
    {
    }

    public DAListSchema_1_2(Version version, DbStorage storage)
      : base(version, storage)
    {
    }

    #region DASchema overrides

    protected override QueryBuilder BuildCreateQuery()
    {
      // Unlike 1.1, this script has no data resource.
      return Storage.CreateQueryBuilder() + ListSchemaRes_1_2.tables + ListSchemaRes_1_2.storedprocs;
    }

    protected override void BuildClassificationDefMapping(StorageAttributesMapper mapper)
    {
      base.BuildClassificationDefMapping(mapper);

      // The column is_alwaysvisible is written without an underscore between the words.
      mapper.AddMapping(ClassificationDefAttributes.IsObligatory, "is_obligatory");
      mapper.AddMapping(ClassificationDefAttributes.IsUnique, "is_unique");
      mapper.AddMapping(ClassificationDefAttributes.IsDeprecated, "is_deprecated");
      mapper.AddMapping(ClassificationDefAttributes.IsAlwaysVisible, "is_alwaysvisible");
    }

    protected override void BuildClassificationItemMapping(StorageAttributesMapper mapper)
    {
      base.BuildClassificationItemMapping(mapper);

      // The item code column is added after the 1.1 item columns.
      mapper.AddMapping(ClassificationItemAttributes.Code, "code");
    }

    #endregion

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger(@"OBVATO.Core.DataAccess.DAListSchema_1_2");
        }

        return m_logger;
      }
    }
  }
}
