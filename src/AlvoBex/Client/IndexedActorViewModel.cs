/*
 * Actor row whose Address and City are read-only values taken from the first entry in Addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace AlvoBex.Client
{
    public class IndexedActorViewModel
    {
        public IndexedActorViewModel()
        {
        }

        public int Id { get; set; }

        public ActorType Type { get; set; }

        public Gender? Gender { get; set; }

        public bool IsLawyer { get; set; }

        public string DisplayName { get; set; }

        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }

        public IEnumerable<AddressViewModel> Addresses { get; set; }

        public string Address
        {
            get
            {
                // A null or empty list yields an empty string, not null; with two addresses, only
                // the first one's FormatedAddress is shown.
                if (this.Addresses == null || !this.Addresses.Any()) return string.Empty;
                return this.Addresses.First().FormatedAddress;
            }
        }


        public string City
        {
            get
            {
                // Same rule as Address, reading City from the first entry.
                if (this.Addresses == null || !this.Addresses.Any()) return string.Empty;
                return this.Addresses.First().City;
            }
        }

        public string OtherResult { get; set; }

    }

    public class AddressViewModel
    {
        public int Id { get; set; }
        public string FormatedAddress { get; set; }
        public string City { get; set; }
    }
}
