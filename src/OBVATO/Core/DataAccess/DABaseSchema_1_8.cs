/*
 * Describes version 1.8 of the base schema, which adds three tables on top of 1.7: sequence
 * definitions, sequence counters that point to a definition, and number expressions. The
 * constructor registers each table with its storage name and a mapping callback, and the create
 * script comes from the 1.8 table resource. Each callback maps entity attributes onto the column
 * names of its table, with the standard id attribute always on the id column.
 */
using OBVATO.Core.DataAccess.Schema.Base;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	class DABaseSchema_1_8 : DABaseSchema_1_7
	{
		private Logger m_logger = null;

		public DABaseSchema_1_8(DbStorage storage) :
			this(storage, new Version(1, 8))
		{ }

		public DABaseSchema_1_8(DbStorage storage, Version version) :
			base(storage, version)
		{
			// These registrations run after the whole 1.7 constructor chain has finished, so they
			// come after anything the older versions register.
			RegisterTable(BaseEntity.SequenceDef, "base.sequence_number_def", BuildSequenceDefMapping);
			RegisterTable(BaseEntity.Sequence, "base.sequence_number", BuildSequenceMapping);
			RegisterTable(BaseEntity.NumberExpression, "base.number_expression", BuildNumberExpressionMapping);
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return Storage.CreateQueryBuilder() + BaseSchemaRes_1_8.tables;
		}

		/// <summary>
		/// The mapping methods are virtual so a later version can override one, call it first and
		/// append its own columns, as other versions do for settings.
		/// </summary>
		protected virtual void BuildSequenceDefMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			mapper.AddMapping(SequenceDefAttributes.Name, "name");
			mapper.AddMapping(SequenceDefAttributes.InitialValue, "initial_value");
			mapper.AddMapping(SequenceDefAttributes.IncrementValue, "increment_value");
			mapper.AddMapping(SequenceDefAttributes.IsValueEditable, "value_editable");
		}

		protected virtual void BuildSequenceMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			// The definition_id column ties each counter row to a row of the sequence definition
			// table registered above; the discriminator sits beside it in the same row.
			mapper.AddMapping(SequenceAttributes.DefinitionId, "definition_id");
			mapper.AddMapping(SequenceAttributes.Discriminator, "discriminator");
			mapper.AddMapping(SequenceAttributes.CurrentValue, "current_value");
		}

		protected virtual void BuildNumberExpressionMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			mapper.AddMapping(NumberExpressionAttributes.Name, "name");
			mapper.AddMapping(NumberExpressionAttributes.ObjectClassId, "object_class_id");
			mapper.AddMapping(NumberExpressionAttributes.ClassDefSystemId, "class_def_system_id");
			mapper.AddMapping(NumberExpressionAttributes.ClassItemSystemId, "class_item_system_id");
			mapper.AddMapping(NumberExpressionAttributes.Expression, "expression");
			mapper.AddMapping(NumberExpressionAttributes.Comment, "comment");
			mapper.AddMapping(NumberExpressionAttributes.ParentId, "parent_id");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_8");
				}
				return m_logger;
			}
		}
	}
}
