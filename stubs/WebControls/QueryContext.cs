// Stand-in for System.Web.UI.WebControls.QueryContext and ContextDataSourceContextData of .NET 4's
// System.Web.Extensions, which Mono lacks. Own code written from the calls of OpenAccessLinqDataSourceView.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;

namespace System.Web.UI.WebControls
{
    /// <summary>
    /// The arguments and parameter values of one select.
    /// </summary>
    public class QueryContext
    {
        /// <summary>
        /// Initializes a new instance of the QueryContext class.
        /// </summary>
        public QueryContext(DataSourceSelectArguments arguments, IDictionary<string, object> whereParameters, IOrderedDictionary orderByParameters,
            IDictionary<string, object> groupByParameters, IDictionary<string, object> orderGroupsByParameters, IDictionary<string, object> selectParameters)
        {
            Arguments = arguments;
            WhereParameters = whereParameters;
            OrderByParameters = orderByParameters;
            GroupByParameters = groupByParameters;
            OrderGroupsByParameters = orderGroupsByParameters;
            SelectParameters = selectParameters;
        }

        /// <summary>
        /// Gets the select arguments of the bound control.
        /// </summary>
        public DataSourceSelectArguments Arguments { get; }

        /// <summary>
        /// Gets the values of the Where parameters.
        /// </summary>
        public IDictionary<string, object> WhereParameters { get; }

        /// <summary>
        /// Gets the values of the OrderBy parameters.
        /// </summary>
        public IOrderedDictionary OrderByParameters { get; }

        /// <summary>
        /// Gets the values of the GroupBy parameters.
        /// </summary>
        public IDictionary<string, object> GroupByParameters { get; }

        /// <summary>
        /// Gets the values of the OrderGroupsBy parameters.
        /// </summary>
        public IDictionary<string, object> OrderGroupsByParameters { get; }

        /// <summary>
        /// Gets the values of the Select parameters.
        /// </summary>
        public IDictionary<string, object> SelectParameters { get; }
    }

    /// <summary>
    /// A data context and the entity set taken from it.
    /// </summary>
    public class ContextDataSourceContextData
    {
        /// <summary>
        /// Initializes a new instance of the ContextDataSourceContextData class.
        /// </summary>
        public ContextDataSourceContextData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ContextDataSourceContextData class with a context.
        /// </summary>
        public ContextDataSourceContextData(object context)
        {
            Context = context;
        }

        /// <summary>
        /// Gets or sets the data context.
        /// </summary>
        public object Context { get; set; }

        /// <summary>
        /// Gets or sets the entity set.
        /// </summary>
        public object EntitySet { get; set; }
    }
}
