/*
 * Typed form of a SQL plugin response whose hits carry change records. Each hit's _source names an
 * object class, an object and an action by both id and label, with a UTC timestamp and a user
 * name. It can also name a parent object. Its Details array lists per-property changes as old and
 * new values. Property names mirror the JSON keys, including the underscores, so deserialization
 * binds them without attributes.
 */
using System;

namespace OBVATO.OpenSearchWrapper
{
    public class SQLResponseBOLData : SQLResponseData
    {
        public Hits hits { get; set; }

        #region Nested Classes
        public class Hits
        {
            public Total total { get; set; }
            /// <summary>
            /// Nullable so that a JSON null score deserializes without error; _score follows the
            /// same rule.
            /// </summary>
            public float? max_score { get; set; }
            public Hit[] hits { get; set; }
        }

        public class Hit
        {
            public string _index { get; set; }
            public string _type { get; set; }
            public string _id { get; set; }
            public float? _score { get; set; }
            public _Source _source { get; set; }
        }

        public class _Source
        {
            public int RefId { get; set; }

            public string ObjectClassLabel { get; set; }

            public string ObjectLabel { get; set; }

            public string ActionLabel { get; set; }

            public DateTime TimestampUTC { get; set; }

            public string UserName { get; set; }

            public string ParentObjectClassLabel { get; set; }

            public string ParentObjectLabel { get; set; }

            public Detail[] Details { get; set; }

            public int ObjectClassId { get; set; }

            public int ObjectId { get; set; }

            public int ActionId { get; set; }

            /// <summary>
            /// The parent ids are nullable so that a record with no parent can carry null here,
            /// which the non-nullable ints elsewhere would not accept.
            /// </summary>
            public int? ParentObjectClassId { get; set; }

            public int? ParentObjectId { get; set; }
        }

        /// <summary>
        /// One changed property of a record, with OldValue and NewValue kept as strings whatever
        /// the property's type.
        /// </summary>
        public class Detail
        {
            public int RefId { get; set; }

            public string ObjectClassLabel { get; set; }

            public string PropertyName { get; set; }

            public string ActionLabel { get; set; }

            public string OldValue { get; set; }

            public string NewValue { get; set; }

            public int ObjectClassId { get; set; }

            public int ObjectId { get; set; }

            public int PropertyId { get; set; }

            public int ActionId { get; set; }
        }
        #endregion

    }
}
