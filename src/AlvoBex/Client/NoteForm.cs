/*
 * Input shape for a note: an Id, the text Value and an optional Date.
 */
using System;

namespace AlvoBex.Client
{
    public class NoteForm
    {
        public int Id { get; set; }
        public string Value { get; set; }
        public DateTime? Date { get; set; }
    }
}
