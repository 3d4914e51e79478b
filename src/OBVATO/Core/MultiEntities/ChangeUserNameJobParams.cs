using System.Collections.Generic;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Parameters of a "ChangeUserNameJob" (JSON in the job): the old and new user names and the
    /// entities where the user is renamed, each marked once done.
    /// </summary>
    public class ChangeUserNameJobParams
    {
        public string OldUserName { get; set; }
        public string NewUserName { get; set; }
        public List<ChangeUserNameEntity> Entities { get; set; }

        /// <summary>
        /// One entity of the user, by key, with its application environment.
        /// </summary>
        public class ChangeUserNameEntity
        {
            public string EntityKey { get; set; }
            public string AppEnvKey { get; set; }
            public bool Completed { get; set; }
        }
    }
}
