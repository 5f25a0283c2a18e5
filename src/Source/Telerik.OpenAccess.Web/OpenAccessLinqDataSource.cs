#pragma warning disable 1591

namespace Telerik.OpenAccess.Web {
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Web.DynamicData;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Runtime.Serialization;
	using Telerik.OpenAccess;
	using System.Linq;
	using System.Security;
	using System.Security.Permissions;
	using Telerik.OpenAccess.Web;

	/// <summary>
	/// A data source control that is designed for the Web applications
	/// that resembles other ASP.NET data source controls such as the LinqDataSource.
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// The OpenAccessLinqDataSource control also supports Dynamic Data applications by exposing some
	/// additional properties and events.</para>
	/// 	<para>See Also:</para>
	/// 	<para>
	/// <see cref="OpenAccessLinqDataSource"/>
	/// OpenAccessLinqDataSource</para>
	/// </remarks>
	/// <exclude/>
	[	DefaultProperty("ContextTypeName"), 
		Description("Connect your application to a Telerik OpenAccess Domain Model."), 
		DefaultEvent("Selecting"), 
		Designer("Telerik.OpenAccess.Web.Design.OpenAccessLinqDataSourceDesigner, Telerik.OpenAccess.Web.Design, Version=2014.3.1209.1, Culture=neutral, PublicKeyToken=7ce17eeaf1d59342"), 
		DisplayName("OpenAccessLinqDataSource"), 
		ParseChildren(true), 
		PersistChildren(false), 
		ToolboxBitmap(typeof(OpenAccessLinqDataSource)),
		ToolboxData("<{0}:OpenAccessLinqDataSource Runat=\"server\" />")
	]
	public class OpenAccessLinqDataSource : ContextDataSource, IDynamicDataSource, IDataSource {
		#region Private Fields

		private const string DefaultViewName = "DefaultView";

		private OpenAccessLinqDataSourceView view;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSource"/> class.
		/// </summary>
		public OpenAccessLinqDataSource() {
		}

		#endregion Public Constructors

		#region Public Events

		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		[
			Category("Data"), 
			Description("Event raised after the context is created unless a query result is specified during the Selecting event.")
		]
		public event EventHandler<OpenAccessLinqDataSourceStatusEventArgs> ContextCreated {
			add {
				View.ContextCreated += value;
			}

			remove {
				View.ContextCreated -= value;
			}
		}

		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		[
			Category("Data"), 
			Description("Event raised before the context is created unless a query result is specified during the Selecting event.")
		]
		public event EventHandler<OpenAccessLinqDataSourceContextEventArgs> ContextCreating {
			add {
				View.ContextCreating += value;
			}

			remove {
				View.ContextCreating -= value;
			}
		}
		
		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		/// <seealso cref="OpenAccessLinqDataSourceDisposeEventArgs"/><seealso cref="ContextCreating"/><seealso cref="Updated"/><seealso cref="Updating"/><seealso cref="Inserted"/><seealso cref="Inserting"/><seealso cref="Deleted"/><seealso cref="Deleting"/><seealso cref="Selected"/><seealso cref="Selecting"/>
		[
			Category("Data"), 
			Description("Event raised before the context is disposed.")
		]
		public event EventHandler<OpenAccessLinqDataSourceDisposeEventArgs> ContextDisposing {
			add {
				View.ContextDisposing += value;
			}

			remove {
				View.ContextDisposing -= value;
			}
		}

		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		[
			Category("Data"), 
			Description("Event raised after the Delete operation is completed.")
		]
		public event EventHandler<OpenAccessLinqDataSourceStatusEventArgs> Deleted {
			add {
				View.Deleted += value;
			}

			remove {
				View.Deleted -= value;
			}
		}
		
		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		/// <seealso cref="OpenAccessLinqDataSourceDeleteEventArgs"/><seealso cref="ContextCreated"/><seealso cref="ContextCreating"/><seealso cref="Updated"/><seealso cref="Updating"/><seealso cref="Inserted"/><seealso cref="Inserting"/><seealso cref="Deleted"/><seealso cref="Selected"/><seealso cref="Selecting"/>
		[
			Category("Data"), 
			Description("Event raised before the Delete operation is executed.")
		]
		public event EventHandler<OpenAccessLinqDataSourceDeleteEventArgs> Deleting {
			add {
				View.Deleting += value;
			}

			remove {
				View.Deleting -= value;
			}
		}

		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		/// <seealso cref="OpenAccessLinqDataSourceValidationException"/>
		event EventHandler<DynamicValidatorEventArgs> IDynamicDataSource.Exception {
			add {
				View.Exception += value;
			}

			remove {
				View.Exception -= value;
			}
		}

		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		[
			Category("Data"), 
			Description("Event raised after the Insert operation is completed.")
		]
		public event EventHandler<OpenAccessLinqDataSourceStatusEventArgs> Inserted {
			add {
				View.Inserted += value;
			}

			remove {
				View.Inserted -= value;
			}
		}
		
		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		/// <seealso cref="OpenAccessLinqDataSourceInsertEventArgs"/><seealso cref="ContextCreated"/><seealso cref="ContextCreating"/><seealso cref="Updated"/><seealso cref="Updating"/><seealso cref="Inserted"/><seealso cref="Deleted"/><seealso cref="Deleting"/><seealso cref="Selected"/><seealso cref="Selecting"/>
		[
			Category("Data"), 
			Description("Event raised before the Insert operation is executed.")
		]
		public event EventHandler<OpenAccessLinqDataSourceInsertEventArgs> Inserting {
			add {
				View.Inserting += value;
			}

			remove {
				View.Inserting -= value;
			}
		}

		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		[
			Category("Data"), 
			Description("Event raised after the Select operation is completed.")
		]
		public event EventHandler<OpenAccessLinqDataSourceStatusEventArgs> Selected {
			add {
				View.Selected += value;
			}

			remove {
				View.Selected -= value;
			}
		}
		
		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		/// <seealso cref="OpenAccessLinqDataSourceSelectEventArgs"/><seealso cref="ContextCreated"/><seealso cref="ContextCreating"/><seealso cref="Updated"/><seealso cref="Updating"/><seealso cref="Inserted"/><seealso cref="Inserting"/><seealso cref="Deleted"/><seealso cref="Deleting"/><seealso cref="Selected"/>
		[
			Category("Data"), 
			Description("Event raised before the Select operation is executed.")
		]
		public event EventHandler<OpenAccessLinqDataSourceSelectEventArgs> Selecting {
			add {
				View.Selecting += value;
			}

			remove {
				View.Selecting -= value;
			}
		}

		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		[
			Category("Data"), 
			Description("Event raised after the Update operation is completed.")
		]
		public event EventHandler<OpenAccessLinqDataSourceStatusEventArgs> Updated {
			add {
				View.Updated += value;
			}

			remove {
				View.Updated -= value;
			}
		}
		
		/// <value><para>Referring page is the ASP.NET page containing the control that provides a specific event in which you can associate an event handler method with the event. The page containing the OpenAccessLinqDataSource control could be one a page referencing the control for consuming its services, or the containing parent page of a component that contains the control for providing its services.</para></value>
		/// <seealso cref="OpenAccessLinqDataSourceUpdateEventArgs"/><seealso cref="ContextCreated"/><seealso cref="ContextCreating"/><seealso cref="Updated"/><seealso cref="Inserted"/><seealso cref="Inserting"/><seealso cref="Deleted"/><seealso cref="Deleting"/><seealso cref="Selected"/><seealso cref="Selecting"/>
		[
			Category("Data"), 
			Description("Event raised before the Update operation is executed.")
		]
		public event EventHandler<OpenAccessLinqDataSourceUpdateEventArgs> Updating {
			add {
				View.Updating += value;
			}

			remove {
				View.Updating -= value;
			}
		}

		#endregion Public Events

		#region Public Properties

		/// <value><para>Default is false.</para></value>
		[
			Category("Behavior"), 
			DefaultValue(false), 
			Description("Specifies whether to automatically generate the OrderBy clause from the OrderByParameters.")
		]
		public bool AutoGenerateOrderByClause {
			get {
				return View.AutoGenerateOrderByClause;
			}

			set {
				View.AutoGenerateOrderByClause = value;
			}
		}
		
		/// <value><para>Default is false.</para></value>
		[
			Category("Behavior"), 
			DefaultValue(false), 
			Description("Specifies whether to automatically generate the Where clause from the WhereParameters.")
		]
		public bool AutoGenerateWhereClause {
			get {
				return View.AutoGenerateWhereClause;
			}

			set {
				View.AutoGenerateWhereClause = value;
			}
		}
		
		/// <value><para>Default is true.</para></value>
		[
			Category("Behavior"), 
			DefaultValue(true), 
			Description("Specifies whether data is automatically paged.")
		]
		public bool AutoPage {
			get {
				return View.AutoPage;
			}

			set {
				View.AutoPage = value;
			}
		}
		
		/// <value><para>Default is true.</para></value>
		[
			Category("Behavior"), 
			DefaultValue(true), 
			Description("Specifies whether data is automatically sorted.")
		]
		public bool AutoSort {
			get {
				return View.AutoSort;
			}

			set {
				View.AutoSort = value;
			}
		}

		/// <remarks>
		/// 	<para>Under <em>Medium</em> trust, .NET 3.5 security restrictions apply.</para>
		/// </remarks>
		[
			Category("Data"), 
			Description("The domain context type that contains the resource set property."), 
			DefaultValue("")
		]
		public override string ContextTypeName {
			get {
				return View.ContextTypeName;
			}
			set {
				View.ContextTypeName = value;
			}
		}

		/// <value>
		/// 	<para>A <see cref="System.Web.UI.WebControls.ParameterCollection"/>
		/// <see cref="System.Web.UI.WebControls.ParameterCollection"/> containing the 
		/// parameters to use in the current entity set's delete operation.</para>
		/// </value>
		[
			Category("Data"), 
			Description("Collection of parameters used during the Delete operation. These parameters are merged with the parameters provided by data-bound controls."), 
			DefaultValue((string)null), 
			Browsable(false), 
			MergableProperty(false), 
			PersistenceMode(PersistenceMode.InnerProperty)
		]
		public ParameterCollection DeleteParameters {
			get {
				return View.DeleteParameters;
			}
		}

		/// <value><para>Default is false.</para></value>
		[
			Category("Behavior"), 
			Description("Specifies whether the Delete operation is enabled."), 
			DefaultValue(false)
		]
		public bool EnableDelete {
			get {
				return View.EnableDelete;
			}

			set {
				View.EnableDelete = value;
			}
		}
		
		/// <value><para>Default is false.</para></value>
		[
			Category("Behavior"), 
			Description("Specifies whether the Insert operation is enabled."), 
			DefaultValue(false)
		]
		public bool EnableInsert {
			get {
				return View.EnableInsert;
			}

			set {
				View.EnableInsert = value;
			}
		}

		/// <value><para>Default is false.</para></value>
		[
			Category("Behavior"), 
			Description("Specifies whether the Update operation is enabled."), 
			DefaultValue(false)
		]
		public bool EnableUpdate {
			get {
				return View.EnableUpdate;
			}

			set {
				View.EnableUpdate = value;
			}
		}
		
		[
			Category("Data"), 
			Description("The expression passed to the GroupBy operator during the Select query."), 
			DefaultValue("")
		]
		public string GroupBy {
			get {
				return View.GroupBy;
			}

			set {
				View.GroupBy = value;
			}
		}
		
		/// <value><para>A <see cref="ParameterCollection"/><see cref="ParameterCollection"/> that contains parameters that are used for GroupBy.</para></value>
		[
			Category("Data"), 
			Description("Collection of parameters used for the GroupBy operator during the Select query."), 
			DefaultValue((string)null), 
			Browsable(false), 
			MergableProperty(false), 
			PersistenceMode(PersistenceMode.InnerProperty)
		]
		public ParameterCollection GroupByParameters {
			get {
				return View.GroupByParameters;
			}
		}

		/// <value>
		/// 	<para>A <see cref="System.Web.UI.WebControls.ParameterCollection"/>
		/// <see cref="System.Web.UI.WebControls.ParameterCollection"/> containing the 
		/// parameters to use in the current entity set's insert operation.</para>
		/// </value>
		[
			Category("Data"), 
			Description("Collection of parameters used during the Insert operation. These parameters are merged with the parameters provided by data-bound controls."), 
			DefaultValue((string)null), 
			Browsable(false), 
			MergableProperty(false), 
			PersistenceMode(PersistenceMode.InnerProperty)
		]
		public ParameterCollection InsertParameters {
			get {
				return View.InsertParameters;
			}
		}
		
		[
			Category("Data"), 
			Description("The expression passed to the OrderBy operator during the Select query."), 
			DefaultValue("")
		]
		public string OrderBy {
			get {
				return View.OrderBy;
			}

			set {
				View.OrderBy = value;
			}
		}
		
		/// <value>
		/// 	<para>A <see cref="ParameterCollection"/> instance that contains the parameters used for OrderBy.</para>
		/// </value>
		[
			Category("Data"), 
			Description("Collection of parameters used for the OrderBy operator during the Select query."), 
			DefaultValue((string)null), 
			Browsable(false), 
			MergableProperty(false), 
			PersistenceMode(PersistenceMode.InnerProperty)
		]
		public ParameterCollection OrderByParameters {
			get {
				return View.OrderByParameters;
			}
		}
		
		[
			Category("Data"), 
			Description("The expression passed to the OrderBy operator used for ordering groups after a GroupBy has been performed during the Select query."), 
			DefaultValue("")
		]
		public string OrderGroupsBy {
			get {
				return View.OrderGroupsBy;
			}

			set {
				View.OrderGroupsBy = value;
			}
		}
		
		/// <value><para>A <see cref="ParameterCollection"/><see cref="ParameterCollection"/> that contains parameters that are used for OrderGroupsBy.</para></value>
		[
			Category("Data"), 
			Description("Collection of parameters used for the OrderGroupsBy operator during the Select query."), 
			DefaultValue((string)null), 
			Browsable(false), 
			MergableProperty(false), 
			PersistenceMode(PersistenceMode.InnerProperty)
		]
		public ParameterCollection OrderGroupsByParameters {
			get {
				return View.OrderGroupsByParameters;
			}
		}

		/// <value>The expression defining a projection used during the Select query.</value>
		[
			Category("Data"), 
			Description("The expression defining a projection used during the Select query."), 
			DefaultValue("")
		]
		public string Select {
			get {
				return View.SelectNew;
			}
			set {
				View.SelectNew = value;
			}
		}

		/// <value>A <see cref="System.Web.UI.WebControls.ParameterCollection"/>
		/// <see cref="System.Web.UI.WebControls.ParameterCollection"/> containing the 
		/// parameters to use in the projection of the select operation.</value>
		[
			Category("Data"), 
			Description("Collection of parameters used in the projection during the Select query."), 
			DefaultValue((string)null), 
			Browsable(false), 
			MergableProperty(false), 
			PersistenceMode(PersistenceMode.InnerProperty)
		]
		public ParameterCollection SelectParameters {
			get {
				return View.SelectNewParameters;
			}
		}
		
		/// <value><para>Default is true.</para></value>
		[
			Category("Behavior"), 
			Description("Specifies whether to store original data values in ViewState.  This property is used for conflict detection during Update and Delete operations."), 
			DefaultValue(true)
		]
		public bool StoreOriginalValuesInViewState {
			get {
				return View.StoreOriginalValuesInViewState;
			}

			set {
				View.StoreOriginalValuesInViewState = value;
			}
		}

		/// <value>The context type for view. For more information see interface IDynamicDataSource.</value>
		Type IDynamicDataSource.ContextType {
			get {
				if (String.IsNullOrEmpty(ContextTypeName)) {
					return null;
				}
				else {
					return View.ContextType;
				}
			}
			set {
				View.ContextTypeName = value.AssemblyQualifiedName;
			}
		}

		/// <value>The entity set name for view. For more information see interface IDynamicDataSource.</value>
		string IDynamicDataSource.EntitySetName {
			get { return ResourceSetName; }
			set { ResourceSetName = value; }
		}

		/// <value><para>The name of a property of type <see cref="IQueryable">IQueryable</see> defined on the type specified by the (inherited) ContextTypeName property.</para></value>
		[
			Category("Data"), 
			Description("The name of the IQueryable property on the domain context."), 
			DefaultValue("")
		]
		public string ResourceSetName {
			get {
				return View.ResourceSetName;
			}
			set {
				View.ResourceSetName = value;
			}
		}

		/// <value>
		/// 	<para>A <see cref="System.Web.UI.WebControls.ParameterCollection"/>
		/// <see cref="System.Web.UI.WebControls.ParameterCollection"/> containing the 
		/// parameters to use in the current entity set's update operation.</para>
		/// </value>
		[
			Category("Data"), 
			Description("Collection of parameters used during the Update operation. These parameters are merged with the parameters provided by data-bound controls."), 
			DefaultValue((string)null), 
			Browsable(false), 
			MergableProperty(false), 
			PersistenceMode(PersistenceMode.InnerProperty)
		]
		public ParameterCollection UpdateParameters {
			get {
				return View.UpdateParameters;
			}
		}

		internal OpenAccessLinqDataSourceView View {
			get {
				// This will be null until loaded...
				if (view == null) {
					view = (OpenAccessLinqDataSourceView)GetView(DefaultViewName);
				}
				return view;
			}
		}

		[
			Category("Data"), 
			Description("The expression passed to the Where operator during the Select query."), 
			DefaultValue("")
		]
		public string Where {
			get {
				return View.Where;
			}

			set {
				View.Where = value;
			}
		}
		
		/// <value>A <see cref="ParameterCollection"/>ParameterCollection instance that contains the where parameters to use in the entity set select operation.</value>
		[
			Category("Data"), 
			Description("Collection of parameters used for the Where operator during the Select query."), 
			DefaultValue((string)null), 
			Browsable(false), 
			MergableProperty(false), 
			PersistenceMode(PersistenceMode.InnerProperty)
		]
		public ParameterCollection WhereParameters {
			get {
				return View.WhereParameters;
			}
		}

		#endregion Public Properties

		#region Protected Methods

		/// <exclude/>
		protected override QueryableDataSourceView CreateQueryableView() {
			return CreateView();
		}

		/// <exclude/>
		protected virtual OpenAccessLinqDataSourceView CreateView() {
			return new OpenAccessLinqDataSourceView(this, OpenAccessLinqDataSource.DefaultViewName, Context);
		}

		/// <exclude/>
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			if (StoreOriginalValuesInViewState) {
				// These operations rely on view state: make sure page is encrypting it if
				// the user turns it on.
				if (EnableUpdate || EnableDelete) {
					Page.RegisterRequiresViewStateEncryption();
				}
			}
		}

		/// <exclude/>
		protected override void OnUnload(EventArgs e) {
			base.OnUnload(e);
			if (View != null) {
				// Normally, releasing the context is done in the ObjectDisposing event.
				// However, for Dynamic Data applications, the provider only instantiates the
				// control after it has decided that it already has what it needs in the data cache.
				// This means that we need to release the context when the control is released as well.
				View.ReleaseSelectContexts();
			}
		}

		#endregion Protected Methods
		
		#region Protected Internal, Public Methods

		/// <exclude/>
		public int Delete(IDictionary keys, IDictionary oldValues) {
			return View.Delete(keys, oldValues);
		}

		/// <exclude/>
		public int Insert(IDictionary values) {
			return View.Insert(values);
		}

		/// <exclude/>
		public int Update(IDictionary keys, IDictionary values, IDictionary oldValues) {
			return View.Update(keys, values, oldValues);
		}

		#endregion Protected Internal, Public Methods
	}

	/// <summary>
	/// Provides data for the OpenAccessLinqDataSource.ContextDisposing event.
	/// </summary>
	public class OpenAccessLinqDataSourceDisposeEventArgs : CancelEventArgs {
		#region Private Fields

		private object objectInstance;

		#endregion Private Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceDisposeEventArgs"/> class.
		/// </summary>
		/// <param name="instance"></param>
		public OpenAccessLinqDataSourceDisposeEventArgs(object instance) {
			this.objectInstance = instance;
		}

		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// Gets the object instance.
		/// </summary>
		public object ObjectInstance {
			get {
				return objectInstance;
			}
		}

		#endregion Public Properties
	}
	
	/// <summary>
	/// Provides data for the OpenAccessLinqDataSource.ContextCreating
	/// and OpenAccessLinqDataSource.ContextCreated
	/// events.
	/// </summary>
	public class OpenAccessLinqDataSourceContextEventArgs : EventArgs {
		#region Private Fields

		private object objectInstance;
		private DataSourceOperation operation;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceContextEventArgs"/> class.
		/// </summary>
		public OpenAccessLinqDataSourceContextEventArgs() {
			this.operation = DataSourceOperation.Select;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceContextEventArgs"/> class.
		/// </summary>
		/// <param name="operation">Operation to be performed.</param>
		public OpenAccessLinqDataSourceContextEventArgs(DataSourceOperation operation) {
			this.operation = operation;
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// Gets or sets the object instance.
		/// </summary>
		public object ObjectInstance {
			get {
				return objectInstance;
			}
			set {
				objectInstance = value;
			}
		}

		/// <summary>
		/// Gets the operation.
		/// </summary>
		public DataSourceOperation Operation {
			get {
				return operation;
			}
		}

		#endregion Public Properties
	}
	
	/// <summary>
	/// Provides data for the
	/// <see cref="OpenAccessLinqDataSource.Deleting"/>
	/// event.
	/// </summary>
	public class OpenAccessLinqDataSourceDeleteEventArgs : CancelEventArgs {
		#region Private Fields

		private OpenAccessLinqDataSourceValidationException exception;
		private bool exceptionHandled;
		private object originalObject;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceDeleteEventArgs"/> class.
		/// </summary>
		/// <param name="originalObject">Original object.</param>
		public OpenAccessLinqDataSourceDeleteEventArgs(object originalObject) {
			this.originalObject = originalObject;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceDeleteEventArgs"/> class.
		/// </summary>
		/// <param name="exception">Exception.</param>
		public OpenAccessLinqDataSourceDeleteEventArgs(OpenAccessLinqDataSourceValidationException exception) {
			this.exception = exception;
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// Gets the exception.
		/// </summary>
		public OpenAccessLinqDataSourceValidationException Exception {
			get {
				return this.exception;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether exception handled.
		/// </summary>
		public bool ExceptionHandled {
			get {
				return this.exceptionHandled;
			}

			set {
				this.exceptionHandled = value;
			}
		}

		/// <summary>
		/// Gets the original object.
		/// </summary>
		public object OriginalObject {
			get {
				return this.originalObject;
			}
		}

		#endregion Public Properties
	}

	/// <summary>
	/// Provides data for the
	/// <see cref="OpenAccessLinqDataSource.Updating"/>
	/// event.
	/// </summary>
	public class OpenAccessLinqDataSourceUpdateEventArgs : CancelEventArgs {
		#region Private Fields

		private OpenAccessLinqDataSourceValidationException exception;
		private bool exceptionHandled;
		private object newObject;
		private object originalObject;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceUpdateEventArgs"/> class.
		/// </summary>
		/// <param name="exception">Exception.</param>
		public OpenAccessLinqDataSourceUpdateEventArgs(OpenAccessLinqDataSourceValidationException exception) {
			this.exception = exception;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceUpdateEventArgs"/> class.
		/// </summary>
		/// <param name="originalObject">The original object.</param>
		/// <param name="newObject">The new object.</param>
		public OpenAccessLinqDataSourceUpdateEventArgs(object originalObject, object newObject) {
			this.originalObject = originalObject;
			this.newObject = newObject;
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// Gets the exception.
		/// </summary>
		public OpenAccessLinqDataSourceValidationException Exception {
			get {
				return this.exception;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether exception handled.
		/// </summary>
		public bool ExceptionHandled {
			get {
				return exceptionHandled;
			}

			set {
				exceptionHandled = value;
			}
		}

		/// <summary>
		/// Gets the new object.
		/// </summary>
		public object NewObject {
			get {
				return newObject;
			}
		}

		/// <summary>
		/// Gets the original object.
		/// </summary>
		public object OriginalObject {
			get {
				return originalObject;
			}
		}

		#endregion Public Properties
	}

	/// <summary>
	/// Provides data for the
	/// <see cref="OpenAccessLinqDataSource.Selecting"/>
	/// event.
	/// </summary>
	public class OpenAccessLinqDataSourceSelectEventArgs : CancelEventArgs {
		#region Private Fields

		private DataSourceSelectArguments arguments;
		private IDictionary<string, object> groupByParameters;
		private IOrderedDictionary orderByParameters;
		private IDictionary<string, object> orderGroupsByParameters;
		private object result;
		private IDictionary<string, object> selectParameters;
		private IDictionary<string, object> whereParameters;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceSelectEventArgs"/> class.
		/// </summary>
		/// <param name="arguments">Arguments.</param>
		/// <param name="whereParameters">Where parameters.</param>
		/// <param name="orderByParameters">Order by parameters.</param>
		/// <param name="groupByParameters">Group by parameters.</param>
		/// <param name="orderGroupsByParameters">Order groups by parameters.</param>
		/// <param name="selectParameters">Select parameters.</param>
		public OpenAccessLinqDataSourceSelectEventArgs(DataSourceSelectArguments arguments, IDictionary<string, object> whereParameters, IOrderedDictionary orderByParameters, IDictionary<string, object> groupByParameters, IDictionary<string, object> orderGroupsByParameters, IDictionary<string, object> selectParameters) {
			this.arguments = arguments;
			this.groupByParameters = groupByParameters;
			this.orderByParameters = orderByParameters;
			this.orderGroupsByParameters = orderGroupsByParameters;
			this.selectParameters = selectParameters;
			this.whereParameters = whereParameters;
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// Gets the arguments.
		/// </summary>
		public DataSourceSelectArguments Arguments {
			get {
				return arguments;
			}
		}

		/// <summary>
		/// Gets the group by parameters.
		/// </summary>
		public IDictionary<string, object> GroupByParameters {
			get {
				return groupByParameters;
			}
		}

		/// <summary>
		/// Gets the order by parameters.
		/// </summary>
		public IOrderedDictionary OrderByParameters {
			get {
				return orderByParameters;
			}
		}

		/// <summary>
		/// Gets the order groups by parameters.
		/// </summary>
		public IDictionary<string, object> OrderGroupsByParameters {
			get {
				return orderGroupsByParameters;
			}
		}

		/// <summary>
		/// Gets or sets the result.
		/// </summary>
		public object Result {
			get {
				return result;
			}
			set {
				result = value;
			}
		}

		/// <summary>
		/// Gets the select parameters.
		/// </summary>
		public IDictionary<string, object> SelectParameters {
			get {
				return selectParameters;
			}
		}

		/// <summary>
		/// Gets the where parameters.
		/// </summary>
		public IDictionary<string, object> WhereParameters {
			get {
				return whereParameters;
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Provides data for the
	/// <see cref="OpenAccessLinqDataSource.Inserting"/>
	/// event.
	/// </summary>
	public class OpenAccessLinqDataSourceInsertEventArgs : CancelEventArgs {
		#region Private Fields

		private OpenAccessLinqDataSourceValidationException exception;
		private bool exceptionHandled;
		private object newObject;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceInsertEventArgs"/> class.
		/// </summary>
		/// <param name="newObject">Object instance.</param>
		public OpenAccessLinqDataSourceInsertEventArgs(object newObject) {
			this.newObject = newObject;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceInsertEventArgs"/> class.
		/// </summary>
		/// <param name="exception">Object exception.</param>
		public OpenAccessLinqDataSourceInsertEventArgs(OpenAccessLinqDataSourceValidationException exception) {
			this.exception = exception;
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// Gets the exception.
		/// </summary>
		public OpenAccessLinqDataSourceValidationException Exception {
			get {
				return exception;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether exception handled.
		/// </summary>
		public bool ExceptionHandled {
			get {
				return exceptionHandled;
			}

			set {
				exceptionHandled = value;
			}
		}

		/// <summary>
		/// Gets the new object.
		/// </summary>
		public object NewObject {
			get {
				return newObject;
			}
		}

		#endregion Public Properties
	}
	
	/// <summary>
	/// Provides information related to the status of a data operation performed by
	/// the OpenAccessLinqDataSource control.
	/// </summary>
	public class OpenAccessLinqDataSourceStatusEventArgs : EventArgs {
		#region Private Fields

		private Exception exception;
		private bool exceptionHandled;
		private object result;
		private int totalRowCount;

		#endregion Private Fields

		#region Public Constructors
		
		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceStatusEventArgs"/> class.
		/// </summary>
		/// <param name="exception">Exception.</param>
		public OpenAccessLinqDataSourceStatusEventArgs(Exception exception) : base() {
			this.totalRowCount = -1;
			this.exception = exception;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceStatusEventArgs"/> class.
		/// </summary>
		/// <param name="result">Operation result.</param>
		public OpenAccessLinqDataSourceStatusEventArgs(object result) : base() {
			this.totalRowCount = -1;
			this.result = result;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceStatusEventArgs"/> class.
		/// </summary>
		/// <param name="result">Object instance.</param>
		/// <param name="totalRowCount">Total row count.</param>
		public OpenAccessLinqDataSourceStatusEventArgs(object result, int totalRowCount) : base() {
			this.totalRowCount = -1;
			this.result = result;
			this.totalRowCount = totalRowCount;
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// Gets the exception.
		/// </summary>
		public Exception Exception
		{
			get 
			{ 
				return this.exception; 
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether exception handled.
		/// </summary>
		public bool ExceptionHandled
		{
			get
			{
				return exceptionHandled;
			}
			set
			{
				exceptionHandled = value;
			}
		}
		
		/// <summary>
		/// Gets the operation result.
		/// </summary>
		public object Result
		{
			get 
			{ 
				return this.result; 
			}
		}
		
		/// <summary>
		/// Gets the total row count.
		/// </summary>
		public int TotalRowCount
		{
			get
			{
				return totalRowCount;
			}
		}

		#endregion Public Properties
	}
	
	/// <summary>
	/// This exception is thrown by OpenAccessLinqDataSource when a DynamicValidatorException is caught
	/// during an Insert or Update operation.
	/// </summary>
	[
		Serializable
	]
	public class OpenAccessLinqDataSourceValidationException : Exception, IDynamicValidatorException, ISerializable {
		#region Private Fields

		private IDictionary<string, Exception> innerExceptions;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceValidationException"/> class.
		/// </summary>
		public OpenAccessLinqDataSourceValidationException() : 
				base("Failed to set one or more properties on type {0}.  {1}") {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceValidationException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		public OpenAccessLinqDataSourceValidationException(string message) : base(message) {
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceValidationException"/> class.
		/// </summary>
		/// <param name="info"><see cref="System.Runtime.Serialization.SerializationInfo"/>
		/// <see cref="SerializationInfo"/>
		/// serialization info used for deserializing the object.
		/// </param>
		/// <param name="context"><see cref="System.Runtime.Serialization.StreamingContext"/>
		/// <see cref="StreamingContext"/>
		/// streaming context used for deserializing the object.
		/// </param>
		protected OpenAccessLinqDataSourceValidationException(SerializationInfo info, StreamingContext context) : base(info, context) {
			this.innerExceptions = (IDictionary<string, Exception>)info.GetValue("InnerExceptions", typeof(IDictionary<string, Exception>));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceValidationException"/> class.
		/// </summary>
		/// <param name="message"><see cref="System.String"/><see cref="string"/> value representing the message of the exception.</param>
		/// <param name="innerExceptions"><see cref="System.Collections.Generic.IDictionary`2"/>
		/// <see cref="IDictionary(of(TKey, TValue))"/><see cref="System.String"/><see cref="string"/>, <see cref="System.Exception"/><see cref="Exception"/>). 
		/// </param>
		public OpenAccessLinqDataSourceValidationException(string message, IDictionary<string, Exception> innerExceptions) : this(message) {
			this.innerExceptions = innerExceptions;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpenAccessLinqDataSourceValidationException"/> class.
		/// </summary>
		/// <param name="message"><see cref="System.String"/><see cref="string"/> value representing the message of the exception.</param>
		/// <param name="innerException"><see cref="System.Exception"/><see cref="Exception"/>
		/// value representing the inner exception.</param>
		public OpenAccessLinqDataSourceValidationException(string message, Exception innerException) : base(message, innerException) {
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// Gets the collection of any inner exceptions.
		/// </summary>
		/// <value>
		/// <see cref="System.Collections.Generic.ICollection`1"/><see cref="ICollection(of(T))"/> of
		/// <see cref="System.Exception"/>Exception instances.
		/// </value>
		public IDictionary<string, Exception> InnerExceptions {
			get {
				if (this.innerExceptions == null) {
					this.innerExceptions = new Dictionary<string, Exception>(StringComparer.OrdinalIgnoreCase);
				}
				return this.innerExceptions;
			}
		}

		#endregion Public Properties

		#region Serializable Public Methods

		/// <summary>
		/// Gets object data.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue("InnerExceptions", this.InnerExceptions, typeof(IDictionary<string, Exception>));
		}

		#endregion Serializable Public Methods
	}
}

#pragma warning restore 1591
