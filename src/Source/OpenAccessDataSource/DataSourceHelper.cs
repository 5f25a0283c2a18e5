/*
 * Turns the key and value dictionaries from a data-bound control into a filled instance of a data
 * object type. String inputs are converted to each property's type, and conversion failures are
 * collected by property name instead of being thrown. The four-argument BuildDataObject merges
 * keys, then values, then the old object's remaining writable serializable properties. It passes
 * the merged set to the property-setting overload, which sends each entry through BuildObjectValue
 * and ConvertType. SetDataObjectProperties copies properties between two objects with the same
 * kind of error map, and the other helpers check whether members are static and manage parameter
 * collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.Globalization;

namespace Telerik.OpenAccess.Web
{
    internal static class DataSourceHelper
    {
        /// <summary>
        /// Creates the instance through Activator with the type's public parameterless constructor;
        /// for a type whose assembly came from the global assembly cache it returns null instead.
        /// </summary>
        internal static object CreateObjectInstance(Type type)
        {
            // No reason to create an instance if type represens a GAC assembly
            if (!type.Assembly.GlobalAssemblyCache)
                return Activator.CreateInstance(type);
            return null;
        }
        public static object BuildDataObject(Type dataObjectType, object oldObject, IDictionary keys, IDictionary values, IDictionary<string, Exception> validationErrors)
        {
           // The dictionary ignores case and keeps insertion order, so a value whose name differs
           // from a key only in case overwrites it. Example: key "ID"=5 followed by value "id"=7
           // leaves a single entry holding 7.
           IDictionary fullValues = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
            foreach (DictionaryEntry keyEntry in keys)
            {
                fullValues[keyEntry.Key] = keyEntry.Value;
            }
            foreach (DictionaryEntry valueEntry in values)
            {
                fullValues[valueEntry.Key] = valueEntry.Value;
            }

           PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(dataObjectType);

            // assign the unchanged values from the old data object
            foreach (PropertyDescriptor prop in properties)
            {
                // A property is filled from oldObject only if it is writable, its type is marked
                // serializable, and neither keys nor values named it, so posted values always win
                // over old ones.
                if (!prop.IsReadOnly && prop.PropertyType.IsSerializable && !fullValues.Contains(prop.Name))
                {
                    fullValues[prop.Name] = prop.GetValue(oldObject);
                }
            }

            return BuildDataObject(dataObjectType, properties, fullValues, validationErrors);
        }

        /// <summary>
        /// Matches each input name to a property ignoring case (Find with ignoreCase true); names
        /// with no matching property, and read-only properties, are skipped silently.
        /// </summary>
        public static object BuildDataObject(Type dataObjectType, PropertyDescriptorCollection properties, IDictionary inputParameters, IDictionary<string, Exception> validationErrors)
        {
            object dataObj = CreateObjectInstance(dataObjectType);
            foreach (DictionaryEntry entry in inputParameters)
            {
                // A null key becomes the empty string so Find still gets a non-null name.
                string name = ((entry.Key == null) ? String.Empty : entry.Key.ToString());
                PropertyDescriptor property = properties.Find(name, true);
                if (property != null && !property.IsReadOnly)
                {
                    try
                    {
                        object value = BuildObjectValue(entry.Value, property.PropertyType, name);
                        property.SetValue(dataObj, value);
                    }
                    catch (Exception ex)
                    {
                        // The error is stored under the property's own name and the loop goes on,
                        // so all failing fields are reported in one pass; a later failure for the
                        // same property replaces the earlier one.
                        validationErrors[property.Name] = ex;
                    }
                }
            }
            // Any entry in validationErrors makes the result null, including entries the caller
            // added before this call, so callers must check the dictionary and not just the
            // returned object.
            if (validationErrors.Any()) return null;
            else return dataObj;
        }

        /// <summary>
        /// Null values, and values already of the destination type, are returned unchanged.
        /// Otherwise conversion targets the underlying type of a Nullable&lt;T&gt; or the element
        /// type of a by-ref type. Example: the string "42" for int? converts to int 42 and passes
        /// the exact-type check; a converter that returns any other type makes it throw.
        /// </summary>
        internal static object BuildObjectValue(object value, Type destinationType, string paramName)
        {
            if ((value != null) && !destinationType.IsInstanceOfType(value))
            {
                Type innerType = destinationType;
                bool isNullableOfT = false;
                if (destinationType.IsGenericType && (destinationType.GetGenericTypeDefinition() == typeof(Nullable<>)))
                {
                    innerType = destinationType.GetGenericArguments()[0];
                    isNullableOfT = true;
                }
                else if (destinationType.IsByRef)
                {
                    innerType = destinationType.GetElementType();
                }
                value = ConvertType(value, innerType, paramName);
                if (isNullableOfT)
                {
                    Type convertedType = value.GetType();
                    if (innerType != convertedType)
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                            "Cannot convert value of parameter '{0}' from '{1}' to '{2}'.",
                            new object[] { paramName, convertedType.FullName, string.Format(CultureInfo.InvariantCulture, "Nullable<{0}>", new object[] { destinationType.GetGenericArguments()[0].FullName }) }));
                    }
                }
            }
            return value;
        }
        
        /// <summary>
        /// Only strings are converted, through the TypeDescriptor converter for the target type;
        /// any other value is returned unchanged and left for SetValue to accept or reject.
        /// </summary>
        private static object ConvertType(object value, Type type, string paramName)
        {
            string text = value as string;
            if (text != null)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(type);
                if (converter == null)
                {
                    return value;
                }
                try
                {
                    // Unsupported and badly formatted strings are rethrown as
                    // InvalidOperationException naming the parameter and both types, and other
                    // exceptions pass through unchanged; BuildDataObject records either kind as
                    // that property's error.
                    value = converter.ConvertFromString(text);
                }
                catch (NotSupportedException)
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                            "Cannot convert value of parameter '{0}' from '{1}' to '{2}'.",
                            new object[] { paramName, typeof(string).FullName, type.FullName }));
                }
                catch (FormatException)
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                            "Cannot convert value of parameter '{0}' from '{1}' to '{2}'.",
                            new object[] { paramName, typeof(string).FullName, type.FullName }));
                }
            }
            return value;
        }

        /// <summary>
        /// A field reports its own static flag. A property counts as static only when it has a
        /// public getter that is static, and any other kind of member counts as non-static.
        /// </summary>
        internal static bool MemberIsStatic(MemberInfo member)
        {
            FieldInfo fieldInfo = member as FieldInfo;
            if (fieldInfo != null)
            {
                return fieldInfo.IsStatic;
            }

            PropertyInfo propertyInfo = member as PropertyInfo;
            if (propertyInfo == null)
            {
                return false;
            }
            MethodInfo getMethod = propertyInfo.GetGetMethod();
            return ((getMethod != null) && getMethod.IsStatic);
        }


        /// <summary>
        /// Copies each writable, serializable-typed property value of newDataObject onto
        /// oldDataObject, using the property list of newDataObject.
        /// </summary>
        internal static Dictionary<string, Exception> SetDataObjectProperties(object oldDataObject, object newDataObject)
        {
            Dictionary<string, Exception> validationErrors = null;

            foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(newDataObject))
            {
                if (prop.PropertyType.IsSerializable && !prop.IsReadOnly)
                {
                    object newValue = prop.GetValue(newDataObject);
                    try
                    {
                        prop.SetValue(oldDataObject, newValue);
                    }
                    catch (Exception ex)
                    {
                        // The dictionary is created only on the first failure, so a null result
                        // means every copy succeeded rather than an empty map.
                        if (validationErrors == null)
                        {
                            validationErrors = new Dictionary<string, Exception>(StringComparer.OrdinalIgnoreCase);
                        }
                        validationErrors[prop.Name] = ex;
                    }
                }
            }
            return validationErrors;
        }

        /// <summary>
        /// Returns the collection's saved view state through IStateManager, or null when there is
        /// no collection.
        /// </summary>
        public static object SaveViewState(ParameterCollection parameters)
        {
            if (parameters != null)
                return ((IStateManager)parameters).SaveViewState();
            return null;
        }

        /// <summary>
        /// Adds the same Parameter objects, not copies, after whatever destination already holds;
        /// does nothing if either collection is null.
        /// </summary>
        public static void CopyParameters(ParameterCollection source, ParameterCollection destination)
        {
            if (source == null || destination == null)
                return;
            foreach (Parameter param in source)
            {
                destination.Add(param);
            }
        }
    }
}
