// Stand-in for System.Web.UI.WebControls.ContextDataSource of .NET 4's System.Web.Extensions, which Mono
// lacks. Own code written from the calls of OpenAccessLinqDataSource.
using System.Collections;

namespace System.Web.UI.WebControls
{
    /// <summary>
    /// A data source control with one queryable view over a data context.
    /// </summary>
    public abstract class ContextDataSource : DataSourceControl
    {
        private QueryableDataSourceView view;

        /// <summary>
        /// Gets or sets the name of the type of the data context.
        /// </summary>
        public virtual string ContextTypeName { get; set; }

        private QueryableDataSourceView QueryableView
        {
            get { return view ?? (view = CreateQueryableView()); }
        }

        /// <summary>
        /// Creates the control's view.
        /// </summary>
        protected abstract QueryableDataSourceView CreateQueryableView();

        /// <summary>
        /// Gets the control's one view.
        /// </summary>
        protected override DataSourceView GetView(string viewName)
        {
            return QueryableView;
        }

        /// <summary>
        /// Gets the name of the control's one view.
        /// </summary>
        protected override ICollection GetViewNames()
        {
            return new[] { QueryableView.Name };
        }

        /// <summary>
        /// Updates the values of the select parameters when the page has loaded, so that a changed value makes the bound control select again.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.LoadComplete += (sender, args) =>
            {
                foreach (ParameterCollection parameters in QueryableView.SelectParameterCollections)
                {
                    parameters.UpdateValues(Context, this);
                }
            };
        }

        /// <summary>
        /// Loads the control's and the view's state.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            ((IStateManager)QueryableView).LoadViewState(state.Second);
        }

        /// <summary>
        /// Saves the control's and the view's state.
        /// </summary>
        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), ((IStateManager)QueryableView).SaveViewState());
        }

        /// <summary>
        /// Tracks the control's and the view's state.
        /// </summary>
        protected override void TrackViewState()
        {
            base.TrackViewState();
            ((IStateManager)QueryableView).TrackViewState();
        }
    }
}
