/*
 * Finds, by reflection over a context type's public properties, which property exposes each entity
 * type as IQueryable<T>. One method builds a map from persistent type full name to property name,
 * keeping only types listed in the metadata container; the other returns the property name for one
 * entity type. Neither keeps state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.OpenAccess.Metadata;
using System.Reflection;
using System.Linq.Expressions;

namespace Telerik.OpenAccess.Web
{
    internal static class Utils
    {
        internal static Dictionary<string, string> PersistentTypeToEntitySetName(Type contextType, MetadataContainer container)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // A null context or container gives an empty map instead of an exception.
            if (contextType == null || container == null)
                return result;

            foreach (PropertyInfo propInfo in contextType.GetProperties())
            {
                var propType = propInfo.PropertyType;
                if (propType != null && propType.IsGenericType && propType.GetGenericTypeDefinition().Equals(typeof(IQueryable<>)))
                {
                    Type[] typeArgs = propType.GetGenericArguments();
                    if (typeArgs != null && typeArgs.Length > 0)
                    {
                        string typeName = typeArgs[0].FullName;

                        // Matching is by full-name string, so a property whose element type isn't
                        // among the container's persistent types is skipped.
                        MetaPersistentType metaPersistentType = container.PersistentTypes.FirstOrDefault(t => t.FullName.Equals(typeName));
                        // When two properties expose the same type, the first one returned by
                        // GetProperties is kept.
                        if (metaPersistentType != null && !result.ContainsKey(metaPersistentType.FullName))
                            result.Add(metaPersistentType.FullName, propInfo.Name);
                    }
                }
            }
            return result;
        }

        internal static string GetEndPointForClassFullName(Type contextType, Type entityType)
        {
            foreach (PropertyInfo propInfo in contextType.GetProperties())
            {
                var propType = propInfo.PropertyType;
                if (propType != null && propType.IsGenericType && propType.GetGenericTypeDefinition().Equals(typeof(IQueryable<>)))
                {
                    Type[] typeArgs = propType.GetGenericArguments();

                    // Unlike the name match above, this compares Type objects directly, and the
                    // first matching property wins.
                    if (typeArgs != null && typeArgs.Length == 1 && entityType == typeArgs[0])
                    {
                        return propInfo.Name;
                    }
                }
            }
            // Null means no IQueryable<T> property exposes exactly this type.
            return null;
        }        
    }
}
