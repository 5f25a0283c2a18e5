// Stand-in for the Telerik OpenAccess ORM runtime (Telerik.OpenAccess): an in-memory domain context,
// written from the calls of OpenAccessLinqDataSourceView. It is not the vendor's code and reaches no database.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Telerik.OpenAccess
{
    /// <summary>
    /// The base class of domain contexts. Every context made with the same name shares one in-memory database
    /// for the life of the process; a context works on its own copies of the stored objects.
    /// </summary>
    public class OpenAccessContext : IDisposable
    {
        private static readonly Dictionary<string, List<object>> Databases = new Dictionary<string, List<object>>();
        private readonly List<object> store;
        private readonly Dictionary<object, object> copies = new Dictionary<object, object>(new SameObject()); // key: stored object, value: this context's copy
        private readonly List<object> added = new List<object>();
        private readonly List<object> deleted = new List<object>();

        /// <summary>
        /// Initializes a new context on the in-memory database of the given name.
        /// </summary>
        public OpenAccessContext(string databaseName)
        {
            lock (Databases)
            {
                if (!Databases.TryGetValue(databaseName, out store))
                    Databases[databaseName] = store = new List<object>();
            }
        }

        /// <summary>
        /// Gets this context's copies of the stored objects of T and of the types derived from T.
        /// </summary>
        public IQueryable<T> GetAll<T>()
        {
            lock (store)
            {
                return store.OfType<T>().Select(stored => (T)CopyOf(stored)).ToList().AsQueryable();
            }
        }

        /// <summary>
        /// Gets this context's copy of the stored object with the key's type name and key values; null when there is none.
        /// Throws when the key carries version values that no longer match the stored object.
        /// </summary>
        public object GetObjectByKey(ObjectKey key)
        {
            lock (store)
            {
                object stored = store.FirstOrDefault(o => IsOfType(o.GetType(), key.TypeName) && Matches(o, key.KeyMembers));
                if (stored == null)
                    return null;
                if (!Matches(stored, key.VersionMembers))
                    throw new InvalidOperationException("The object '" + key.TypeName + "' was changed since it was read.");
                return CopyOf(stored);
            }
        }

        /// <summary>
        /// Adds a new object; it is stored by the next SaveChanges.
        /// </summary>
        public void Add(object entity)
        {
            added.Add(entity);
        }

        /// <summary>
        /// Deletes an object of this context; it is removed from the store by the next SaveChanges.
        /// </summary>
        public void Delete(object entity)
        {
            deleted.Add(entity);
        }

        /// <summary>
        /// Writes the added objects, the changed values of this context's copies and the deletions into the store.
        /// </summary>
        public void SaveChanges()
        {
            lock (store)
            {
                foreach (object entity in added)
                {
                    string key = KeyString(entity);
                    if (store.Any(o => KeyString(o) == key))
                        throw new InvalidOperationException("An object with the key '" + key + "' is already stored.");
                    object stored = Copy(entity);
                    store.Add(stored);
                    copies[stored] = entity;
                }
                foreach (KeyValuePair<object, object> pair in copies)
                {
                    if (!SameValues(pair.Value, pair.Key))
                    {
                        CopyValues(pair.Value, pair.Key);
                        NextVersion(pair.Key);
                        CopyValues(pair.Key, pair.Value);
                    }
                }
                foreach (object entity in deleted)
                {
                    object stored = copies.First(pair => ReferenceEquals(pair.Value, entity)).Key;
                    store.Remove(stored);
                    copies.Remove(stored);
                }
                added.Clear();
                deleted.Clear();
            }
        }

        /// <summary>
        /// Drops what was not saved.
        /// </summary>
        public void Dispose()
        {
            copies.Clear();
            added.Clear();
            deleted.Clear();
        }

        private object CopyOf(object stored)
        {
            object copy;
            if (!copies.TryGetValue(stored, out copy))
                copies[stored] = copy = Copy(stored);
            return copy;
        }

        private static object Copy(object source)
        {
            object copy = Activator.CreateInstance(source.GetType());
            CopyValues(source, copy);
            return copy;
        }

        private static void CopyValues(object source, object target)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(source))
            {
                if (!property.IsReadOnly)
                    property.SetValue(target, property.GetValue(source));
            }
        }

        private static bool SameValues(object x, object y)
        {
            return TypeDescriptor.GetProperties(x).Cast<PropertyDescriptor>().All(p => Equals(p.GetValue(x), p.GetValue(y)));
        }

        // A changed object's integer [ConcurrencyCheck] members count its versions, so a key read before the change no longer matches.
        private static void NextVersion(object stored)
        {
            foreach (PropertyDescriptor version in TypeDescriptor.GetProperties(stored).Cast<PropertyDescriptor>()
                .Where(p => p.Attributes[typeof(ConcurrencyCheckAttribute)] != null && (p.PropertyType == typeof(int) || p.PropertyType == typeof(long))))
            {
                version.SetValue(stored, Convert.ChangeType(Convert.ToInt64(version.GetValue(stored)) + 1, version.PropertyType));
            }
        }

        private static bool IsOfType(Type type, string typeName)
        {
            return type != null && (type.FullName == typeName || IsOfType(type.BaseType, typeName));
        }

        private static bool Matches(object stored, IEnumerable<ObjectKeyMember> members)
        {
            return members.All(m =>
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(stored)[m.Name];
                return property != null && Equals(property.GetValue(stored), m.Value == null ? null : Convert.ChangeType(m.Value, property.PropertyType));
            });
        }

        private static string KeyString(object entity)
        {
            return TypeDescriptor.GetConverter(typeof(ObjectKey)).ConvertToInvariantString(ObjectKeyUtil.GetObjectKey(entity));
        }

        private class SameObject : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            int IEqualityComparer<object>.GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
