/*
 * Audit metadata holding an old and a new value as plain strings, with its creator registered
 * through MetaDataFactoryRegister.
 */
namespace OBVATO.Core
{
  public class GenericAuditMetadata : BaseMetaData
  {
    public string OldValue { get; set; }
    public string NewValue { get; set; }
  }

  public class GenericAuditMetadataFactory : MetaDataFactoryRegister<GenericAuditMetadata>
  {
    public GenericAuditMetadataFactory() : base(() => { return new GenericAuditMetadata(); }) { }
  }
}
