using System;
using System.Collections.Generic;
using OBVATO.Business.UI;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.UI
{
    /// <summary>
    /// The matter editing screen's model (JCEditMatterModel) on a fresh firm database.
    /// </summary>
    public class EditMatterModelTests : IClassFixture<DatabaseFixture>
    {
        private readonly Context m_context;

        public EditMatterModelTests(DatabaseFixture db)
        {
            m_context = NewFirm.Open(db);
        }

        /// <summary>
        /// A closed matter (one with an end date) put in the model of an open one tells the bound
        /// screen that it is now read-only.
        /// </summary>
        [Fact]
        public void AClosedMatterAttachedToTheScreenIsAnnouncedReadOnly()
        {
            PhysicalActor client = NewFirm.NewPerson(m_context, "Anne", "Roy");
            PhysicalActor lawyer = NewFirm.NewPerson(m_context, "Luc", "Gagnon");
            Matter open = NewFirm.NewMatter(m_context, client, lawyer);
            Matter closed = NewFirm.NewMatter(m_context, client, lawyer);
            closed.End = DateTime.Today;
            Assert.Equal(Status.Success, closed.Save());

            JCEditMatterModel model = new JCEditMatterModel(open, m_context);
            Assert.False(model.IsReadOnly);
            List<string> changed = new List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            model.Data = closed;

            Assert.True(model.IsReadOnly);
            Assert.Contains("IsReadOnly", changed);
        }
    }
}
