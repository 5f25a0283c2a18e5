/*
 * Holds the fixed message texts for errors about the context type, the resource set, the endpoint,
 * rows stored in view state, and property assignment. Each one is a const string, so its text is
 * inlined wherever it is used. Messages containing {0} or {1} are format templates and must go
 * through string.Format with that many arguments.
 */
namespace Telerik.OpenAccess.Web
{
    internal struct ExeptionMessages
    {
        public const string ContextUsedBeforeInitialized = "The context can not be used before it is initialized.";
        public const string ContextTypeNameNotSpecified = "The ContextTypeName property of OpenAccessLinqDataSource '{0}' must specify a domain context type.";
        public const string CanNotLoadContextType = "Could not find the type specified in the ContextTypeName property of OpenAccessLinqDataSource '{0}'.";
        public const string InvalidEndpointType = "The end point used by OpenAccessLinqDataSource '{0}' must be a generic IQueryable type with one parameter that is a persistent class.";
        public const string InvalidContextType = "The domain context used by OpenAccessLinqDataSource '{0}' must derive from OpenAccessContext when the Delete, Insert or Update operations are enabled.";
        public const string ResourceSetNameNotSpecified = "The ResourceSetName property of OpenAccessLinqDataSource '{0}' must specify an IQueryable property on the domain context type.";
        /// <summary>
        /// Like ContextUsedBeforeInitialized, this message has no placeholder and is used as is.
        /// </summary>
        public const string CanNotFindRowInViewState = "Could not find a row that matches the given keys in the original values stored in ViewState.  Ensure that the 'keys' dictionary contains unique key values that correspond to a row returned from the previous Select operation.";
        /// <summary>
        /// Takes two arguments: {0} for the type name and {1} for detail text added after the two
        /// spaces.
        /// </summary>
        public const string FailedToSetPropertiesOnType = "Failed to set one or more properties on type {0}.  {1}";
        /// <summary>
        /// Same text as CanNotLoadContextType with a rebuild hint added; both take a single
        /// argument.
        /// </summary>
        public const string CanNotLoadContextTypeFromCurrentAssembly = "Could not find the type specified in the ContextTypeName property of OpenAccessLinqDataSource '{0}'. Please rebuild the project and try again.";
    }
}
