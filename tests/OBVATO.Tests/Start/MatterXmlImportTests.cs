/*
 * Imports a matter file written in code page 1252 into a new firm and checks how its decimal-comma
 * amounts are read. The employee the file names must exist first, saved with an employee number.
 */
using System.IO;
using System.Text;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.DataImporter.MatterXml;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.Start
{
    /// <summary>
    /// The import of a matter file (MatterXmlImporter, "Fichier XML"): its client and matter become
    /// the firm's, the matter opened under the employee that the file names by employee number.
    /// </summary>
    public class MatterXmlImportTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture m_db;

        public MatterXmlImportTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void AmountsWrittenWithADecimalCommaAreImportedAsWritten()
        {
            Context context = NewFirm.Open(m_db);
            Employee lawyer = new Employee(NewFirm.NewPerson(context, "Luc", "Roy"), context);
            // The value "LR" matches both the client and matter responsible ids in the XML, which
            // is how the importer finds the employee.
            lawyer.IdNumbers.Add(new IdNumber(context) { Descriptor = BTIdNumber.GetIdNumberDescriptor(ClassIds.Get(typeof(Employee)), EmployeeIdNumbersSystemIds.EmployeeNumber, context), Value = "LR" });
            Assert.Equal(Status.Success, lawyer.Save());

            string xml = "<MatterXmlData><client><cl_name>Tremblay</cl_name><cl_firstname>Anne</cl_firstname><cl_associate_resp_id>LR</cl_associate_resp_id>"
                + "<matter><matter_code>7</matter_code><matter_associate_resp_id>LR</matter_associate_resp_id><matter_language>Français</matter_language>"
                + "<matter_settlement_amount>1234,50</matter_settlement_amount><matter_montant_contribution>2500,75</matter_montant_contribution></matter></client></MatterXmlData>";
            // ImportMatter returns the new matter's id, which is then used to reload the matter.
            int id = new MatterXmlImporter().ImportMatter(new MemoryStream(Encoding.GetEncoding(1252).GetBytes(xml)), context);

            Matter matter = Singleton<MatterCreator>.Instance.Create(id, context);
            // "2500,75" becomes 2500.75 and "1234,50" becomes 1234.50 in the civil matter
            // metadata; the comma is read as the decimal separator.
            Assert.Equal(2500.75m, matter.FixedPriceAmount);
            Assert.Equal(1234.50m, ((CivilMatterBaseMetaData)matter.MatterTypeMetaData.MetaDataObject).SettlementAmount);
        }
    }
}
