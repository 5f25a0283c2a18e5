/*
 * Bridges untyped sequences and LINQ queries. AsQueryable wraps any object as an IQueryable,
 * whether it is an existing query, a string, a plain or generic sequence, or a single item. ToList
 * turns a query into a typed List by calling Enumerable.ToList through reflection.
 * FindGenericEnumerableType finds a type's IEnumerable<T>, which AsQueryable uses to decide
 * whether items must be copied first. EnumerableContentEquals compares two sequences item by item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Web.DynamicData;


namespace Telerik.OpenAccess.Web
{
    /// <summary>
    /// QueryableDataSourceHelper simplifies the ability to work with IEnumerables as well as IQueryables
    /// </summary>
    internal static class QueryableDataSourceHelper
    {
        /// <summary>
        /// Calls Enumerable.ToList&lt;T&gt; with T set to dataObjectType, so the returned IList is
        /// a List&lt;T&gt;; the query's elements must be assignable to that type for the call to
        /// succeed.
        /// </summary>
        public static IList ToList(this IQueryable query, Type dataObjectType)
        {
            MethodInfo toListMethodInfo = typeof(Enumerable)
                                             .GetMethod("ToList")
                                             .MakeGenericMethod(dataObjectType);
            return (System.Collections.IList)toListMethodInfo.Invoke(null, new object[] { query });
        }

        internal static IQueryable AsQueryable(object o)
        {
            IQueryable queryable = o as IQueryable;
            if (queryable != null)
            {
                return queryable;
            }
            // A string is an IEnumerable<char>, so it is checked first and wrapped as a
            // one-element query instead of being split into characters.
            string str = o as string;
            if (str != null)
            {
                return new string[] { str }.AsQueryable();
            }
            IEnumerable enumerable = o as IEnumerable;
            if (enumerable != null)
            {
                // Sequences that implement IEnumerable<T> are wrapped directly and keep their
                // element type; non-generic ones are copied into a List<object>, so their query
                // element type is object.
                if (FindGenericEnumerableType(o.GetType()) != null)
                {
                    return enumerable.AsQueryable();
                }
                List<object> list = new List<object>();
                foreach (object item in enumerable)
                {
                    list.Add(item);
                }
                return list.AsQueryable();
            }
            // Any other object becomes a one-item query whose element type is the object's runtime
            // type.
            IList singleItemList = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(new Type[] { o.GetType() }));
            singleItemList.Add(o);
            return singleItemList.AsQueryable();
        } 

        /// <summary>
        /// Checks the type itself, then its interfaces recursively, then each base type in turn;
        /// object and string stop the search, so string gives null. Example: List&lt;int&gt; gives
        /// IEnumerable&lt;int&gt; through its interfaces.
        /// </summary>
        public static Type FindGenericEnumerableType(Type type)
        {
            // Skip simple types
            while (type != null && type != typeof(object) && type != typeof(string))
            {
                // Check if the type itself is IEnumerable<>
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    return type;
                }

                // Check all interfaces for IEnumerable<>
                foreach (Type t in type.GetInterfaces())
                {
                    var enumerableType = FindGenericEnumerableType(t);
                    if (enumerableType != null)
                    {
                        return enumerableType;
                    }
                }

                // Interfaces are searched before moving to the base type; a type with several
                // IEnumerable<T> gets whichever one GetInterfaces lists first.
                type = type.BaseType;
            }

            return null;
        }

        /// <summary>
        /// Compares in order using Equals on items of the first sequence, with two nulls counting
        /// as equal; returns true only when both end together and every pair matched, so two empty
        /// sequences are equal.
        /// </summary>
        public static bool EnumerableContentEquals(IEnumerable enumerableA, IEnumerable enumerableB)
        {
            IEnumerator enumeratorA = enumerableA.GetEnumerator();
            IEnumerator enumeratorB = enumerableB.GetEnumerator();

            while (enumeratorA.MoveNext())
            {
                // The second sequence ran out first, so it is shorter.
                if (!enumeratorB.MoveNext())
                {
                    return false;
                }

                object itemA = enumeratorA.Current;
                object itemB = enumeratorB.Current;

                if (itemA == null)
                {
                    if (itemB != null)
                        return false;
                }
                else
                {
                    if (!itemA.Equals(itemB))
                        return false;
                }
            }

            // The first sequence has ended; any item still left in the second means the second is
            // longer.
            if (enumeratorB.MoveNext())
            {
                return false;
            }

            return true;
        }

    }
}
