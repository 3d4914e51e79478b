/*
 * Names a conflict entity with a registration key and an active flag.
 */
namespace OBVATO.Conflict.Data
{
    public class ConflictEntity
    {
        public string Name { get; set; }
        public string RegistrationKey { get; set; }
        public bool IsActive { get; set; }
    }
}
