// Stand-in for System.Web.UI.WebControls.ContextDataSourceView of .NET 4's System.Web.Extensions, which Mono
// lacks. Own code written from the calls of OpenAccessLinqDataSourceView.
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Web.Compilation;

namespace System.Web.UI.WebControls
{
    /// <summary>
    /// A queryable data source view whose source is an entity set of a data context.
    /// </summary>
    public abstract class ContextDataSourceView : QueryableDataSourceView
    {
        /// <summary>
        /// The key of the ContextCreating event.
        /// </summary>
        protected static readonly object EventContextCreating = new object();

        /// <summary>
        /// The key of the ContextCreated event.
        /// </summary>
        protected static readonly object EventContextCreated = new object();

        /// <summary>
        /// The key of the ContextDisposing event.
        /// </summary>
        protected static readonly object EventContextDisposing = new object();

        /// <summary>
        /// Initializes a new instance of the ContextDataSourceView class.
        /// </summary>
        protected ContextDataSourceView(DataSourceControl owner, string viewName, HttpContext context) : base(owner, viewName, context)
        {
        }

        /// <summary>
        /// Gets or sets the current data context.
        /// </summary>
        protected object Context { get; set; }

        /// <summary>
        /// Gets or sets the name of the context's member that is the entity set.
        /// </summary>
        public string EntitySetName { get; set; }

        /// <summary>
        /// Gets or sets the name of the entity type.
        /// </summary>
        public string EntityTypeName { get; set; }

        /// <summary>
        /// Gets the type of the data context.
        /// </summary>
        public abstract Type ContextType { get; }

        /// <summary>
        /// Gets or sets the name of the type of the data context.
        /// </summary>
        public virtual string ContextTypeName { get; set; }

        /// <summary>
        /// Gets the type that EntityTypeName names, else the T of the IQueryable&lt;T&gt; member EntitySetName of the context's type.
        /// </summary>
        protected override Type EntityType
        {
            get
            {
                if (!string.IsNullOrEmpty(EntityTypeName))
                    return BuildManager.GetType(EntityTypeName, true);
                Type contextType = Context != null ? Context.GetType() : ContextType;
                MemberInfo member = contextType.GetMember(EntitySetName, MemberTypes.Field | MemberTypes.Property,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase).First();
                return GetDataObjectType(member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType);
            }
        }

        /// <summary>
        /// Creates the data context and entity set for an operation.
        /// </summary>
        protected abstract ContextDataSourceContextData CreateContext(DataSourceOperation operation);

        /// <summary>
        /// Creates the context for the select, keeps it as Context and returns its entity set.
        /// </summary>
        protected override object GetSource(QueryContext context)
        {
            ContextDataSourceContextData data = CreateContext(DataSourceOperation.Select);
            if (data == null)
                return null;
            Context = data.Context;
            return data.EntitySet;
        }

        /// <summary>
        /// Inserts a new object through a context created for the insert, then disposes the context.
        /// </summary>
        protected override int ExecuteInsert(IDictionary values)
        {
            ContextDataSourceContextData data = CreateContext(DataSourceOperation.Insert);
            try
            {
                Context = data?.Context;
                return base.ExecuteInsert(values);
            }
            finally
            {
                DisposeContext();
            }
        }

        /// <summary>
        /// Disposes a data context that is IDisposable.
        /// </summary>
        protected virtual void DisposeContext(object dataContext)
        {
            IDisposable disposable = dataContext as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }

        /// <summary>
        /// Disposes the current Context and clears it.
        /// </summary>
        protected void DisposeContext()
        {
            if (Context != null)
            {
                DisposeContext(Context);
                Context = null;
            }
        }
    }
}
