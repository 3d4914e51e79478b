/*
 * Checks two behaviours of an employee's data on a firm opened by NewFirm.Open. The first is the
 * card's identifier check, read through the card's field indexer, against a saved login. The
 * second is the default start time given by the settings of an employee file made by BTMatter.
 */
using System;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Tests.Support;
using Xunit;

namespace OBVATO.Tests.BusinessModel
{
    /// <summary>
    /// The employee card (EmployeeModel), its field checks as the card shows them, and the
    /// settings of the employee's file (EmployeeParametersModel).
    /// </summary>
    public class EmployeeCardTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public EmployeeCardTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AnIdentifierIsInUseOnlyWhenAnotherUserHoldsItWhole()
        {
            Context context = NewFirm.Open(m_db);
            Assert.Equal(Status.Success, new UserLogin(context) { UserCode = "LR", UserName = "lroy", Password = "s3cret-pass", Identifiant = "LROY" }.Save());
            // "ROY" is only a part of the saved login's "LROY", so the indexer reports no error
            // for the field.
            EmployeeModel card = new EmployeeModel(new Employee(NewFirm.NewPerson(context, "Marc", "Roy"), context)) { Identifiant = "ROY" };
            Assert.Null(card["Identifiant"]);
            // "lroy" is held whole by the saved login: it is its user name exactly, and its
            // identifier but for case.
            card.Identifiant = "lroy";
            Assert.NotNull(card["Identifiant"]);
        }

        [Fact]
        public void AnEmployeeWithNoLoginHasTheDefaultCalendarSettings()
        {
            // A fixture of its own, disposed at the end, so the employee is made on a database the
            // class's shared fixture does not hold.
            using (DatabaseFixture db = new DatabaseFixture())
            {
                Context context = NewFirm.Open(db);
                Employee employee = new Employee(NewFirm.NewPerson(context, "Julie", "Côté"), context);
                Assert.Equal(Status.Success, employee.Save());
                EmployeeMatter file;
                Assert.Equal(Status.Success, BTMatter.CreateOrGetEmployeeMatter(employee, out file));
                EmployeeParametersModel settings = new EmployeeParametersModel(file);
                settings.Load();
                // Today at midnight is moved to the default start time, 9:00 on the same day.
                Assert.Equal(DateTime.Today.AddHours(9), settings.SyncDateTimeToDefaultStartTime(DateTime.Today));
            }
        }
    }
}
