/*
 * Filters for an actor list: name text, an optional actor type, an explicit id set and a
 * MinuteBook flag.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class ActorListForm : ListForm
    {
        public string Name { get; set; }
        public ActorType? Type { get; set; }
        public int[] ActorIds { get; set; }
        public bool MinuteBook { get; set; }
    }
}
