/*
 * Represents one query condition, an attribute of an entity compared with a value through an
 * operator, and renders it as SQL text through the storage's query builder. ToString resolves the
 * left-hand column from the entity mapping, an alias or the data access. It formats the value
 * according to the operator and lets the query builder join the two sides. The Operators enum
 * carries many alias names that share the values of the core operators. EnumObjectConverter stores
 * the entity and attribute enums as type name plus member name, so criteria survive a JSON round
 * trip.
 */
using System;
using System.Text;
using OBVATO.Core.DataAccess;
using Newtonsoft.Json;

namespace OBVATO.Core.Filter
{
    public class Criterion : ICriteria
    {
        protected Enum m_entity;
        protected Enum m_attribute;
        protected object m_value;
        protected Operators m_operator;
        protected string m_alias;

        public Criterion()
        {
        }

        /// <summary>
        /// The value is kept as given; it is converted to a storage value only when ToString runs,
        /// through FromAttribute.
        /// </summary>
        public Criterion(Enum entity, Enum field, object criteria, Operators @operator = Operators.Equal, string alias = null)
        {
            m_entity = entity;
            m_attribute = field;
            m_value = criteria;
            m_operator = @operator;
            m_alias = alias;
        }

        /// <summary>
        /// A condition on a column of a report (no entity: the column is the report's own).
        /// </summary>
        public Criterion(Enum field, object criteria, Operators @operator = Operators.Equal)
            : this(null, field, criteria, @operator)
        {
        }

        /// <summary>
        /// A condition on an attribute of the entity being read (no entity: the column is that of
        /// the data access that renders it), as new Criterion(attribute, value, operator).
        /// </summary>
        public static Criterion Create<T>(T attribute, object value, Operators @operator = Operators.Equal) where T : struct, Enum
        {
            return new Criterion(attribute, value, @operator);
        }

        public string ToString(IDataAccess dataAccessBase)
        {
            var queryBuilder = dataAccessBase.Storage.CreateQueryBuilder();
            StringBuilder sql = new StringBuilder();

            // Exists returns before any column lookup, so entity, alias and attribute are ignored
            // for it.
            if (m_operator == Operators.Exists)
            {
                return "EXISTS (" + queryBuilder.FormatParam(m_value) + ")";
            }

            if (m_operator == Operators.Literal)
            {
                // A Literal with no attribute emits the value through FormatParam unconverted;
                // with an attribute, FromAttribute converts the value first.
                if (m_attribute == null)
                {
                    return queryBuilder.FormatParam(m_value);
                }
                return queryBuilder.FormatParam(dataAccessBase.FromAttribute(m_attribute, m_value));
            }

            // Columns names
            string left = string.Empty;
            // An entity gives a qualified column, the table name or alias followed by the mapped
            // column; without an entity the data access supplies the column, and a data access of
            // neither known kind leaves the left side empty.
            if (m_entity != null)
            {
                var mapping = dataAccessBase.Storage.GetAttributesMapping(m_entity);
                if (string.IsNullOrEmpty(m_alias))
                {
                    left = $"{dataAccessBase.Storage.TableName(m_entity)}.{mapping.Get(m_attribute)}";
                }
                else
                {
                    // A non-empty alias replaces the table name as the qualifier.
                    left = $"{m_alias}.{mapping.Get(m_attribute)}";
                }
            }
            else if (dataAccessBase is DataAccessReadOnly daReadOnly)
            {
                // DataAccesReadOnly
                left = daReadOnly.Column(m_attribute);
            }
            else if (dataAccessBase is DataAccessBase daBase)
            {
                // DataAccessBase
                left = daBase.ColumnName(m_attribute);
            }


            // Value
            string right;
            if (m_operator == Operators.IsNull || m_operator == Operators.IsNotNull)
            {
                // IsNull and IsNotNull take no value, so the builder gets an empty right side.
                right = "";
            }
            else if (m_operator == Operators.Like || m_operator == Operators.NotLike || m_operator == Operators.Similar)
            {
                // The value is concatenated into a pattern unconverted, so "abc" becomes "%abc%"
                // and a null value becomes "%%".
                right = queryBuilder.FormatParam("%" + m_value + "%");
            }
            else if (m_operator == Operators.StartsLike)
            {
                // StartsLike appends only a trailing wildcard, so "abc" becomes "abc%".
                right = queryBuilder.FormatParam(m_value + "%");
            }
            else if (m_operator == Operators.EndsLike)
            {
                right = queryBuilder.FormatParam("%" + m_value);
            }
            else if (m_operator == Operators.In || m_operator == Operators.NotIn)
            {
                // In and NotIn are the only operators that pass true as FormatParam's second
                // argument.
                right = queryBuilder.FormatParam(dataAccessBase.FromAttribute(m_attribute, m_value), true);
            }
            else
            {
                right = queryBuilder.FormatParam(dataAccessBase.FromAttribute(m_attribute, m_value));
            }

            sql.Append(queryBuilder.Operator(m_operator, left, right));
            // For BitwiseEqual the value appears a second time after the equality operator, so a
            // value of 4 yields the builder's bitwise text followed by the equality operator and
            // the formatted 4.
            if (m_operator == Operators.BitwiseEqual)
            {
                sql.Append(" ");
                sql.Append(queryBuilder.Operator(Operators.Equal));
                sql.Append(" ");
                sql.Append(queryBuilder.FormatParam(m_value));
            }

            return sql.ToString();
        }

        /// <summary>
        /// Entity and Attribute are declared as Enum, so the converter writes their concrete type
        /// alongside the member name; without that type the deserializer could not know which enum
        /// to rebuild.
        /// </summary>
        [JsonConverter(typeof(EnumObjectConverter))]
        public Enum Attribute { get { return m_attribute; } set { m_attribute = value; } }
        [JsonConverter(typeof(EnumObjectConverter))]
        public Enum Entity { get { return m_entity; } set { m_entity = value; } }
        public object Value { get { return m_value; } set { m_value = value; } }
        public Operators Operator { get { return m_operator; } set { m_operator = value; } }
        public string Alias { get { return m_alias; } set { m_alias = value; } }
        /// <summary>
        /// A single condition is never empty, so Criteria.Add keeps every non-null Criterion.
        /// </summary>
        public bool IsEmpty => false;
        /// <summary>
        /// Each alias shares the numeric value of a core operator, so every comparison in ToString
        /// treats, for example, ValueIn and OneOf exactly as In; Enum.ToString on such a value may
        /// return any of the names that share it.
        /// </summary>
        public enum Operators
        {
            Equal,
            NotEqual,
            LessThan,
            LessThanOrEqual,
            GreaterThan,
            GreaterThanOrEqual,
            In,
            NotIn,
            Like,
            NotLike,
            IsNull,
            IsNotNull,
            BitwiseEqual,
            EqualIgnoreCase,
            Contains,
            Similar,
            NotContains,
            Overlaps,
            NotOverlaps,
            StartsLike,
            EndsLike,
            Literal,
            /// <summary>EXISTS (sub-query): the value is the sub-query (a Litteral), no attribute.</summary>
            Exists,
            // Other names that callers give the same operators.
            EqualTo = Equal,
            ValueIn = In,
            OneOf = In,
            IN = In, IsIn = In, InArray = In, OP_IN = In, InList = In, AnyOf = In, MemberOf = In, AmongTheElementsOf = In,
            NoIn = NotIn,
            EQUAL = Equal, Equals = Equal, OP_EQUAL = Equal, OpEqual = Equal, Is = Equal, Same = Equal, ANY_EQUAL = Equal,
            Different = NotEqual, Differs = NotEqual, DIFFERENT = NotEqual, NotEqualTo = NotEqual, NotEquals = NotEqual, NOT_EQUAL = NotEqual, OP_EQUAL_NOT = NotEqual, NoEgal = NotEqual,
            NULL = IsNull, IsNone = IsNull,
            NotNull = IsNotNull, HasValue = IsNotNull,
            LowerThan = LessThan,
            LesserThanOrEqual = LessThanOrEqual, LE = LessThanOrEqual,
            GreatherOrEqual = GreaterThanOrEqual, GE = GreaterThanOrEqual,
            CONTAINS = Contains,
            LikeAnywhere = Like,
            ENDWITH = EndsLike,
            EqualNoCase = EqualIgnoreCase,
            Inlist = In, IsInArray = In, IsNotInArray = NotIn, NotOneOf = NotIn, IsEqualTo = Equal, EqualsTo = Equal,
            EqualsToIgnoreCase = EqualIgnoreCase, IsNot = NotEqual, BeginsWith = StartsLike,
            GreaterOrEqual = GreaterThanOrEqual, LessOrEqual = LessThanOrEqual, IncludedInValuesList = In,
            IsEqual = Equal, opEq = Equal, EQ = Equal, GreaterThanOrEqualTo = GreaterThanOrEqual, BeingOneOf = In, DIFFERENT_NULL = IsNotNull,
            IsEqualTo_IgnoreCase = EqualIgnoreCase, EqualsIgnoreCase = EqualIgnoreCase, IsCaseInsensitive = EqualIgnoreCase, Ilike = Like,
            Sql = Literal
        }
    }
    public class EnumObjectConverter : JsonConverter<Enum>
    {
        /// <summary>
        /// Expects the string that WriteJson produces, "assembly-qualified type name;member name".
        /// A null or blank value, a string without exactly one ';', or a type that cannot be
        /// resolved yields null, while an unknown member name makes Enum.Parse throw.
        /// </summary>
        public override Enum ReadJson(JsonReader reader, Type objectType, Enum existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // For a yet unknown reason reads start with serialized attribute (after "attribute":"FinancialOffer/TypeOfBusiness")
            // Thus you cannot rely on ReadAsString to get started.
            String s = (String)reader.Value;
            if (String.IsNullOrWhiteSpace(s)) return null;

            String[] values = s.Split(';');
            if (values == null || values.Length != 2) return null;

            Type type = Type.GetType(values[0]);
            if (type == null) return null;

            return (Enum)Enum.Parse(type, values[1]);
        }

        public override void WriteJson(JsonWriter writer, Enum value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            // The assembly-qualified name lets ReadJson resolve the type with Type.GetType; for a
            // Flags value the member part is a comma list, which Enum.Parse accepts.
            writer.WriteValue($"{value.GetType().AssemblyQualifiedName};{value}");
        }
    }
}
