/*
 * Holds report parameters as metadata: role names and activity definition codes grouped under
 * JurisMandatTab. A registered factory builds instances whose nested object and lists start null.
 */
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
	public class FinancialAnalyseReportParams : BaseMetaData
	{
		public JurisMandatTabParams JurisMandatTab { get; set; }
	}

	public class JurisMandatTabParams
	{
		public List<string> Roles { get; set; }
		public List<string> ActivityDefCodes { get; set; }
	}

	public class FinancialAnalyseReportParamsFactory : MetaDataFactoryRegister<FinancialAnalyseReportParams>
	{
		public FinancialAnalyseReportParamsFactory() : base(() => new FinancialAnalyseReportParams())
		{
		}
	}
}
