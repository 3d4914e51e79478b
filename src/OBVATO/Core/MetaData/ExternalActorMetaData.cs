/*
 * Carries an external actor's data as plain auto-properties: name, company, gender, title,
 * language, validity dates, a note, and lists of addresses, emails, phones, classifications and id
 * numbers. Setting these properties never calls NotifyPropertyChanged. Each nested class describes
 * one list item and carries its own ExternalId string. The internal factory builds fresh instances
 * from a lambda.
 */
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Newtonsoft.Json;

namespace OBVATO.Core.MetaData
{
    public class ExternalActorMetaData : BaseMetaData
    {
        //Public properties
        public string ActorFirstName { get; set; }
        public string ActorLastName { get; set; }
        public string CompanyExternalId { get; set; }
        public string CompanyName { get; set; }
        public string Gender { get; set; }
        public string Title { get; set; }
        public string Language { get; set; }
        /// <summary>
        /// Start and End are nullable, so either bound may be absent; nothing here checks that
        /// Start comes before End.
        /// </summary>
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public string Note { get; set; }        
        /// <summary>
        /// The five lists stay null until assigned, so readers must check for null before iterating
        /// them.
        /// </summary>
        public List<ExternalActorAddress> Addresses { get; set; }
        public List<ExternalActorEmail> Emails { get; set; }
        public List<ExternalActorPhone> Phones { get; set; }
        public List<ExternalActorClassification> Classifications { get; set; }
        public List<ExternalActorIdNumber> IdNumbers { get; set; }

        public class ExternalActorAddress
        {
            public string ExternalId { get; set; }
            public string Address { get; set; }
            public string PostalCode { get; set; }
            public string City { get; set; }
            public string Province { get; set; }
            public string Country { get; set; }
            public DateTime? Start { get; set; }
            public DateTime? End { get; set; }
        }

        public class ExternalActorEmail
        {
            public string ExternalId { get; set; }
            public string Address { get; set; }
            public string Type { get; set; }
            public DateTime? Start { get; set; }
            public DateTime? End { get; set; }
        }

        public class ExternalActorPhone
        {
            public string ExternalId { get; set; }
            public string Number { get; set; }
            public string Type { get; set; }
            public DateTime? Start { get; set; }
            public DateTime? End { get; set; }
        }

        /// <summary>
        /// A classification is given as a Definition and an Item, both kept as text.
        /// </summary>
        public class ExternalActorClassification
        {
            public string ExternalId { get; set; }
            public string Definition { get; set; }
            public string Item { get; set; }
        }

        /// <summary>
        /// Pairs a Description with a Number, both strings, so a number keeps any leading zeros or
        /// separators.
        /// </summary>
        public class ExternalActorIdNumber
        {
            public string ExternalId { get; set; }
            public string Description { get; set; }
            public string Number { get; set; }
        }
    }

    internal class ExternalActorMetaDataFactory : MetaDataFactoryRegister<ExternalActorMetaData>
    {
        public ExternalActorMetaDataFactory() : base(() => new ExternalActorMetaData()) { }
    }
}
