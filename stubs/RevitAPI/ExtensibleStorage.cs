// Stand-in for the Revit host API (Autodesk.Revit.DB.ExtensibleStorage): schemas built by a
// SchemaBuilder and kept for the session, and entities (field values of a schema) stored on elements
// through Element.SetEntity/GetEntity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>
    /// Revit's AccessLevel also has Vendor and Application.
    /// </summary>
    public enum AccessLevel { Public }

    public class SchemaBuilder
    {
        private readonly Guid m_guid;
        private readonly List<FieldBuilder> m_fields = new List<FieldBuilder>();

        public SchemaBuilder(Guid guid) => m_guid = guid;

        // Access levels, the vendor and the name serve other add-ins; the stand-in host has none.
        public void SetReadAccessLevel(AccessLevel readAccessLevel) { }

        public void SetWriteAccessLevel(AccessLevel writeAccessLevel) { }

        public void SetVendorId(string vendorId) { }

        public void SetSchemaName(string schemaName) { }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            FieldBuilder field = new FieldBuilder(fieldName, fieldType);
            m_fields.Add(field);
            return field;
        }

        /// <summary>
        /// Makes the schema and registers it for the session (Schema.ListSchemas).
        /// </summary>
        public Schema Finish()
        {
            Schema schema = new Schema(m_guid, m_fields);
            Schema.s_schemas.Add(schema);
            return schema;
        }
    }

    public class FieldBuilder
    {
        internal readonly string m_name;
        internal readonly Type m_type;
        internal string m_documentation;

        internal FieldBuilder(string name, Type type)
        {
            m_name = name;
            m_type = type;
        }

        public void SetDocumentation(string documentation) => m_documentation = documentation;
    }

    public class Field
    {
        internal Field(Schema schema, FieldBuilder builder)
        {
            Schema = schema;
            FieldName = builder.m_name;
            ValueType = builder.m_type;
        }

        public Schema Schema { get; }

        public string FieldName { get; }

        public Type ValueType { get; }
    }

    public class Schema
    {
        internal static readonly List<Schema> s_schemas = new List<Schema>();
        private readonly List<Field> m_fields;

        internal Schema(Guid guid, IEnumerable<FieldBuilder> fields)
        {
            GUID = guid;
            m_fields = fields.Select(f => new Field(this, f)).ToList();
        }

        public Guid GUID { get; }

        public static IList<Schema> ListSchemas() => new List<Schema>(s_schemas);

        public Field GetField(string fieldName) => m_fields.FirstOrDefault(f => f.FieldName == fieldName);
    }

    /// <summary>
    /// The values of a schema's fields, for one element.
    /// </summary>
    public class Entity
    {
        private readonly Dictionary<string, object> m_values;

        public Entity(Schema schema)
        {
            Schema = schema;
            m_values = new Dictionary<string, object>();
        }

        internal Entity(Entity source)
        {
            Schema = source.Schema;
            m_values = new Dictionary<string, object>(source.m_values);
        }

        public Schema Schema { get; }

        /// <summary>
        /// The type argument is never checked against the field here: an unset field gives default
        /// and a stored value of another type fails the cast, whereas Revit rejects a mismatched
        /// type.
        /// </summary>
        public FieldType Get<FieldType>(Field field)
        {
            object value;
            return m_values.TryGetValue(CheckField(field), out value) ? (FieldType)value : default(FieldType);
        }

        /// <summary>
        /// Revit requires the overload with a unit for floating-point fields; this stub accepts any
        /// matching type without one.
        /// </summary>
        public void Set<FieldType>(Field field, FieldType value)
        {
            if (typeof(FieldType) != field.ValueType)
                throw new ArgumentException("The value type does not match the field.");
            m_values[CheckField(field)] = value;
        }

        private string CheckField(Field field)
        {
            if (field == null || field.Schema != Schema)
                throw new ArgumentException("The field does not belong to the schema of the entity.");
            return field.FieldName;
        }
    }
}
