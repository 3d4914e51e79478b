/*
 * Builds a published-file report row. It copies the id, name, matter number and publish date, and
 * loads the names of the actors the file is published to. Those names come from a literal
 * criterion built on BTPublishing's subquery for this file id.
 */
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    public class RpPublishedFile
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string MatterNumber { get; set; }

        public List<string> Assignees { get; set; }

        public DateTime? CreatedDate { get; set; }

        public RpPublishedFile(PublishedFileReportItem data)
        {
            this.Id = data.Id;
            this.Name = data.Name;
            this.MatterNumber = data.MatterNumber;
            var actors = new IndexedActorCollection(data.Context);
            var status = actors.Load(new Criterion(null, null, BTPublishing.GetActorIdsPublishedToSubQuery(data.Id,data.Context), Criterion.Operators.Literal));
            // On any status other than Success, Assignees stays null rather than empty.
            if (status == Status.Success)
            {
                Assignees = actors.Select(x => x.CastTo<IndexedActor>().Name).ToList();
            }
            this.CreatedDate = data.PublishedDate;
        }
    }
}
