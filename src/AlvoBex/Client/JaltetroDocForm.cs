using System;
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;

namespace AlvoBex.Client
{
    /// <summary>
    /// ATJaltetro.UpdateJaltetroDoc posts this whole form. Id selects the document address and the full
    /// object is the JSON body.
    /// </summary>
    public class JaltetroDocForm
    {
        public int Id { get; set; }
        public int? ActorId { get; set; }
        public string Name { get; set; }
        public DateTime? UserDefinedDate { get; set; }
        public bool KeepUserDefinedDate { get; set; }
        public List<NoteForm> Notes { get; set; }
        public List<ClassificationItemLinkForm> Classifications { get; set; }
        public JaltetroDocSavingMethod SavingMethod { get; set; }
        public int? FolderId { get; set; }

    }

}
