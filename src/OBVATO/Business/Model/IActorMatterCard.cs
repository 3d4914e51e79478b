/*
 * Describes the card data for an actor on a matter: names, addresses, responsible and respondent
 * ids, a number and email references.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.UIViewModel;

using OBVATO.Core.Communication;
using OBVATO.Core.Communication.Email;

namespace OBVATO.Business.Model
{
    public interface IActorMatterCard
    {
        String ActorName { get; }

        IEnumerable<Address> ActorAddresses { get; }

        String ResponsibleName { get; }

        int? ResponsibleId { get; set; }

        String Number { get; set; }

        int? RespondentId { get; set; }
        String RespondentName { get; }
        /// <summary>
        /// The corresponding address is exposed both as text and as an address object.
        /// </summary>
        String CorrespondingAddress { get; }
        Address CorrespondingAddressRef { get; set; }

        EmailRefCollectionModel Emails { get; }
    }
}
