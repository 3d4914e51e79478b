/*
 * Holds a conflict-search result for reporting. RpConflictInterest is the header, with the search
 * text and a creation timestamp. It holds a list of RpConflictInterestItem rows, each copied field
 * by field from a ConflictReportItem.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
   public class RpConflictInterest
   {
        public string SearchInfo { get; set; }

        public DateTime When { get; set; }

        /// <summary>
        /// The constructor does not create this list, so it stays null until a caller assigns it.
        /// </summary>
        public List<RpConflictInterestItem> Items { get; set; }
        public RpConflictInterest()
        {
            // Stamped with local time when the object is constructed.
            this.When = DateTime.Now;
        }
   }

   public class RpConflictInterestItem
   {
        /// <summary>
        /// Copies all sixteen properties one to one. OtherNames is an array assignment, so the row
        /// and the model share the same array instance.
        /// </summary>
        public RpConflictInterestItem(ConflictReportItem model)
        {
            this.Result = model.Result;
            this.Source = model.Source;
            this.Associate = model.Associate;
            this.SourceId = model.SourceId;
            this.ExternalId = model.ExternalId;
            this.Number = model.Number;
            this.Description = model.Description;
            this.Relation = model.Relation;
            this.Entity = model.Entity;
            this.OtherNames = model.OtherNames;
            this.Address = model.Address;
            this.OpenedOn = model.OpenedOn;
            this.ClosedOn = model.ClosedOn;
            this.Deleted = model.Deleted;
            this.Id = model.Id;
            this.MatterType = model.MatterType;
        }

        public string Result { get; set; }
        public string Source { get; set; }
        public string Associate { get; set; }
        public string Number { get; set; }
        public string Description { get; set; }
        public string Relation { get; set; }
        public string Entity { get; set; }
        public string[] OtherNames { get; set; }
        public string Address { get; set; }
        public DateTime? OpenedOn { get; set; }
        public DateTime? ClosedOn { get; set; }
        public bool Deleted { get; set; }
        public int? ExternalId { get; set; }
        public int? SourceId { get; set; }
        public int? Id { get; set; }
        public string MatterType { get; set; } 
    }
}
