// Stand-in for System.Web.UI.WebControls.QueryableDataSourceView of .NET 4's System.Web.Extensions, which Mono
// lacks. Own code written from the calls of OpenAccessLinqDataSourceView; the string expressions are run by
// System.Linq.Dynamic.Core.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Text.RegularExpressions;

namespace System.Web.UI.WebControls
{
    /// <summary>
    /// A data source view that selects from an IQueryable with string expressions, and inserts new objects.
    /// </summary>
    public abstract class QueryableDataSourceView : DataSourceView, IStateManager
    {
        /// <summary>
        /// The key of the Selecting event.
        /// </summary>
        protected static readonly object EventSelecting = new object();

        /// <summary>
        /// The key of the Selected event.
        /// </summary>
        protected static readonly object EventSelected = new object();

        private readonly DataSourceControl owner;
        private readonly HttpContext context;
        private bool tracking;
        private string where, orderBy, groupBy, orderGroupsBy, selectNew;
        private bool autoGenerateWhereClause, autoGenerateOrderByClause, autoPage = true, autoSort = true;
        private ParameterCollection whereParameters, orderByParameters, groupByParameters, orderGroupsByParameters, selectNewParameters,
            insertParameters, updateParameters, deleteParameters;

        /// <summary>
        /// Initializes a new instance of the QueryableDataSourceView class.
        /// </summary>
        protected QueryableDataSourceView(DataSourceControl owner, string viewName, HttpContext context) : base(owner, viewName)
        {
            this.owner = owner;
            this.context = context;
        }

        /// <summary>
        /// Gets or sets the Where expression.
        /// </summary>
        public string Where { get { return where; } set { Set(ref where, value); } }

        /// <summary>
        /// Gets or sets the OrderBy expression.
        /// </summary>
        public string OrderBy { get { return orderBy; } set { Set(ref orderBy, value); } }

        /// <summary>
        /// Gets or sets the GroupBy expression.
        /// </summary>
        public string GroupBy { get { return groupBy; } set { Set(ref groupBy, value); } }

        /// <summary>
        /// Gets or sets the expression that orders the groups.
        /// </summary>
        public string OrderGroupsBy { get { return orderGroupsBy; } set { Set(ref orderGroupsBy, value); } }

        /// <summary>
        /// Gets or sets the projection.
        /// </summary>
        public string SelectNew { get { return selectNew; } set { Set(ref selectNew, value); } }

        /// <summary>
        /// Gets or sets whether each Where parameter that has a value adds a "Name == @Name" term.
        /// </summary>
        public bool AutoGenerateWhereClause { get { return autoGenerateWhereClause; } set { Set(ref autoGenerateWhereClause, value); } }

        /// <summary>
        /// Gets or sets whether the values of the OrderBy parameters are added to the OrderBy expression.
        /// </summary>
        public bool AutoGenerateOrderByClause { get { return autoGenerateOrderByClause; } set { Set(ref autoGenerateOrderByClause, value); } }

        /// <summary>
        /// Gets or sets whether the rows are paged as the bound control asks.
        /// </summary>
        public bool AutoPage { get { return autoPage; } set { Set(ref autoPage, value); } }

        /// <summary>
        /// Gets or sets whether the rows are sorted by the bound control's sort expression.
        /// </summary>
        public bool AutoSort { get { return autoSort; } set { Set(ref autoSort, value); } }

        /// <summary>
        /// Gets the parameters of the Where expression.
        /// </summary>
        public ParameterCollection WhereParameters { get { return Parameters(ref whereParameters); } }

        /// <summary>
        /// Gets the parameters of the OrderBy expression.
        /// </summary>
        public ParameterCollection OrderByParameters { get { return Parameters(ref orderByParameters); } }

        /// <summary>
        /// Gets the parameters of the GroupBy expression.
        /// </summary>
        public ParameterCollection GroupByParameters { get { return Parameters(ref groupByParameters); } }

        /// <summary>
        /// Gets the parameters of the OrderGroupsBy expression.
        /// </summary>
        public ParameterCollection OrderGroupsByParameters { get { return Parameters(ref orderGroupsByParameters); } }

        /// <summary>
        /// Gets the parameters of the projection.
        /// </summary>
        public ParameterCollection SelectNewParameters { get { return Parameters(ref selectNewParameters); } }

        /// <summary>
        /// Gets the parameters that give the insert the values that the bound control does not.
        /// </summary>
        public ParameterCollection InsertParameters { get { return Parameters(ref insertParameters); } }

        /// <summary>
        /// Gets the parameters of the update.
        /// </summary>
        public ParameterCollection UpdateParameters { get { return Parameters(ref updateParameters); } }

        /// <summary>
        /// Gets the parameters of the delete.
        /// </summary>
        public ParameterCollection DeleteParameters { get { return Parameters(ref deleteParameters); } }

        internal IEnumerable<ParameterCollection> SelectParameterCollections
        {
            get { return new[] { WhereParameters, OrderByParameters, GroupByParameters, OrderGroupsByParameters, SelectNewParameters }; }
        }

        /// <summary>
        /// Gets the type of the objects that are inserted.
        /// </summary>
        protected abstract Type EntityType { get; }

        /// <summary>
        /// Inserts a new object.
        /// </summary>
        public int Insert(IDictionary values)
        {
            return ExecuteInsert(values);
        }

        /// <summary>
        /// Updates an object.
        /// </summary>
        public int Update(IDictionary keys, IDictionary values, IDictionary oldValues)
        {
            return ExecuteUpdate(keys, values, oldValues);
        }

        /// <summary>
        /// Deletes an object.
        /// </summary>
        public int Delete(IDictionary keys, IDictionary oldValues)
        {
            return ExecuteDelete(keys, oldValues);
        }

        /// <summary>
        /// Gets the select arguments and the current values of the select parameters.
        /// </summary>
        protected QueryContext CreateQueryContext(DataSourceSelectArguments arguments)
        {
            return new QueryContext(arguments, Values(WhereParameters.GetValues(context, owner)), OrderByParameters.GetValues(context, owner),
                Values(GroupByParameters.GetValues(context, owner)), Values(OrderGroupsByParameters.GetValues(context, owner)), Values(SelectNewParameters.GetValues(context, owner)));
        }

        /// <summary>
        /// Runs Where, OrderBy, GroupBy, OrderGroupsBy, the projection, the sort and the page on the source.
        /// </summary>
        protected IQueryable ExecuteQuery(IQueryable source, QueryContext queryContext)
        {
            DataSourceSelectArguments arguments = queryContext.Arguments;
            List<string> terms = new List<string> { Where };
            if (AutoGenerateWhereClause)
                terms.AddRange(queryContext.WhereParameters.Where(p => p.Value != null).Select(p => p.Key + " == @" + p.Key));
            terms.RemoveAll(string.IsNullOrEmpty);
            if (terms.Count > 0)
                source = Run(source, DynamicQueryableExtensions.Where, "(" + string.Join(") and (", terms) + ")", queryContext.WhereParameters);
            IDictionary<string, object> orderByValues = Values(queryContext.OrderByParameters);
            terms = new List<string> { OrderBy };
            if (AutoGenerateOrderByClause)
                terms.AddRange(orderByValues.Values.Select(v => v as string));
            terms.RemoveAll(string.IsNullOrEmpty);
            if (terms.Count > 0)
                source = Run(source, DynamicQueryableExtensions.OrderBy, string.Join(", ", terms), orderByValues);
            if (!string.IsNullOrEmpty(GroupBy))
            {
                source = Run(source, DynamicQueryableExtensions.GroupBy, GroupBy, queryContext.GroupByParameters);
                if (!string.IsNullOrEmpty(OrderGroupsBy))
                    source = Run(source, DynamicQueryableExtensions.OrderBy, OrderGroupsBy, queryContext.OrderGroupsByParameters);
            }
            if (!string.IsNullOrEmpty(SelectNew))
                source = Run(source, DynamicQueryableExtensions.Select, SelectNew, queryContext.SelectParameters);
            if (AutoSort && !string.IsNullOrEmpty(arguments.SortExpression))
                source = source.OrderBy(arguments.SortExpression);
            if (AutoPage && arguments.MaximumRows > 0)
            {
                if (arguments.RetrieveTotalRowCount)
                    arguments.TotalRowCount = source.Count();
                source = source.Skip(arguments.StartRowIndex).Take(arguments.MaximumRows);
            }
            return source;
        }

        /// <summary>
        /// Gets the T of the IQueryable&lt;T&gt; that a type is or implements.
        /// </summary>
        protected Type GetDataObjectType(Type type)
        {
            return new[] { type }.Concat(type.GetInterfaces())
                .First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IQueryable<>)).GetGenericArguments()[0];
        }

        /// <summary>
        /// Makes a new EntityType object from the values of the bound control and of InsertParameters, and inserts it.
        /// </summary>
        protected override int ExecuteInsert(IDictionary values)
        {
            IDictionary<string, object> allValues = Values(InsertParameters.GetValues(context, owner));
            foreach (DictionaryEntry entry in values)
            {
                allValues[(string)entry.Key] = entry.Value;
            }
            object entity = Activator.CreateInstance(EntityType);
            Dictionary<string, Exception> errors = new Dictionary<string, Exception>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, object> entry in allValues)
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(entity).Find(entry.Key, true);
                if (property == null)
                    continue;
                try
                {
                    property.SetValue(entity, entry.Value == null || property.PropertyType.IsInstanceOfType(entry.Value)
                        ? entry.Value : property.Converter.ConvertFrom(entry.Value));
                }
                catch (Exception e)
                {
                    errors[property.Name] = e;
                }
            }
            if (errors.Count > 0)
            {
                HandleValidationErrors(errors, DataSourceOperation.Insert);
                return -1;
            }
            return InsertObject(entity);
        }

        /// <summary>
        /// Gets the source of the select.
        /// </summary>
        protected abstract object GetSource(QueryContext context);

        /// <summary>
        /// Reports the properties that could not be set.
        /// </summary>
        protected abstract void HandleValidationErrors(IDictionary<string, Exception> errors, DataSourceOperation operation);

        /// <summary>
        /// Keeps the original values of the selected objects.
        /// </summary>
        protected abstract void StoreOriginalValues(IList results);

        /// <summary>
        /// Gets the original values kept for the given keys.
        /// </summary>
        protected abstract IDictionary GetOriginalValues(IDictionary keys);

        /// <summary>
        /// Forgets the original values; the view keeps none of its own here.
        /// </summary>
        protected virtual void ClearOriginalValues()
        {
        }

        /// <summary>
        /// Inserts a new object.
        /// </summary>
        protected abstract int InsertObject(object newEntity);

        /// <summary>
        /// Updates an object.
        /// </summary>
        protected abstract int UpdateObject(object oldEntity, object newEntity);

        /// <summary>
        /// Deletes an object.
        /// </summary>
        protected abstract int DeleteObject(object oldEntity);

        /// <summary>
        /// Saves the view's state.
        /// </summary>
        protected abstract object SaveViewState();

        /// <summary>
        /// Loads the view's state.
        /// </summary>
        protected abstract void LoadViewState(object savedState);

        bool IStateManager.IsTrackingViewState
        {
            get { return tracking; }
        }

        void IStateManager.LoadViewState(object state)
        {
            LoadViewState(state);
        }

        object IStateManager.SaveViewState()
        {
            return SaveViewState();
        }

        void IStateManager.TrackViewState()
        {
            tracking = true;
            foreach (ParameterCollection parameters in SelectParameterCollections)
            {
                ((IStateManager)parameters).TrackViewState();
            }
        }

        private void Set<T>(ref T field, T value)
        {
            if (!Equals(field, value))
            {
                field = value;
                OnDataSourceViewChanged(EventArgs.Empty);
            }
        }

        private ParameterCollection Parameters(ref ParameterCollection parameters)
        {
            if (parameters == null)
            {
                parameters = new ParameterCollection();
                parameters.ParametersChanged += (sender, e) => OnDataSourceViewChanged(EventArgs.Empty);
            }
            return parameters;
        }

        private static IDictionary<string, object> Values(IDictionary values)
        {
            return values.Cast<DictionaryEntry>().ToDictionary(e => (string)e.Key, e => e.Value, StringComparer.OrdinalIgnoreCase);
        }

        // System.Linq.Dynamic.Core takes parameters by position: each @Name becomes @0, @1, ...
        private static IQueryable Run(IQueryable source, Func<IQueryable, string, object[], IQueryable> method, string expression, IDictionary<string, object> parameters)
        {
            List<object> values = new List<object>();
            expression = Regex.Replace(expression, @"@(\w+)", m =>
            {
                values.Add(parameters[m.Groups[1].Value]);
                return "@" + (values.Count - 1);
            });
            return method(source, expression, values.ToArray());
        }
    }
}
