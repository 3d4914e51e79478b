/*
 * Plain data holder linking a person to a role, with optional since, start and end dates.
 */
using System;

namespace OBVATO.ImportExport.Poco
{
    public class ContactPoco
    {
        public ActorPoco Person { get; set; }

        public string Role { get; set; }

        public DateTime? Since { get; set; }

        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }
    }
}
