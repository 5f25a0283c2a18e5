using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Web;
using System.Web.Compilation;
using System.Web.DynamicData;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using Telerik.OpenAccess;

namespace Telerik.OpenAccess.Web 
{
    /// <summary>
    /// Wrapper class to send result to the view of OpenAccessLinqDataSource.
    /// The sequence may be consumed by any control that supports the single result set data-bound model.
    /// The only difference when enumerating the result sequence is that both sequence and result set object
    /// should be enumerated within the same session context, as the result set is lazily fetched from the persistent
    /// data storage as the sequence enumerates.
    /// </summary>
    public class OpenAccessLinqDataSourceView : ContextDataSourceView
    {
        private HttpContext _context;
        private Type _contextType;
        private string _contextTypeName;
        private bool _enableDelete;
        private bool _enableInsert;
        private bool _enableUpdate;
        private bool _isNewContext;
        private OpenAccessLinqDataSource _owner;
        private object _selectResult;
        private bool _storeOriginalValues;
        private bool _storeOriginalValuesInViewState = true;
        private Hashtable originalValues; // key: object key string (without concurrency values), value: object key string (with concurrency values)
        private Hashtable actualObjectTypes; // key: object key string (without concurrency values), value: actual entity type name for the key
        /// <summary>
        /// These objects serve only as identity keys into the Events list, which is why each event
        /// needs its own instance.
        /// </summary>
        private static readonly object EventDeleted = new object();
        private static readonly object EventDeleting = new object();
        private static readonly object EventException = new object();
        private static readonly object EventInserted = new object();
        private static readonly object EventInserting = new object();
        private static readonly object EventUpdated = new object();
        private static readonly object EventUpdating = new object();

        /// <summary>
        /// Occurs after the data source has finished running the select method on the context object.
        /// </summary>
        public event EventHandler<OpenAccessLinqDataSourceStatusEventArgs> ContextCreated
        {
            add
            {
                Events.AddHandler(EventContextCreated, value);
            }
            remove
            {
                Events.RemoveHandler(EventContextCreated, value);
            }
        }

        /// <summary>
        /// Occurs while the data source is running the select method on the context object.
        /// </summary>
        public event EventHandler<OpenAccessLinqDataSourceContextEventArgs> ContextCreating
        {
            add
            {
                Events.AddHandler(EventContextCreating, value);
            }
            remove
            {
                Events.RemoveHandler(EventContextCreating, value);
            }
        }

        /// <summary>
        /// Occurs when the OpenAccessLinqDataSource control is about to release its context object, or if the context is about to be released by OpenAccessContextBase.DisposeContextAfterSelect() call to OpenAccessLinqDataSource control.
        /// </summary>
        public event EventHandler<OpenAccessLinqDataSourceDisposeEventArgs> ContextDisposing
        {
            add
            {
                Events.AddHandler(EventContextDisposing, value);
            }
            remove
            {
                Events.RemoveHandler(EventContextDisposing, value);
            }
        }

        /// <summary>
        /// Occurs after the data source has finished deleting a row.
        /// </summary>
        public event EventHandler<OpenAccessLinqDataSourceStatusEventArgs> Deleted
        {
            add
            {
                Events.AddHandler(EventDeleted, value);
            }
            remove
            {
                Events.RemoveHandler(EventDeleted, value);
            }
        }

        /// <summary>
        /// Occurs before the data source deletes a row.
        /// </summary>
        public event EventHandler<OpenAccessLinqDataSourceDeleteEventArgs> Deleting
        {
            add
            {
                Events.AddHandler(EventDeleting, value);
            }
            remove
            {
                Events.RemoveHandler(EventDeleting, value);
            }
        }

        internal event EventHandler<DynamicValidatorEventArgs> Exception
        {
            add
            {
                Events.AddHandler(EventException, value);
            }
            remove
            {
                Events.RemoveHandler(EventException, value);
            }
        }

        /// <summary>
        /// Occurs after the data source has finished inserting an object.
        /// </summary>
        public event EventHandler<OpenAccessLinqDataSourceStatusEventArgs> Inserted
        {
            add
            {
                Events.AddHandler(EventInserted, value);
            }
            remove
            {
                Events.RemoveHandler(EventInserted, value);
            }
        }

        /// <summary>
        /// Occurs before the data source inserts an object.
        /// </summary>
        public event EventHandler<OpenAccessLinqDataSourceInsertEventArgs> Inserting
        {
            add
            {
                Events.AddHandler(EventInserting, value);
            }
            remove
            {
                Events.RemoveHandler(EventInserting, value);
            }
        }

        /// <summary>
        /// Occurs after the data source has finished selecting data.
        /// </summary>
        public event EventHandler<OpenAccessLinqDataSourceStatusEventArgs> Selected
        {
            add
            {
                Events.AddHandler(EventSelected, value);
            }
            remove
            {
                Events.RemoveHandler(EventSelected, value);
            }
        }

        /// <summary>
        /// Occurs before the data source selects data.
        /// </summary>
        public event EventHandler<OpenAccessLinqDataSourceSelectEventArgs> Selecting
        {
            add
            {
                Events.AddHandler(EventSelecting, value);
            }
            remove
            {
                Events.RemoveHandler(EventSelecting, value);
            }
        }

        /// <summary>
        /// Occurs after the data source has finished updating an object.
        /// </summary>
        public event EventHandler<OpenAccessLinqDataSourceStatusEventArgs> Updated
        {
            add
            {
                Events.AddHandler(EventUpdated, value);
            }
            remove
            {
                Events.RemoveHandler(EventUpdated, value);
            }
        }

        /// <summary>
        /// Occurs before the data source updates an object.
        /// </summary>
        public event EventHandler<OpenAccessLinqDataSourceUpdateEventArgs> Updating
        {
            add
            {
                Events.AddHandler(EventUpdating, value);
            }
            remove
            {
                Events.RemoveHandler(EventUpdating, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the OpenAccessLinqDataSourceView class.
        /// </summary>
        public OpenAccessLinqDataSourceView(OpenAccessLinqDataSource owner, string name, HttpContext context) :
            this(owner, name, context, true /*fake*/)
        {
        }
        /// <summary>
        /// Initializes an extended instance of the LinqDataSourceView class.
        /// </summary>
        /// <param name="owner">Parent LinqDataSource control</param>
        /// <param name="name">Name of this view</param>
        /// <param name="context">Current request context</param>
        internal OpenAccessLinqDataSourceView(OpenAccessLinqDataSource owner, string name, HttpContext context, Boolean fake) :
            base(owner, name, context)
        {
            // The request context is kept for evaluating DeleteParameters and UpdateParameters.
            this._context = context;
            this._owner = owner;
        }

        /// <summary>
        /// Invokes the ContextCreated event to inform subscribers that the select method has finished running.
        /// </summary>
        /// <param name="e">Provides data for ContextCreated events.</param>
        /// <remarks>This method is called internally only when the select method has finished running. Using this method itself does not trigger the ContextCreated event.</remarks>
        protected virtual void OnContextCreated(OpenAccessLinqDataSourceStatusEventArgs e)
        {
            EventHandler<OpenAccessLinqDataSourceStatusEventArgs> handler = (EventHandler<OpenAccessLinqDataSourceStatusEventArgs>)base.Events[EventContextCreated];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes the ContextCreating event to inform subscribers that the context is about to be created to run the select method.
        /// </summary>
        /// <param name="e">Provides data for ContextCreating events.</param>
        /// <remarks>This method is called internally when the select method is about to be run. Using this method itself does not trigger the ContextCreating event.</remarks>
        protected virtual void OnContextCreating(OpenAccessLinqDataSourceContextEventArgs e)
        {
            EventHandler<OpenAccessLinqDataSourceContextEventArgs> handler = (EventHandler<OpenAccessLinqDataSourceContextEventArgs>)base.Events[EventContextCreating];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes the ContextDisposing event to inform subscribers that the LinqDataSource control is about to release its context object or the context object is about to be released by a OpenAccessContextBase.DisposeContextAfterSelect() call to an OpenAccessLinqDataSource control. The context object could be used during an asynchronous run.
        /// </summary>
        /// <param name="e">LinqDataSourceDisposeEventArgs data passed by the event.</param>
        /// <remarks>The OnContextDisposing method is called internally when the context object is about to be released. Using this method itself does not trigger the ContextDisposing event.</remarks>
        protected virtual void OnContextDisposing(OpenAccessLinqDataSourceDisposeEventArgs e)
        {
            EventHandler<OpenAccessLinqDataSourceDisposeEventArgs> handler = (EventHandler<OpenAccessLinqDataSourceDisposeEventArgs>)base.Events[EventContextDisposing];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes the Deleted event to inform subscribers that the data source has finished deleting an object.
        /// </summary>
        /// <param name="e">Provides data for Deleted events.</param>
        /// <remarks>This method is called internally only when the data source has finished deleting an object. Using this method itself does not trigger the Deleted event.</remarks>
        protected virtual void OnDeleted(OpenAccessLinqDataSourceStatusEventArgs e)
        {
            EventHandler<OpenAccessLinqDataSourceStatusEventArgs> handler = (EventHandler<OpenAccessLinqDataSourceStatusEventArgs>)base.Events[EventDeleted];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes the Deleting event to inform subscribers that the data source is about to delete an object.
        /// </summary>
        /// <param name="e">Provides data for Deleting events.</param>
        /// <remarks>This method is called internally when the data source is about to delete an object. Using this method itself does not trigger the Deleting event.</remarks>
        protected virtual void OnDeleting(OpenAccessLinqDataSourceDeleteEventArgs e)
        {
            EventHandler<OpenAccessLinqDataSourceDeleteEventArgs> handler = (EventHandler<OpenAccessLinqDataSourceDeleteEventArgs>)base.Events[EventDeleting];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes the Exception event to inform subscribers that an unhandled exception has occurred.
        /// </summary>
        /// <param name="e">Provides data for Exception events.</param>
        /// <remarks>This method is called internally only when an unhandled exception has occurred. Using this method itself does not trigger the Exception event.</remarks>
        protected virtual void OnException(DynamicValidatorEventArgs e)
        {
            EventHandler<DynamicValidatorEventArgs> handler = (EventHandler<DynamicValidatorEventArgs>)base.Events[EventException];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes the Inserted event to inform subscribers that the data source has finished inserting an object.
        /// </summary>
        /// <param name="e">Provides data for Inserted events.</param>
        /// <remarks>This method is called internally only when the data source has finished inserting an object. Using this method itself does not trigger the Inserted event.</remarks>
        protected virtual void OnInserted(OpenAccessLinqDataSourceStatusEventArgs e)
        {
            EventHandler<OpenAccessLinqDataSourceStatusEventArgs> handler = (EventHandler<OpenAccessLinqDataSourceStatusEventArgs>)base.Events[EventInserted];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes the Inserting event to inform subscribers that the data source is about to insert an object.
        /// </summary>
        /// <param name="e">Provides data for Inserting events.</param>
        /// <remarks>This method is called internally when the data source is about to insert an object. Using this method itself does not trigger the Inserting event.</remarks>
        protected virtual void OnInserting(OpenAccessLinqDataSourceInsertEventArgs e)
        {
            EventHandler<OpenAccessLinqDataSourceInsertEventArgs> handler = (EventHandler<OpenAccessLinqDataSourceInsertEventArgs>)base.Events[EventInserting];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes the Selected event to inform subscribers that the data source has finished selecting data.
        /// </summary>
        /// <param name="e">Provides data for Selected events.</param>
        /// <remarks>This method is called internally only when the data source has finished selecting data. Using this method itself does not trigger the Selected event.</remarks>
        protected virtual void OnSelected(OpenAccessLinqDataSourceStatusEventArgs e)
        {
            EventHandler<OpenAccessLinqDataSourceStatusEventArgs> handler = (EventHandler<OpenAccessLinqDataSourceStatusEventArgs>)base.Events[EventSelected];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes the Selecting event to inform subscribers that the data source is about to select data.
        /// </summary>
        /// <param name="e">Provides data for Selecting events.</param>
        /// <remarks>This method is called internally when the data source is about to select data. Using this method itself does not trigger the Selecting event.</remarks>
        protected virtual void OnSelecting(OpenAccessLinqDataSourceSelectEventArgs e)
        {
            EventHandler<OpenAccessLinqDataSourceSelectEventArgs> handler = (EventHandler<OpenAccessLinqDataSourceSelectEventArgs>)base.Events[EventSelecting];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes the Updated event to inform subscribers that the data source has finished updating an object.
        /// </summary>
        /// <param name="e">Provides data for Updated events.</param>
        /// <remarks>This method is called internally only when the data source has finished updating an object. Using this method itself does not trigger the Updated event.</remarks>
        protected virtual void OnUpdated(OpenAccessLinqDataSourceStatusEventArgs e)
        {
            EventHandler<OpenAccessLinqDataSourceStatusEventArgs> handler = (EventHandler<OpenAccessLinqDataSourceStatusEventArgs>)base.Events[EventUpdated];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Invokes the Updating event to inform subscribers that the data source is about to update an object.
        /// </summary>
        /// <param name="e">Provides data for Updating events.</param>
        /// <remarks>This method is called internally when the data source is about to update an object. Using this method itself does not trigger the Updating event.</remarks>
        protected virtual void OnUpdating(OpenAccessLinqDataSourceUpdateEventArgs e)
        {
            EventHandler<OpenAccessLinqDataSourceUpdateEventArgs> handler = (EventHandler<OpenAccessLinqDataSourceUpdateEventArgs>)base.Events[EventUpdating];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Notifies an OpenAccessLinqDataSourceView object that a database error has occurred during an update or delete operation.
        /// </summary>
        /// <param name="errors">A dictionary of errors, where the key is the property path and the value is the exception that occurred. An empty exception key indicates a general error that does not correspond to a particular property on the entity.</param>
        /// <param name="operation">The update or delete operation being performed when the error occurs.</param>
        protected override void HandleValidationErrors(IDictionary<string, Exception> errors, DataSourceOperation operation)
        {
            // errors must not be empty, because First() throws on an empty dictionary. Callers
            // check Any() before calling. The message carries the first error only, and the full
            // dictionary travels with the exception.
            OpenAccessLinqDataSourceValidationException exception = new OpenAccessLinqDataSourceValidationException(
               String.Format(CultureInfo.InvariantCulture, "Failed to set one or more properties on type {0}.  {1}", this.EntityType, errors.Values.First().Message),
               errors);
            bool exceptionHandled = false;
            switch (operation)
            {
                case DataSourceOperation.Delete:
                    OpenAccessLinqDataSourceDeleteEventArgs deleteArgs = new OpenAccessLinqDataSourceDeleteEventArgs(exception);
                    // The matching "-ing" event receives the exception first, then the Exception
                    // event. Only the ExceptionHandled flag set in the "-ing" event decides
                    // whether the exception is thrown.
                    OnDeleting(deleteArgs);
                    OnException(new DynamicValidatorEventArgs(exception, DynamicDataSourceOperation.Delete));
                    exceptionHandled = deleteArgs.ExceptionHandled;
                    break;
                case DataSourceOperation.Insert:
                    OpenAccessLinqDataSourceInsertEventArgs insertArgs = new OpenAccessLinqDataSourceInsertEventArgs(exception);
                    OnInserting(insertArgs);
                    OnException(new DynamicValidatorEventArgs(exception, DynamicDataSourceOperation.Insert));
                    exceptionHandled = insertArgs.ExceptionHandled;
                    break;
                case DataSourceOperation.Update:
                    OpenAccessLinqDataSourceUpdateEventArgs updateArgs = new OpenAccessLinqDataSourceUpdateEventArgs(exception);
                    OnUpdating(updateArgs);
                    OnException(new DynamicValidatorEventArgs(exception, DynamicDataSourceOperation.Update));
                    exceptionHandled = updateArgs.ExceptionHandled;
                    break;
            }

            if (!exceptionHandled)
            {
                throw exception;
            }
        }

        internal void ReleaseSelectContexts()
        {
            // Disposal goes through the DisposeContext override, so ContextDisposing handlers can
            // still cancel it.
            DisposeContext(this.Context);
        }

        /// <summary>
        /// Gets the source of the data used in the data operation performed by the OpenAccessLinqDataSource control.
        /// </summary>
        /// <param name="context">The query context of OpenAccessLinqDataSource.</param>
        /// <returns>The source of the data used in the data operation performed by the OpenAccessLinqDataSource control.</returns>
        protected override object GetSource(QueryContext context)
        {
            OpenAccessLinqDataSourceSelectEventArgs selectingEventArgs = new OpenAccessLinqDataSourceSelectEventArgs(
                context.Arguments, context.WhereParameters, context.OrderByParameters, context.GroupByParameters,
                context.OrderGroupsByParameters, context.SelectParameters);

            OnSelecting(selectingEventArgs);

            // A cancelled Selecting returns no source; _selectResult is not assigned on this path.
            if (selectingEventArgs.Cancel)
            {
                return null;
            }
            _selectResult = selectingEventArgs.Result;
            // Store the original values when the selection mode is Insert/Update/Delete
            var source = _selectResult;
            // Original values are captured only when an edit that needs them (delete or update) is
            // enabled and the rows are whole entities. GroupBy or Select projections yield objects
            // without an ObjectKey, which would make StoreOriginalValues throw.
            // ValidateEditSupported rejects those settings for edits in any case.
            _storeOriginalValues = StoreOriginalValuesInViewState && (CanDelete || CanUpdate)
                                 && string.IsNullOrEmpty(this.GroupBy)
                                 && string.IsNullOrEmpty(this.SelectNew);
            // If no select results specified, create a context and query collection
            // based on model information.  otherwise use what was specified in the Selecting event.
            if (_selectResult == null)
            {
                source = base.GetSource(context);
                _selectResult = source;
            }
            else
            {
                if (_storeOriginalValues)
                {
                    // The Selecting result is still what gets enumerated, because ExecuteSelect
                    // queries _selectResult. The base source is fetched only so that
                    // ExecuteSelect's "result is IQueryable" check can pass and original values
                    // get stored.
                    source = base.GetSource(context);
                }
            }
            return source;
        }

        /// <summary>
        /// Gets an enumerable data collection by running the select statement or method.
        /// </summary>
        /// <param name="arguments">A DataSourceSelectArguments object that represents the parameters to pass to the select statement or method.</param>
        /// <returns>An enumerable data collection.</returns>
        public System.Collections.IEnumerable Select(DataSourceSelectArguments arguments)
        {
            return ExecuteSelect(arguments);
        }

        /// <summary>
        /// Selects a list of entities from the object context based on the parameters of the specified DataSourceSelectArguments object.
        /// </summary>
        /// <param name="arguments">Specifies the sort expressions, which cause elements in the returned sequence to be ordered in ascending or descending order, in the Sorting property.</param>
        /// <returns>An enumerable collection that represents the selected entity.</returns>
        protected override System.Collections.IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
        {
            // Previously stored original values are cleared before each select.
            this.ClearOriginalValues();
            QueryContext context = CreateQueryContext(arguments);
            object result = GetSource(context);
            IList data = null;
            if (_selectResult != null)
            {
                try
                {
                    IQueryable queryable = QueryableDataSourceHelper.AsQueryable(_selectResult);
                    queryable = ExecuteQuery(queryable, context);
                    // Original values are stored only when the element type can hold the
                    // configured entity type. Rows from a projection or unrelated type are
                    // skipped.
                    Type objectType = GetDataObjectType(queryable.GetType());
                    // The list is materialized inside the try, so query execution failures reach
                    // the catch and the Selected/Exception events.
                    data = QueryableDataSourceHelper.ToList(queryable, objectType);
                    if (_storeOriginalValues && result is IQueryable)
                    {
                        if (objectType.IsAssignableFrom(this.EntityType))
                        {
                            StoreOriginalValues(data);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Clearing data keeps the finally block from also raising a success Selected
                    // event after the failure one. A handled failure therefore returns null to the
                    // caller.
                    data = null;
                    var statusEventArgs = new OpenAccessLinqDataSourceStatusEventArgs(e);
                    OnSelected(statusEventArgs);
                    OnException(new DynamicValidatorEventArgs(e, DynamicDataSourceOperation.Select));
                    if (!statusEventArgs.ExceptionHandled)
                    {
                        throw;
                    }
                }
                finally
                {
                    // notify of successful read operations
                    if (data != null)
                    {
                        // -1 means the total is unknown. With 35 matching rows and a page size of
                        // 10, RetrieveTotalRowCount reports 35. Without it, AutoPage leaves -1
                        // because the list holds only one page, while a non-paged list reports its
                        // own Count.
                        var total = -1;
                        if (arguments.RetrieveTotalRowCount)
                        {
                            total = arguments.TotalRowCount;
                        }
                        else if (!AutoPage)
                        {
                            total = data.Count;
                        }

                        var statusEventArgs = new OpenAccessLinqDataSourceStatusEventArgs(data, total);
                        OnSelected(statusEventArgs);
                    }
                }

                // The view drops its reference to the select context here. Edit operations assign
                // their own context, and GetOpenAccessContext throws while this is null.
                Context = null;
            }
            return data;
        }

        protected override void StoreOriginalValues(System.Collections.IList results)
        {
            // Both tables are rebuilt from scratch on each stored select, so only rows from the
            // latest select can later be edited.
            originalValues = new Hashtable();
            actualObjectTypes = new Hashtable();
            foreach (object dataObject in results)
            {
                ObjectKey objectKey = ObjectKeyUtil.GetObjectKeyWithVersion(dataObject);
                // Every row must be a persistent object with a key; one non-persistent row fails
                // the whole select.
                if (objectKey == null)
                    throw new ArgumentOutOfRangeException("results", "The fetched result set contains object without valid ObjectKey.");

                ObjectKey objectKeyWithoutVersion = objectKey.GetWithoutVersion();
                string objectKeyStringWithVersion = GetObjectKeyStringRepresentation(objectKey);
                string objectKeyStringWithoutVersion = GetObjectKeyStringRepresentation(objectKeyWithoutVersion);
                // Hashtable.Add throws ArgumentException on a duplicate key, so the same
                // persistent object appearing twice in one result set aborts the select.
                originalValues.Add(objectKeyStringWithoutVersion, objectKeyStringWithVersion);

                string dataObjectEntityTypeName = dataObject.GetType().FullName;
                // Only rows whose runtime type differs from the configured entity type are
                // recorded, which keeps the view-state table small. For example, a view over
                // Animal that returns a Dog stores the key mapped to Dog's full name.
                // GetActualEntityTypeName falls back to the configured name for every other key.
                if (!string.Equals(this.GetEntityTypeName(), dataObjectEntityTypeName))
                {
                    actualObjectTypes.Add(objectKeyStringWithoutVersion, dataObjectEntityTypeName);
                }
            }
        }

        private string GetObjectKeyStringRepresentation(ObjectKey objectKey)
        {
            if (objectKey == null)
                return null;
            // The converter's string form must round-trip through ConvertFrom in
            // GetObjectKeyFromString. Keys are kept as strings because they are stored in view
            // state.
            ObjectKeyConverter converter = (ObjectKeyConverter)TypeDescriptor.GetConverter(typeof(ObjectKey));
            return converter.ConvertTo(objectKey, typeof(string)) as string;
        }

        private ObjectKey GetObjectKeyFromString(ObjectKey objectKeyWithoutVersion, string objectKeyAsString)
        {
            // Null or empty input yields null instead of a parsed key.
            if (string.IsNullOrEmpty(objectKeyAsString))
            {
                return null;
            }
            ObjectKeyConverter converter = (ObjectKeyConverter)TypeDescriptor.GetConverter(typeof(ObjectKey));
            ObjectKey versionedObjectKey = converter.ConvertFrom(objectKeyAsString) as ObjectKey;
            string objectKeyWithoutVersionAsString = GetObjectKeyStringRepresentation(objectKeyWithoutVersion);
            // The type name is always overwritten from actualObjectTypes, which is keyed by the
            // unversioned key string. The caller's unversioned key must therefore produce the same
            // string as the one recorded in StoreOriginalValues, or the configured entity type is
            // used instead.
            versionedObjectKey.TypeName = GetActualEntityTypeName(objectKeyWithoutVersionAsString);
            return versionedObjectKey;
        }

        private string GetActualEntityTypeName(string key)
        {
            // Missing keys, an empty key or a table not yet loaded all fall back to the configured
            // entity type name.
            if (!string.IsNullOrEmpty(key) && actualObjectTypes != null && actualObjectTypes.ContainsKey(key))
                return actualObjectTypes[key] as string;
            return this.GetEntityTypeName();
        }

        /// <summary>
        /// Original values are tracked as object key strings in originalValues rather than as
        /// per-field dictionaries, so none are handed back here.
        /// </summary>
        protected override IDictionary GetOriginalValues(IDictionary keys)
        {
            return null;
        }

        protected override object SaveViewState()
        {
            // The seven slots must keep the same order as the indexes read back in LoadViewState.
            object[] state = new object[7];

            state[0] = DataSourceHelper.SaveViewState(WhereParameters);
            state[1] = DataSourceHelper.SaveViewState(OrderByParameters);
            state[2] = DataSourceHelper.SaveViewState(GroupByParameters);
            state[3] = DataSourceHelper.SaveViewState(OrderGroupsByParameters);
            state[4] = DataSourceHelper.SaveViewState(SelectNewParameters);

            // Empty tables are left as null slots, so nothing is persisted for them. LoadViewState
            // then leaves the corresponding field untouched.
            if (originalValues != null && originalValues.Count > 0)
            {
                state[5] = originalValues;
            }
            if (actualObjectTypes != null && actualObjectTypes.Count > 0)
            {
                state[6] = actualObjectTypes;
            }

            return state;
        }

        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] state = (object[])savedState;
                if (state[0] != null)
                    ((IStateManager)WhereParameters).LoadViewState(state[0]);
                if (state[1] != null)
                    ((IStateManager)OrderByParameters).LoadViewState(state[1]);
                if (state[2] != null)
                    ((IStateManager)GroupByParameters).LoadViewState(state[2]);
                if (state[3] != null)
                    ((IStateManager)OrderGroupsByParameters).LoadViewState(state[3]);
                if (state[4] != null)
                    ((IStateManager)SelectNewParameters).LoadViewState(state[4]);
                // Original key strings and actual type names come back from view state. That is
                // what lets a later postback find versioned keys for update and delete.
                if (state[5] != null)
                    originalValues = (Hashtable)state[5];
                if (state[6] != null)
                    actualObjectTypes = (Hashtable)state[6];
            }
        }

        /// <summary>
        /// Creates a context for the specified data operation.
        /// </summary>
        /// <param name="operation">The data operation that the returned Object should make possible.</param>
        /// <returns>A ContextDataSourceContextData object that has both a Context and an EntitySet defined as null values.</returns>
        protected override ContextDataSourceContextData CreateContext(DataSourceOperation operation)
        {
            if (operation == DataSourceOperation.Select)
            {
                return this.CreateContextAndTableForSelect();
            }
            return this.CreateContextAndTableForEdit(operation);
        }

        /// <summary>
        /// Creates a context for a select operation.
        /// </summary>
        /// <returns>A context data object for the select operation.</returns>
        private ContextDataSourceContextData CreateContextAndTableForSelect()
        {
            // This is reset first because CreateContextAndTable sets it to true only when it
            // builds the context itself. It stays false when a ContextCreating handler supplies
            // the instance.
            this._isNewContext = false;
            var data = CreateContextAndTable(DataSourceOperation.Select);
            if (data != null)
            {
                if (data.Context != null)
                {
                    // ValidateContextType and ValidateTableType throw only when selecting is
                    // false. For a select, any context and endpoint type is therefore accepted.
                    this.ValidateContextType(data.Context.GetType(), true);
                }
                if (data.EntitySet != null)
                {
                    this.ValidateTableType(data.EntitySet.GetType(), true);
                }
            }
            return data;
        }

        /// <summary>
        /// Creates a context for a data-edit operation.
        /// </summary>
        /// <param name="operation">The data operation (delete, insert, or update) that the returned context will support.</param>
        /// <returns>A context data object for the data-edit operation.</returns>
        private ContextDataSourceContextData CreateContextAndTableForEdit(DataSourceOperation operation)
        {
            var data = CreateContextAndTable(operation);
            if (data != null)
            {
                // A handled failure in CreateContextAndTable can return data without a context.
                // Returning null makes ExecuteDelete and ExecuteUpdate report -1 instead of
                // working on nothing.
                if (data.Context == null)
                {
                    return null;
                }
                this.ValidateContextType(data.Context.GetType(), false);
            }
            return data;
        }

        private ContextDataSourceContextData CreateContextAndTable(DataSourceOperation operation)
        {
            ContextDataSourceContextData data = null;
            // This flag makes ContextCreated fire exactly once per call. The catch raises it with
            // the exception; otherwise the finally raises it with the created context, or with
            // null.
            bool contextCreatedHandled = false;
            try
            {
                OpenAccessLinqDataSourceContextEventArgs contextEventArgs = new OpenAccessLinqDataSourceContextEventArgs(operation);
                OnContextCreating(contextEventArgs);
                // A ContextCreating handler can supply the context through ObjectInstance. Only
                // when it leaves that null is ContextType instantiated.
                data = new ContextDataSourceContextData(contextEventArgs.ObjectInstance);
                Type contextType = null;
                MemberInfo member = null;
                if (data.Context == null)
                {
                    contextType = ContextType;
                    data.Context = CreateContext(contextType);
                    this._isNewContext = true;
                }
                else
                {
                    contextType = data.Context.GetType();
                }

                // The entity set is resolved only for Select. Insert, update and delete work
                // through the context alone.
                if (operation == DataSourceOperation.Select)
                {
                    member = this.GetTableMemberInfo(contextType);
                    if (member != null)
                    {
                        FieldInfo field = member as FieldInfo;
                        if (field != null)
                        {
                            data.EntitySet = field.GetValue(data.Context);
                        }
                        PropertyInfo property = member as PropertyInfo;
                        if (property != null)
                        {
                            data.EntitySet = property.GetValue(data.Context, null);
                        }
                    }
                    if (data.EntitySet == null)
                    {
                        // This throw happens inside the try, so it is reported through
                        // ContextCreated and Exception and can be marked as handled like any other
                        // creation failure.
                        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Could not find a property called '{0}' on the domain context type '{1}' of OpenAccessLinqDataSource '{2}'.", ResourceSetName, contextType.Name, _owner.ID));
                    }
                }
            }
            catch (Exception e)
            {
                contextCreatedHandled = true;
                var statusEventArgs = new OpenAccessLinqDataSourceStatusEventArgs(e);
                OnContextCreated(statusEventArgs);
                OnException(new DynamicValidatorEventArgs(e, DynamicDataSourceOperation.ContextCreate));
                if (!statusEventArgs.ExceptionHandled)
                {
                    throw;
                }
            }
            finally
            {
                if (!contextCreatedHandled)
                {
                    var statusEventArgs = new OpenAccessLinqDataSourceStatusEventArgs(data == null ? null : data.Context);
                    OnContextCreated(statusEventArgs);
                }
            }
            return data;
        }

        /// <summary>
        /// This can be overridden to construct the context another way. CreateContextAndTable calls
        /// it only when no ContextCreating handler supplied an instance.
        /// </summary>
        protected virtual object CreateContext(Type contextType)
        {
            return DataSourceHelper.CreateObjectInstance(contextType);
        }

        /// <summary>
        /// Performs the actual insertion operation when the Insert method is called.
        /// </summary>
        /// <param name="values">The new object with data that was extracted from the user interface (UI) during the insert operation. Must not be null.</param>
        /// <returns>A Boolean value that indicates whether the operation was successfully completed.</returns>
        protected override int ExecuteInsert(IDictionary values)
        {
            ValidateInsertSupported(values);
            return base.ExecuteInsert(values);
        }

        /// <summary>
        /// Determines whether an insert operation is valid.
        /// </summary>
        /// <param name="values">The new row of edited data that was extracted from the user interface (UI) during the insert operation.</param>
        protected virtual void ValidateInsertSupported(IDictionary values)
        {
            // Checks run in order: the operation flag, then the shape rules shared by all edits,
            // then the values. A null or empty values dictionary is rejected.
            if (!CanInsert)
            {
                throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "OpenAccessLinqDataSource '{0}' does not support the Insert operation unless EnableInsert is true.", _owner.ID));
            }
            ValidateEditSupported();
            if (values == null || values.Count == 0)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "OpenAccessLinqDataSource '{0}' has no values to insert. Check that the 'values' dictionary contains values.", _owner.ID));
            }
        }

        /// <summary>
        /// Performs the actual database insert of the object by using the data context.
        /// </summary>
        /// <param name="newEntity">The object to insert.</param>
        /// <returns>1 if the statement affected one row of data; -1 if the statement failed.</returns>
        protected override int InsertObject(object newEntity)
        {
            OpenAccessLinqDataSourceInsertEventArgs insertingEventArgs = new OpenAccessLinqDataSourceInsertEventArgs(newEntity);
            OnInserting(insertingEventArgs);
            if (insertingEventArgs.Cancel)
            {
                // A cancelled insert returns -1 without raising Inserted.
                return -1;
            }

            OpenAccessLinqDataSourceStatusEventArgs statusEventArgs = null;
            try
            {
                // NewObject is read from the event args rather than newEntity, so an Inserting
                // handler can substitute the object to insert.
                InsertDataObject(insertingEventArgs.NewObject);
            }
            catch (Exception e)
            {
                // A failure raises Inserted with the exception, then Exception. The method returns
                // -1 only when a handler marked it handled; otherwise the original exception is
                // rethrown.
                statusEventArgs = new OpenAccessLinqDataSourceStatusEventArgs(e);
                OnInserted(statusEventArgs);
                OnException(new DynamicValidatorEventArgs(e, DynamicDataSourceOperation.Insert));
                if (!statusEventArgs.ExceptionHandled)
                {
                    throw;
                }
                return -1;
            }
            statusEventArgs = new OpenAccessLinqDataSourceStatusEventArgs(insertingEventArgs.NewObject);
            OnInserted(statusEventArgs);
            return 1;
        }

        /// <summary>
        /// Attaches an object to the context so that it will be tracked and can be persisted to the data store by the Add operation.
        /// </summary>
        /// <param name="newObject">The object to insert.</param>
        private void InsertDataObject(object newObject)
        {
            OpenAccessContext context = this.GetOpenAccessContext();
            context.Add(newObject);
            // Each insert, update or delete calls SaveChanges right away, so every operation is
            // committed on its own.
            context.SaveChanges();
        }

        /// <summary>
        /// Performs the actual data-delete operation on the data context.
        /// </summary>
        /// <param name="keys">An IDictionary object that contains the primary key of the row to delete.</param>
        /// <param name="oldValues">An IDictionary object that contains the field values of the row before the delete operation. This parameter is included for conflict detection and is not used by the LinqDataSource control.</param>
        /// <returns>1 if the statement affected one row of data; -1 if the statement failed.</returns>
        protected override int ExecuteDelete(IDictionary keys, IDictionary oldValues)
        {
            ValidateDeleteSupported(keys, oldValues);
            // Only keys the request did not supply are filled in, so posted keys win over
            // DeleteParameters, and the caller's dictionary is changed in place. For example, keys
            // {Id=5} with parameters {Id=7, TenantId=2} becomes {Id=5, TenantId=2}.
            foreach (DictionaryEntry entry in DeleteParameters.GetValues(_context, _owner))
            {
                if (!keys.Contains(entry.Key))
                    keys[entry.Key] = entry.Value;
            }
            ContextDataSourceContextData data = null;
            try
            {
                data = this.CreateContext(DataSourceOperation.Delete);
                if (data != null)
                {
                    // Context must be assigned before GetObjectByKeys, because that method reads
                    // it through GetOpenAccessContext.
                    Context = data.Context;
                    object entity = null;
                    // Update and delete depend on the key strings saved in view state. With that
                    // setting off, the operation is refused.
                    if (StoreOriginalValuesInViewState)
                        entity = this.GetObjectByKeys(keys);
                    else
                        throw new InvalidOperationException("Currently OpenAccessLinqDataSource does not support data changes when StoreOriginalValuesInViewState='false'. Please set StoreOriginalValuesInViewState='true' to perform update or delete operations.");

                    IDictionary<string, Exception> validationErrors = new Dictionary<string, Exception>(StringComparer.OrdinalIgnoreCase);
                    if (validationErrors.Any())
                    {
                        HandleValidationErrors(validationErrors, DataSourceOperation.Update);
                        return -1;
                    }

                    return DeleteObject(entity);
                }
            }
            finally
            {
                // The edit context is disposed in every case, including exceptions, a handled
                // validation failure and a null context. This goes through the DisposeContext
                // override, so ContextDisposing handlers see it.
                base.DisposeContext();
            }
            // Reached only when CreateContext returned null, for example after a context-creation
            // failure that a handler marked as handled.
            return -1;
        }

        /// <summary>
        /// Determines whether a delete operation is valid.
        /// </summary>
        /// <param name="keys">The primary keys of the row to delete.</param>
        /// <param name="oldValues">The values of the row before the update.</param>
        protected virtual void ValidateDeleteSupported(IDictionary keys, IDictionary oldValues)
        {
            if (!CanDelete)
            {
                throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "OpenAccessLinqDataSource '{0}' does not support the Delete operation unless EnableDelete is true.", _owner.ID));
            }
            ValidateEditSupported();
        }

        /// <summary>
        /// Implements the actual data update operation.
        /// </summary>
        /// <param name="keys">An IDictionary object containing the primary keys of the row to update.</param>
        /// <param name="values">An IDictionary object containing the new values for the row.</param>
        /// <param name="oldValues">An IDictionary object that contains the original values for the row. This parameter is included for conflict detection and is not used by the LinqDataSource control.</param>
        /// <returns>1 if the statement affected one row of data; -1 if the statement failed.</returns>
        protected override int ExecuteUpdate(IDictionary keys, IDictionary values, IDictionary oldValues)
        {
            ValidateUpdateSupported(keys, values, oldValues);
            // UpdateParameters fill missing entries in values, not keys, so they supply new field
            // values and never change which object is located. Values already posted take
            // precedence.
            foreach (DictionaryEntry entry in UpdateParameters.GetValues(_context, _owner))
            {
                if (!values.Contains(entry.Key))
                    values[entry.Key] = entry.Value;
            }
            ContextDataSourceContextData data = null;
            try
            {
                data = this.CreateContext(DataSourceOperation.Update);
                if (data != null)
                {
                    Context = data.Context;
                    object oldEntity = null;
                    if (StoreOriginalValuesInViewState)
                        oldEntity = this.GetObjectByKeys(keys);
                    else
                        throw new InvalidOperationException("Currently OpenAccessLinqDataSource does not support data changes when StoreOriginalValuesInViewState='false'. Please set StoreOriginalValuesInViewState='true' to perform update or delete operations.");

                    IDictionary<string, Exception> validationErrors = new Dictionary<string, Exception>(StringComparer.OrdinalIgnoreCase);
                    // BuildDataObject collects per-property conversion failures into
                    // validationErrors, whose names compare case-insensitively, rather than
                    // throwing. A non-empty result is routed through HandleValidationErrors, which
                    // throws unless a handler marks it handled.
                    object newEntity = DataSourceHelper.BuildDataObject(this.EntityType, oldEntity, keys, values, validationErrors);

                    if (validationErrors.Any())
                    {
                        HandleValidationErrors(validationErrors, DataSourceOperation.Update);
                        return -1;
                    }

                    return UpdateObject(oldEntity, newEntity);
                }
            }
            finally
            {
                base.DisposeContext();
            }
            return -1;
        }

        /// <summary>
        /// Determines whether an update operation is valid.
        /// </summary>
        /// <param name="keys">The primary keys of the row to update.</param>
        /// <param name="values">The new values of the row.</param>
        /// <param name="oldValues">The values of the row before the update.</param>
        protected virtual void ValidateUpdateSupported(IDictionary keys, IDictionary values, IDictionary oldValues)
        {
            if (!CanUpdate)
            {
                throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "OpenAccessLinqDataSource '{0}' does not support the Update operation unless EnableUpdate is true.", _owner.ID));
            }
            ValidateEditSupported();
        }

        /// <summary>
        /// Determines whether a delete, insert, or update operation is valid.
        /// </summary>
        protected virtual void ValidateEditSupported()
        {
            // GroupBy and Select projections do not yield entity instances, so every edit
            // operation refuses them.
            if (!string.IsNullOrEmpty(GroupBy))
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "OpenAccessLinqDataSource '{0}' does not support the GroupBy property when the Delete, Insert or Update operations are enabled.", _owner.ID));
            }
            if (!string.IsNullOrEmpty(SelectNew))
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "OpenAccessLinqDataSource '{0}' does not support the Select property when the Delete, Insert or Update operations are enabled.", _owner.ID));
            }
        }

        /// <summary>
        /// Performs the actual update operation on the database.
        /// </summary>
        /// <param name="oldEntity">The original row of data in the data store.</param>
        /// <param name="newEntity">The new row of edited data that was extracted from the user interface (UI) during the delete operation.</param>
        /// <returns>1 if the statement affected one row of data; -1 if the statement failed.</returns>
        protected override int UpdateObject(object oldEntity, object newEntity)
        {
            OpenAccessLinqDataSourceUpdateEventArgs updateEventArgs = new OpenAccessLinqDataSourceUpdateEventArgs(oldEntity, newEntity);
            OnUpdating(updateEventArgs);
            if (updateEventArgs.Cancel)
            {
                return -1;
            }
            OpenAccessLinqDataSourceStatusEventArgs statusEventArgs = null;
            try
            {
                // The objects are read back from the event args, so an Updating handler can
                // replace either the original or the new object.
                UpdateDataObject(updateEventArgs.OriginalObject, updateEventArgs.NewObject);
            }
            catch (Exception e)
            {
                statusEventArgs = new OpenAccessLinqDataSourceStatusEventArgs(e);
                OnUpdated(statusEventArgs);
                OnException(new DynamicValidatorEventArgs(e, DynamicDataSourceOperation.Update));
                if (!statusEventArgs.ExceptionHandled)
                {
                    throw;
                }
                return -1;
            }
            statusEventArgs = new OpenAccessLinqDataSourceStatusEventArgs(updateEventArgs.NewObject);
            OnUpdated(statusEventArgs);
            return 1;
        }

        /// <summary>
        /// Attaches the payload to the original object so that it will be tracked and can be persisted to the data store by the SaveChanges operation.
        /// </summary>
        /// <param name="oldDataObject">The original object to update.</param>
        /// <param name="newDataObject">The new object that contains the update data. </param>
        /// <remarks>During update the payload object is set to the original object.</remarks>
        protected virtual void UpdateDataObject(object oldDataObject, object newDataObject)
        {
            // The new values are copied onto the original tracked instance, so SaveChanges
            // persists them on that object. A null result means every property was set.
            Dictionary<string, Exception> validationErrors = DataSourceHelper.SetDataObjectProperties(oldDataObject, newDataObject);
            if (validationErrors != null)
            {
                throw new OpenAccessLinqDataSourceValidationException(
                        String.Format(CultureInfo.InvariantCulture, "Failed to set one or more properties on type {0}.  {1}", oldDataObject.GetType(), validationErrors.Values.First().Message),
                        validationErrors);
            }
            OpenAccessContext context = this.GetOpenAccessContext();
            context.SaveChanges();
        }

        private object GetObjectByKeys(IDictionary keys)
        {
            ObjectKey objectKey = GetObjectKeyByObjectKeyParts(keys);
            if (StoreOriginalValuesInViewState)
            {
                // The versioned key carries the concurrency values captured at select time. The
                // object is then loaded with the version the user saw.
                objectKey = GetVersionedObjectKey(objectKey);
            }
            OpenAccessContext context = this.GetOpenAccessContext();
            return context.GetObjectByKey(objectKey);
        }

        private ObjectKey GetVersionedObjectKey(ObjectKey objectKey)
        {
            String objectKeyAsString = this.GetObjectKeyStringRepresentation(objectKey);
            if (!originalValues.Contains(objectKeyAsString))
            { // try to find manually because primary keys may not match, but version fields may
                // When the posted key string is not in the table, the object is loaded by the
                // unversioned key and the lookup string is rebuilt from that instance. This
                // handles cases where the posted string does not match the stored string exactly.
                OpenAccessContext context = this.GetOpenAccessContext();
                object unversionedObject = context.GetObjectByKey(objectKey);
                if (unversionedObject != null)
                {
                    ObjectKey unversionedObjectKey = ObjectKeyUtil.GetObjectKey(unversionedObject);
                    objectKeyAsString = GetObjectKeyStringRepresentation(unversionedObjectKey);
                }

                // Still missing means the row was not part of the last stored select, so no
                // concurrency values exist to load it with.
                if (!originalValues.Contains(objectKeyAsString))
                    throw new ArgumentOutOfRangeException("objectKey", "No version information could be found for the current object.");
            }

            string versionedObjectKeyAsString = originalValues[objectKeyAsString] as string;

            return GetObjectKeyFromString(objectKey, versionedObjectKeyAsString);
        }

        private ObjectKey GetObjectKeyByObjectKeyParts(IDictionary keys, IDictionary versionValues)
        {
            List<ObjectKeyMember> keyMembers = new List<ObjectKeyMember>(keys.Count);
            // Each dictionary entry becomes one key member named by the entry key's string form.
            // The resulting key carries no version members.
            foreach (object keyName in keys.Keys)
            {
                ObjectKeyMember objectKeyMember = new ObjectKeyMember(keyName.ToString(), keys[keyName]);
                keyMembers.Add(objectKeyMember);
            }
            List<ObjectVersionMember> versionMembers = new List<ObjectVersionMember>(versionValues.Count);
            foreach (object keyName in versionValues.Keys)
            {
                ObjectVersionMember objectVersionMember = new ObjectVersionMember(keyName.ToString(), versionValues[keyName]);
                versionMembers.Add(objectVersionMember);
            }
            string entityType = this.GetEntityTypeName();

            return new ObjectKey(entityType, keyMembers, versionMembers);
        }

        private ObjectKey GetObjectKeyByObjectKeyParts(IDictionary keys)
        {
            List<ObjectKeyMember> keyMembers = new List<ObjectKeyMember>(keys.Count);
            foreach (object keyName in keys.Keys)
            {
                ObjectKeyMember objectKeyMember = new ObjectKeyMember(keyName.ToString(), keys[keyName]);
                keyMembers.Add(objectKeyMember);
            }
            string entityType = this.GetEntityTypeName();

            return new ObjectKey(entityType, keyMembers);
        }

        private string GetEntityTypeName()
        {
            // An explicit EntityTypeName takes precedence over EntityType's full name. Key
            // construction and type comparisons all use this value.
            if (!string.IsNullOrEmpty(this.EntityTypeName))
            {
                return this.EntityTypeName;
            }
            else if (this.EntityType != null)
            {
                return this.EntityType.FullName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Performs the actual database delete of the object by using the data context.
        /// </summary>
        /// <param name="oldEntity">An object that contains original values extracted from the user interface (UI).</param>
        /// <returns>1 if the statement affected one row of data; -1 if the statement failed.</returns>
        protected override int DeleteObject(object oldEntity)
        {
            OpenAccessLinqDataSourceDeleteEventArgs deletingEventArgs = new OpenAccessLinqDataSourceDeleteEventArgs(oldEntity);
            // The object is read back from the event args, so a Deleting handler can replace the
            // object that gets deleted.
            OnDeleting(deletingEventArgs);
            if (deletingEventArgs.Cancel)
            {
                return -1;
            }
            OpenAccessLinqDataSourceStatusEventArgs statusEventArgs = null;
            try
            {
                DeleteDataObject(deletingEventArgs.OriginalObject);
            }
            catch (Exception e)
            {
                statusEventArgs = new OpenAccessLinqDataSourceStatusEventArgs(e);
                OnDeleted(statusEventArgs);
                OnException(new DynamicValidatorEventArgs(e, DynamicDataSourceOperation.Delete));
                if (!statusEventArgs.ExceptionHandled)
                {
                    throw;
                }
                return -1;
            }
            statusEventArgs = new OpenAccessLinqDataSourceStatusEventArgs(deletingEventArgs.OriginalObject);
            OnDeleted(statusEventArgs);
            return 1;
        }

        /// <summary>
        /// Removes an object from the context so that it will be removed from the data store by the Delete operation.
        /// </summary>
        /// <param name="deletedObject">The object to delete.</param>
        private void DeleteDataObject(object deletedObject)
        {
            OpenAccessContext context = this.GetOpenAccessContext();
            context.Delete(deletedObject);
            context.SaveChanges();
        }

        /// <summary>
        /// Gets the resource used as the select/update endpoint in OpenAccessLinqDataSource.
        /// </summary>
        /// <param name="contextType">The type that contains the endpoint.</param>
        /// <returns>The MemberInfo object that represents the endpoint.</returns>
        protected virtual MemberInfo GetTableMemberInfo(Type contextType)
        {
            string endpointName = ResourceSetName;
            // Without ResourceSetName, the endpoint is derived from the entity type on the context
            // type. In that case EntityTypeName must be set, or this throws.
            if (String.IsNullOrEmpty(endpointName))
            {
                if (String.IsNullOrEmpty(this.EntityTypeName))
                {
                    throw new InvalidOperationException(
                        String.Format(
                        CultureInfo.InvariantCulture,
                        "The ResourceSetName property of OpenAccessLinqDataSource '{0}' must specify an IQueryable property on the domain context type.",
                        _owner.ID));
                }
                else
                {
                    Type entityType = this.EntityType;
                    endpointName = Utils.GetEndPointForClassFullName(contextType, entityType);
                }
            }
            return GetMethodInfoForEndpoint(contextType, endpointName);
        }

        /// <summary>
        /// Gets the member information for an endpoint.
        /// </summary>
        /// <param name="contextType">The type of the context that defines the endpoint.</param>
        /// <param name="endPointName">The name of the endpoint property.</param>
        /// <returns>A MemberInfo object representing the endpoint.</returns>
        private static MemberInfo GetMethodInfoForEndpoint(Type contextType, string endPointName)
        {
            // Public instance and static fields and properties are searched. The name comparison
            // ignores case, and the first match in FindMembers order wins.
            MemberInfo[] members = contextType.FindMembers(MemberTypes.Field | MemberTypes.Property, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public, null, null);
            for (int i = 0; i < members.Length; i++)
            {
                if (string.Equals(members[i].Name, endPointName, StringComparison.OrdinalIgnoreCase))
                {
                    return members[i];
                }
            }
            // A null result makes CreateContextAndTable throw its "Could not find a property"
            // error for Select.
            return null;
        }

        /// <summary>
        /// Determines whether the type representing the object context supports the operation.
        /// </summary>
        /// <param name="contextType">The type that represents the object context.</param>
        /// <param name="selecting">A Boolean value that indicates whether the setting is for a Select operation.</param>
        protected virtual void ValidateContextType(Type contextType, bool selecting)
        {
            // Only edit operations require an OpenAccessContext. GetOpenAccessContext casts to
            // that type, and the cast would fail otherwise.
            if (!selecting && !typeof(OpenAccessContext).IsAssignableFrom(contextType))
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "The domain context used by OpenAccessLinqDataSource '{0}' must derive from OpenAccessContext when the Delete, Insert or Update operations are enabled.", _owner.ID));
            }
        }

        /// <summary>
        /// Determines whether the type representing the object context endpoint supports the operation.
        /// </summary>
        /// <param name="tableType">The type that represents the endpoint.</param>
        /// <param name="selecting">A Boolean value that indicates whether the setting is for a Select operation.</param>
        protected virtual void ValidateTableType(Type tableType, bool selecting)
        {
            if (!selecting)
            {
                // Edits require a generic IQueryable endpoint with exactly one type argument.
                if (!(tableType.IsGenericType && tableType.GetGenericArguments().Length == 1 && typeof(IQueryable).IsAssignableFrom(tableType)))
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "The end point used by OpenAccessLinqDataSource '{0}' must be a generic IQueryable type with one parameter that is a persistent class.", _owner.ID));
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the OpenAccessLinqDataSourceView object can perform data deletions.
        /// </summary>
        public override bool CanDelete
        {
            get { return EnableDelete; }
        }

        /// <summary>
        /// Gets a value that indicates whether the OpenAccessLinqDataSourceView object can insert new data.
        /// </summary>
        public override bool CanInsert
        {
            get { return EnableInsert; }
        }

        /// <summary>
        /// Gets a value that indicates whether the OpenAccessLinqDataSourceView supports server-side paging.
        /// </summary>
        public override bool CanPage
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value that indicates whether the OpenAccessLinqDataSourceView supports retrieving the total number of records that a query would return if paging were not used.
        /// </summary>
        public override bool CanRetrieveTotalRowCount
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value that indicates whether the OpenAccessLinqDataSourceView supports server-side sorting.
        /// </summary>
        public override bool CanSort
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value that indicates whether the OpenAccessLinqDataSourceView can support editing data.
        /// </summary>
        public override bool CanUpdate
        {
            get { return EnableUpdate; }
        }

        /// <summary>
        /// Gets the object Type from the type name or by referencing the context instance.
        /// </summary>
        public override Type ContextType
        {
            [SecuritySafeCritical]
            get
            {
                // The resolved type is cached until ContextTypeName changes, and the setter clears
                // the cache.
                if (_contextType == null)
                {
                    string name = ContextTypeName;
                    if (String.IsNullOrEmpty(name))
                    {
                        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "The ContextTypeName property of OpenAccessLinqDataSource '{0}' must specify a domain context type.", _owner.ID));
                    }
                    try
                    {
                        // BuildManager.GetType is called with throwOnError and ignoreCase both
                        // true, so an unknown name throws instead of returning null.
                        _contextType = BuildManager.GetType(name, true, true);
                    }
                    catch (TypeLoadException e)
                    {
                        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Could not find the type specified in the ContextTypeName property of OpenAccessLinqDataSource '{0}'. Please rebuild the project and try again.", _owner.ID), e);
                    }
                    catch (Exception e)
                    {
                        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Could not find the type specified in the ContextTypeName property of OpenAccessLinqDataSource '{0}'.", _owner.ID), e);
                    }
                }
                return _contextType;
            }
        }

        /// <summary>
        /// Gets the type name of the context object on which the LINQ to Entities queries that are represented by the view are made.
        /// </summary>
        public override string ContextTypeName
        {
            get
            {
                // Never returns null, so callers only need an empty-string check.
                return _contextTypeName ?? string.Empty;
            }
            set
            {
                // The view-changed event is raised only on an actual change; setting the same
                // value does nothing.
                if (_contextTypeName != value)
                {
                    _contextTypeName = value;
                    this._contextType = null;
                    OnDataSourceViewChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the records represented by the view can be deleted.
        /// </summary>
        public bool EnableDelete
        {
            get { return _enableDelete; }
            set
            {
                if (_enableDelete != value)
                {
                    _enableDelete = value;
                    OnDataSourceViewChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the records represented by the view can be inserted into the data source.
        /// </summary>
        public bool EnableInsert
        {
            get { return _enableInsert; }
            set
            {
                if (_enableInsert != value)
                {
                    _enableInsert = value;
                    OnDataSourceViewChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the records represented by the view can be modified.
        /// </summary>
        public bool EnableUpdate
        {
            get { return _enableUpdate; }
            set
            {
                if (_enableUpdate != value)
                {
                    _enableUpdate = value;
                    OnDataSourceViewChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether original values are persisted to the ViewState. 
        /// </summary>
        /// <remarks>
        /// Warning: Original values are critical to the integrity of update and delete operations.
        /// If original values are not persisted, only insert operations will be supported by the OpenAccessLinqDataSource.
        /// </remarks>
        public bool StoreOriginalValuesInViewState
        {
            get { return _storeOriginalValuesInViewState; }
            set
            {
                if (_storeOriginalValuesInViewState != value)
                {
                    _storeOriginalValuesInViewState = value;
                    OnDataSourceViewChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the endpoint name that the OpenAccessLinqDataSource control uses for modifying data based on a resource set.
        /// </summary>
        public string ResourceSetName
        {
            get { return this.EntitySetName; }
            set
            {
                // Unlike the other setters, this one raises no view-changed event.
                if (this.EntitySetName != value)
                {
                    this.EntitySetName = value;
                }
            }
        }

        private OpenAccessContext GetOpenAccessContext()
        {
            if (Context != null)
            {
                // This cast depends on the context having passed ValidateContextType for edits.
                return (OpenAccessContext)Context;
            }
            throw new InvalidOperationException("The context can not be used before it is initialized.");
        }

        protected override void DisposeContext(object dataContext)
        {
            OpenAccessLinqDataSourceDisposeEventArgs disposingEventArgs = new OpenAccessLinqDataSourceDisposeEventArgs(dataContext);
            OnContextDisposing(disposingEventArgs);
            // A ContextDisposing handler can cancel disposal, for example to keep the context
            // alive while a lazily fetched result is still being enumerated.
            if (!disposingEventArgs.Cancel)
            {
                base.DisposeContext(dataContext);
            }
        }

        /// <summary>
        /// Gets the type of the entity handled by the view.
        /// </summary>
        public new Type EntityType
        {
            get { return base.EntityType; }
        }
    }
}
