using OBVATO.Core.Serialization;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// An action waiting in the hub's key-value store under a key (sent by e-mail, or run after
    /// a login or a registration): stored as JSON that names its concrete type, read back as that
    /// type (BTAction).
    /// </summary>
    public abstract class BaseAction : SerializableObject
    {
    }
}
