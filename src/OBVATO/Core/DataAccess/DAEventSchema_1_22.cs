using OBVATO.Core.DataObjects;

using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.Storage;

using OBVATO.Utilities.Logging;

using System;

namespace OBVATO.Core.DataAccess
{
    public class DAEventSchema_1_22 : DAEventSchema_1_21
    {
        private Logger m_logger = null;

        /// <summary>
        /// Pins the version to 1.22 and forwards to the constructor that takes a version.
        /// </summary>
        public DAEventSchema_1_22( DbStorage storage )
            : this( new Version( 1, 22), storage )
        {
        }

        public DAEventSchema_1_22( Version version, DbStorage storage )
            : base( version, storage )
        {
            // Registering in the constructor means each later event schema class also has this
            // table; BuildToDoTaskMapping is virtual, so those classes can extend it.
            this.RegisterTable(
                    EventEntity.ToDoTask,
                    "event.task",
                    this.BuildToDoTaskMapping
                );
        }

        protected override QueryBuilder BuildCreateQuery()
        {
            return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_22.tables;
        }

        protected virtual void BuildToDoTaskMapping( StorageAttributesMapper mapper )
        {
            // The id and the shared tracking columns come first, as in the other tables registered
            // here, then the task fields.
            mapper.AddMapping( StandardAttributes.Id, "id" );
            this.AddTrackingMappings( mapper );
            mapper.AddMapping( ToDoTaskAttributes.ActorId, "actor_id" );
            mapper.AddMapping( ToDoTaskAttributes.Deadline, "deadline" );
            // The End attribute is stored in end_time rather than in a column named after it.
            mapper.AddMapping( ToDoTaskAttributes.End, "end_time" );
            mapper.AddMapping( ToDoTaskAttributes.Content, "content" );
        }

        private Logger Log
        {
            get
            {
                if ( m_logger == null )
                {
                    m_logger = Logger.GetLogger( "OBVATO.Core.DataAccess.DAEventSchema_1_22" );
                }
                return m_logger;
            }
        }
    }
}
