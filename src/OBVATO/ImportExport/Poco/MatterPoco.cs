/*
 * Holds a matter's data as settable properties, nesting intervenors, notes, classifications and
 * custom metadata values; there is no logic or default, so every list starts null.
 */
using System.Collections.Generic;
using OBVATO.Core.MetaData;
using System;

namespace OBVATO.ImportExport.Poco
{
	public class MatterPoco
	{
		public string ApplicationName { get; set; }
		public string UniqueIdentifier { get; set; }
		public string Number { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Start and End are nullable and nothing checks their order.
		/// </summary>
		public DateTime? Start { get; set; }
		public DateTime? End { get; set; }
		public List<IntervenorPoco> Intervenors { get; set; }
		public List<string> Notes { get; set; }
		public List<ClassificationPoco> Classifications { get; set; }
		public List<CustomMatterMetaDataKeyValue> CustomMetaDataValues { get; set; }
		public string MatterTypeName { get; set; }
	}
}
