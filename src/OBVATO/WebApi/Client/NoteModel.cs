/*
 * Holds a note's text and an optional date.
 */
using System;

namespace OBVATO.WebApi.Client
{
    public class NoteModel
    {
        public string Value { get; set; }
        public DateTime? Date { get; set; }
    }
}
