using System;
using System.Collections.Generic;
using OBVATO.Consigno;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.Consigno
{
    /// <summary>
    /// The requests that the office screen's e-signature check (InfoBureauModel.ValidateConsignoSettings)
    /// counts before the signing account type is switched: a signing project out with its signers
    /// is found in the request list by its status and mode, and no longer once it is complete.
    /// The model itself can't be made here: its constructor reads the licence, which stays in force.
    /// </summary>
    public class ConsignoAccountWarningTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;

        public ConsignoAccountWarningTests(DatabaseFixture db)
        {
            PostgresDbStorage storage = db.CreateStorage(new JCDb(db.DatabaseName));
            Assert.True(storage.Initialize(null, true));
            CoreInitializer.Intialize();
            m_context = new Context { Storage = storage, CurrentUserCode = "tester" };
        }

        [Fact]
        public void ASigningProjectIsCountedWhileItIsOut()
        {
            // The request as BTConsigno.Create saves it once the workflow is sent.
            ConsignoRequest request = new ConsignoRequest(m_context)
            {
                ObjectData = new ConsignoMetadata
                {
                    OrderStatus = ConsignoOrderStatus.WaitingForSigners,
                    OrderType = ConsignoOrderType.Create,
                    OrderDate = DateTime.Now,
                    OrderNumber = "Projet 1"
                }
            };
            Assert.Equal(Status.Success, request.Save());
            Assert.Equal(new List<int> { request.Id }, WaitingRequests());

            // The signed documents fetched, as BTConsigno marks the request.
            request.GetConsignoMetadata().OrderStatus = ConsignoOrderStatus.Complete;
            Assert.Equal(Status.Success, request.Save());
            Assert.Empty(WaitingRequests());
        }

        /// <summary>
        /// The query of InfoBureauModel.ValidateConsignoSettings.
        /// </summary>
        private List<int> WaitingRequests()
        {
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(IndexedThirdPartyEntity.IndexedRequest, IndexedRequestAttributes.Status, (int)IndexedRequestData.RecordStatus.WaitingForSending, Criterion.Operators.Equal));
            criteria.Add(new Criterion(IndexedThirdPartyEntity.IndexedRequest, IndexedRequestAttributes.RequestMode, new int[] { (int)IndexedRequestData.RequestMode.Create, (int)IndexedRequestData.RequestMode.ConsumerInquiry }, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            return new IndexedRequestCollection(m_context).GetIds(StandardAttributes.Id, criteria);
        }
    }
}
