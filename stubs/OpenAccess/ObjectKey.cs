// Stand-in for the Telerik OpenAccess ORM runtime (Telerik.OpenAccess): object identity and versions,
// written from the calls of OpenAccessLinqDataSourceView. It is not the vendor's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Telerik.OpenAccess
{
    /// <summary>
    /// A named value of an object's identity or version.
    /// </summary>
    public class ObjectKeyMember
    {
        /// <summary>
        /// Initializes a new instance of the ObjectKeyMember class.
        /// </summary>
        public ObjectKeyMember(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Gets the name of the member.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the value of the member.
        /// </summary>
        public object Value { get; private set; }
    }

    /// <summary>
    /// A named value of an object's version.
    /// </summary>
    public class ObjectVersionMember : ObjectKeyMember
    {
        /// <summary>
        /// Initializes a new instance of the ObjectVersionMember class.
        /// </summary>
        public ObjectVersionMember(string name, object value) : base(name, value)
        {
        }
    }

    /// <summary>
    /// Identifies a persistent object by its type name and key values, and optionally its version values.
    /// </summary>
    [TypeConverter(typeof(ObjectKeyConverter))]
    public class ObjectKey
    {
        /// <summary>
        /// Initializes a new instance of the ObjectKey class without version values.
        /// </summary>
        public ObjectKey(string typeName, IEnumerable<ObjectKeyMember> keyMembers)
            : this(typeName, keyMembers, Enumerable.Empty<ObjectVersionMember>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the ObjectKey class with version values.
        /// </summary>
        public ObjectKey(string typeName, IEnumerable<ObjectKeyMember> keyMembers, IEnumerable<ObjectVersionMember> versionMembers)
        {
            TypeName = typeName;
            KeyMembers = keyMembers.ToList();
            VersionMembers = versionMembers.ToList();
        }

        /// <summary>
        /// Gets or sets the full name of the object's type.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// Gets the key values.
        /// </summary>
        public IList<ObjectKeyMember> KeyMembers { get; private set; }

        /// <summary>
        /// Gets the version values.
        /// </summary>
        public IList<ObjectVersionMember> VersionMembers { get; private set; }

        /// <summary>
        /// Returns the same key without its version values.
        /// </summary>
        public ObjectKey GetWithoutVersion()
        {
            return new ObjectKey(TypeName, KeyMembers);
        }
    }

    /// <summary>
    /// Makes object keys from the [Key] and [ConcurrencyCheck] properties of persistent objects.
    /// </summary>
    public static class ObjectKeyUtil
    {
        /// <summary>
        /// Gets the key of an object; null when its type has no [Key] property.
        /// </summary>
        public static ObjectKey GetObjectKey(object entity)
        {
            ObjectKey key = GetObjectKeyWithVersion(entity);
            return key == null ? null : key.GetWithoutVersion();
        }

        /// <summary>
        /// Gets the key of an object with its version values; null when its type has no [Key] property.
        /// </summary>
        public static ObjectKey GetObjectKeyWithVersion(object entity)
        {
            List<ObjectKeyMember> keys = Members<KeyAttribute>(entity).Select(p => new ObjectKeyMember(p.Name, p.GetValue(entity, null))).ToList();
            if (keys.Count == 0)
                return null;
            return new ObjectKey(entity.GetType().FullName, keys,
                Members<ConcurrencyCheckAttribute>(entity).Select(p => new ObjectVersionMember(p.Name, p.GetValue(entity, null))));
        }

        private static IEnumerable<PropertyInfo> Members<TAttribute>(object entity) where TAttribute : Attribute
        {
            return entity.GetType().GetProperties().Where(p => p.IsDefined(typeof(TAttribute), true));
        }
    }

    /// <summary>
    /// Converts an ObjectKey to a string and back. One key always gives the same string; the members are
    /// written in order of their names, each with the type of its value.
    /// </summary>
    public class ObjectKeyConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether the converter reads the given type.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Reads an ObjectKey from its string.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            string[] parts = text.Split('|');
            return new ObjectKey(Uri.UnescapeDataString(parts[0]),
                ReadMembers(parts[1]).Select(m => new ObjectKeyMember(m.Key, m.Value)),
                ReadMembers(parts[2]).Select(m => new ObjectVersionMember(m.Key, m.Value)));
        }

        /// <summary>
        /// Writes an ObjectKey as a string.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            ObjectKey key = value as ObjectKey;
            if (key == null || destinationType != typeof(string))
                return base.ConvertTo(context, culture, value, destinationType);
            return Uri.EscapeDataString(key.TypeName ?? string.Empty) + "|" + WriteMembers(key.KeyMembers) + "|" + WriteMembers(key.VersionMembers);
        }

        private static string WriteMembers(IEnumerable<ObjectKeyMember> members)
        {
            return string.Join(",", members.OrderBy(m => m.Name, StringComparer.Ordinal).Select(m =>
                Uri.EscapeDataString(m.Name) + ":" +
                (m.Value == null ? ":" : Uri.EscapeDataString(m.Value.GetType().AssemblyQualifiedName) + ":" +
                    Uri.EscapeDataString(TypeDescriptor.GetConverter(m.Value).ConvertToInvariantString(m.Value)))));
        }

        private static IEnumerable<KeyValuePair<string, object>> ReadMembers(string text)
        {
            foreach (string member in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = member.Split(':').Select(Uri.UnescapeDataString).ToArray();
                object memberValue = parts[1].Length == 0 ? null : TypeDescriptor.GetConverter(Type.GetType(parts[1], true)).ConvertFromInvariantString(parts[2]);
                yield return new KeyValuePair<string, object>(parts[0], memberValue);
            }
        }
    }
}
