/*
 * Tests for OpenAccessLinqDataSource that run selects, where and order-by parameters, grouping,
 * GridView sorting and paging, inserts, updates and deletes with their events, validation and
 * dynamic-data error reporting, context lifetime events and the wording of errors against a real
 * OpenAccessContext. Each test builds its controls on a private Page and a database named by a
 * GUID; xUnit creates a new test class instance per test, so every test gets its own name and seed
 * data. The DataSource helper seeds four products and answers ContextCreating with a fresh Shop,
 * so each operation opens its own context on that database. Rows are read back through the view's
 * callback-based Select or through a separate context. A postback is imitated by saving one
 * control's view state and loading it into a second control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Compilation;
using System.Web.DynamicData;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.OpenAccess;
using Telerik.OpenAccess.Web;
using Xunit;

namespace Telerik.OpenAccess.Web.Tests
{
    /// <summary>
    /// Entity behind every test; data annotations mark Id as the key and Version for concurrency
    /// checking.
    /// </summary>
    public class Product
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public decimal Price { get; set; }
        [ConcurrencyCheck]
        public int Version { get; set; }
    }

    /// <summary>
    /// Context over the named database whose Products property is the queryable that
    /// ResourceSetName "Products" resolves to.
    /// </summary>
    public class Shop : OpenAccessContext, IDisposable
    {
        public Shop(string database) : base(database)
        {
        }

        public IQueryable<Product> Products
        {
            get { return GetAll<Product>(); }
        }

        public bool Disposed { get; private set; }

        /// <summary>
        /// Because Shop re-implements IDisposable, disposal through the interface sets Disposed
        /// before the context's own Dispose runs. This includes the helpers' using blocks and the
        /// data source's disposal of the context.
        /// </summary>
        void IDisposable.Dispose()
        {
            Disposed = true;
            Dispose();
        }
    }

    /// <summary>
    /// Exposes a Products queryable but does not derive from OpenAccessContext, so it can be
    /// accepted for a select but is rejected when Insert, Update or Delete are enabled.
    /// </summary>
    public class Catalog
    {
        public IQueryable<Product> Products
        {
            get { return Enumerable.Empty<Product>().AsQueryable(); }
        }
    }

    // Saves and loads the control's view state as a page does across a postback.
    public class PostBackDataSource : OpenAccessLinqDataSource
    {
        /// <summary>
        /// Uses LosFormatter, the view state formatter, so the string is what a page would
        /// round-trip in its hidden field.
        /// </summary>
        public string SaveState()
        {
            StringWriter writer = new StringWriter();
            new LosFormatter().Serialize(writer, SaveViewState());
            return writer.ToString();
        }

        /// <summary>
        /// Expects a string produced by SaveState, so a second control sees the original values
        /// that the first control stored while selecting.
        /// </summary>
        public void LoadState(string state)
        {
            LoadViewState(new LosFormatter().Deserialize(state));
        }
    }

    public class OpenAccessLinqDataSourceTests
    {
        /// <summary>
        /// Per-test database name, so seeding in one test never adds duplicate Ids 1 to 4 to
        /// another test's data.
        /// </summary>
        private readonly string database = Guid.NewGuid().ToString();
        /// <summary>
        /// Controls are added to this page so that GridView.DataSourceID and ControlParameter can
        /// find the data source and the text box by ID.
        /// </summary>
        private readonly Page page = new Page();

        /// <summary>
        /// Pass seed false when the database is already seeded by an earlier call in the same test,
        /// or when rows come from Selecting instead. Seeding twice would add Ids 1 to 4 again. The
        /// ContextCreating handler hands out a new Shop for every context the data source asks for.
        /// </summary>
        private PostBackDataSource DataSource(bool seed = true)
        {
            if (seed)
            {
                using (Shop shop = new Shop(database))
                {
                    shop.Add(new Product { Id = 1, Name = "Apple", Category = "Fruit", Price = 3m });
                    shop.Add(new Product { Id = 2, Name = "Pear", Category = "Fruit", Price = 5m });
                    shop.Add(new Product { Id = 3, Name = "Leek", Category = "Vegetable", Price = 2m });
                    shop.Add(new Product { Id = 4, Name = "Kale", Category = "Vegetable", Price = 4m });
                    shop.SaveChanges();
                }
            }
            // The ID is what a GridView's DataSourceID refers to and what appears in error
            // messages; ResourceSetName names the Shop property to query.
            PostBackDataSource dataSource = new PostBackDataSource { ID = "Products", ResourceSetName = "Products" };
            dataSource.ContextCreating += (sender, e) => e.ObjectInstance = new Shop(database);
            page.Controls.Add(dataSource);
            return dataSource;
        }

        /// <summary>
        /// The view delivers rows to a callback rather than returning them, so rows stays null when
        /// the callback never runs, as when Selecting is cancelled. The rows are copied into a list
        /// so the caller can enumerate them freely.
        /// </summary>
        private static List<object> Select(OpenAccessLinqDataSource dataSource)
        {
            IEnumerable rows = null;
            ((IDataSource)dataSource).GetView(string.Empty).Select(new DataSourceSelectArguments(), data => rows = data);
            return rows == null ? null : rows.Cast<object>().ToList();
        }

        /// <summary>
        /// Only works on unprojected rows, because each row is cast to Product.
        /// </summary>
        private static string Names(IEnumerable rows)
        {
            return string.Join(",", rows.Cast<Product>().Select(p => p.Name));
        }

        /// <summary>
        /// Reads through a new context, so the result reflects what was saved to the database;
        /// SingleOrDefault runs the query before disposal and gives null when the Id is absent.
        /// </summary>
        private Product Stored(int id)
        {
            using (Shop shop = new Shop(database))
            {
                return shop.Products.SingleOrDefault(p => p.Id == id);
            }
        }

        /// <summary>
        /// Turns alternating names and values into a dictionary, e.g. Values("Id", "5", "Name",
        /// "Plum") gives {Id: "5", Name: "Plum"}. An odd count fails at i + 1, and a repeated name
        /// overwrites the earlier value.
        /// </summary>
        private static OrderedDictionary Values(params object[] namesAndValues)
        {
            OrderedDictionary values = new OrderedDictionary();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                values[namesAndValues[i]] = namesAndValues[i + 1];
            }
            return values;
        }

        [Fact]
        public void SelectedRowsReachABoundGridView()
        {
            DataSource();
            GridView grid = new GridView { DataSourceID = "Products" };
            page.Controls.Add(grid);
            grid.DataBind();

            Assert.Equal(new[] { "Apple", "Pear", "Leek", "Kale" }, grid.Rows.Cast<GridViewRow>().Select(r => r.Cells[1].Text));
        }

        /// <summary>
        /// Min comes from the text box "3" converted to decimal, so Price &gt;= 3 keeps Apple 3,
        /// Pear 5 and Kale 4. Category desc puts Kale's Vegetable first, and Price * -1 orders
        /// Fruit by descending price: Pear (-5) before Apple (-3).
        /// </summary>
        [Fact]
        public void WhereAndOrderByTakeTheirParameters()
        {
            PostBackDataSource dataSource = DataSource();
            page.Controls.Add(new TextBox { ID = "MinPrice", Text = "3" });
            dataSource.Where = "Price >= @Min";
            dataSource.WhereParameters.Add(new ControlParameter("Min", TypeCode.Decimal, "MinPrice", "Text"));
            dataSource.OrderBy = "Category desc, Price * @Sign";
            dataSource.OrderByParameters.Add("Sign", TypeCode.Int32, "-1");

            Assert.Equal("Kale,Pear,Apple", Names(Select(dataSource)));
        }

        /// <summary>
        /// Name has no value and drops out of the generated where clause, leaving Category ==
        /// "Vegetable". The Order parameter's value "Price" names the sort property, so Leek 2
        /// comes before Kale 4.
        /// </summary>
        [Fact]
        public void AutoGeneratedClausesUseTheParametersThatHaveValues()
        {
            PostBackDataSource dataSource = DataSource();
            dataSource.AutoGenerateWhereClause = true;
            dataSource.WhereParameters.Add("Category", "Vegetable");
            dataSource.WhereParameters.Add(new Parameter("Name"));
            dataSource.AutoGenerateOrderByClause = true;
            dataSource.OrderByParameters.Add("Order", "Price");

            Assert.Equal("Leek,Kale", Names(Select(dataSource)));
        }

        /// <summary>
        /// Descending price gives Pear 5, Kale 4, Apple 3, Leek 2. With three rows a page that
        /// makes two pages, and page index 1 holds only Leek.
        /// </summary>
        [Fact]
        public void GridViewSortsAndPages()
        {
            DataSource();
            GridView grid = new GridView { DataSourceID = "Products", AllowSorting = true, AllowPaging = true, PageSize = 3 };
            page.Controls.Add(grid);
            grid.Sort("Price", SortDirection.Descending);
            grid.PageIndex = 1;
            grid.DataBind();

            Assert.Equal(2, grid.PageCount);
            Assert.Equal(new[] { "Leek" }, grid.Rows.Cast<GridViewRow>().Select(r => r.Cells[1].Text));
        }

        [Fact]
        public void GroupsAreOrderedAndProjected()
        {
            PostBackDataSource dataSource = DataSource();
            dataSource.Where = "Price > @Min";
            dataSource.WhereParameters.Add("Min", TypeCode.Decimal, "2");
            dataSource.GroupBy = "Category";
            dataSource.OrderGroupsBy = "Key desc";
            dataSource.Select = "new (Key as Category, Count() as Total, @Unit as Unit)";
            dataSource.SelectParameters.Add("Unit", "kg");

            List<object> rows = Select(dataSource);

            Assert.Equal(new[] { "Vegetable:1:kg", "Fruit:2:kg" },
                rows.Select(r => DataBinder.Eval(r, "Category") + ":" + DataBinder.Eval(r, "Total") + ":" + DataBinder.Eval(r, "Unit")));
        }

        /// <summary>
        /// The array set in Selecting replaces the context query but still passes through Where, so
        /// Fig (2) stays and Nut (1 is not &gt; 1) is dropped. No seed is needed because the
        /// database is never read.
        /// </summary>
        [Fact]
        public void SelectingResultIsQueriedAndCancelStopsTheSelect()
        {
            PostBackDataSource dataSource = DataSource(seed: false);
            dataSource.Where = "Price > 1";
            dataSource.Selecting += (sender, e) => e.Result = new[] { new Product { Name = "Fig", Price = 2m }, new Product { Name = "Nut", Price = 1m } };
            Assert.Equal("Fig", Names(Select(dataSource)));

            // Cancelling in Selecting leaves the callback uncalled, so Select returns null, and no
            // context is ever requested.
            PostBackDataSource cancelled = DataSource(seed: false);
            bool contextCreated = false;
            cancelled.ContextCreating += (sender, e) => contextCreated = true;
            cancelled.Selecting += (sender, e) => e.Cancel = true;
            Assert.Null(Select(cancelled));
            Assert.False(contextCreated);
        }

        /// <summary>
        /// String values are converted to property types ("5" to 5, "6.5" to 6.5m).
        /// InsertParameters fill in Category, which values lacks, while Name from values wins over
        /// "Unnamed". Inserting already sees the populated object, and the call reports one row
        /// affected.
        /// </summary>
        [Fact]
        public void InsertAddsTheObjectWithInsertParameters()
        {
            PostBackDataSource dataSource = DataSource();
            dataSource.EnableInsert = true;
            dataSource.InsertParameters.Add("Category", "Fruit");
            dataSource.InsertParameters.Add("Name", "Unnamed");
            List<string> events = new List<string>();
            dataSource.Inserting += (sender, e) => events.Add("Inserting " + ((Product)e.NewObject).Name);
            dataSource.Inserted += (sender, e) => events.Add("Inserted");

            Assert.Equal(1, dataSource.Insert(Values("Id", "5", "Name", "Plum", "Price", "6.5")));

            Product plum = Stored(5);
            Assert.Equal("Plum Fruit 6.5", plum.Name + " " + plum.Category + " " + plum.Price);
            Assert.Equal(new[] { "Inserting Plum", "Inserted" }, events);
        }

        /// <summary>
        /// "cheap" cannot become a decimal, so the validation exception carries an entry keyed
        /// "Price". The same instance reaches Inserting's e.Exception and the IDynamicDataSource
        /// Exception event, tagged as an Insert, and is then thrown. Nothing is saved for Id 5.
        /// </summary>
        [Fact]
        public void InsertOfAnUnconvertibleValueRaisesAValidationException()
        {
            PostBackDataSource dataSource = DataSource();
            dataSource.EnableInsert = true;
            OpenAccessLinqDataSourceValidationException seen = null;
            DynamicValidatorEventArgs reported = null;
            dataSource.Inserting += (sender, e) => seen = e.Exception;
            ((IDynamicDataSource)dataSource).Exception += (sender, e) => reported = e;

            OpenAccessLinqDataSourceValidationException thrown = Assert.Throws<OpenAccessLinqDataSourceValidationException>(
                () => dataSource.Insert(Values("Id", "5", "Price", "cheap")));

            Assert.Same(thrown, seen);
            Assert.Contains("Price", thrown.InnerExceptions.Keys);
            Assert.Same(thrown, reported.Exception);
            Assert.Equal(DynamicDataSourceOperation.Insert, reported.Operation);
            Assert.Null(Stored(5));
        }

        /// <summary>
        /// The first control's select stores original values in view state; loading them into a
        /// fresh control lets Update locate Pear by key 2. Properties absent from the new values,
        /// such as Price 5, keep their stored values.
        /// </summary>
        [Fact]
        public void UpdateFindsTheSelectedObjectAfterAPostBack()
        {
            PostBackDataSource first = DataSource();
            first.EnableUpdate = true;
            Select(first);
            string state = first.SaveState();

            PostBackDataSource postBack = DataSource(seed: false);
            postBack.EnableUpdate = true;
            postBack.LoadState(state);
            List<string> events = new List<string>();
            postBack.Updating += (sender, e) => events.Add("Updating " + ((Product)e.OriginalObject).Name + " to " + ((Product)e.NewObject).Name);
            postBack.Updated += (sender, e) => events.Add("Updated");

            Assert.Equal(1, postBack.Update(Values("Id", 2), Values("Name", "Nashi"), null));

            Assert.Equal("Nashi", Stored(2).Name);
            Assert.Equal(5m, Stored(2).Price);
            Assert.Equal(new[] { "Updating Pear to Nashi", "Updated" }, events);
        }

        /// <summary>
        /// Category is absent from the new values, so the value "Sale" comes from UpdateParameters.
        /// The select beforehand stores the original values the update needs.
        /// </summary>
        [Fact]
        public void UpdateTakesAValueGivenOnlyByUpdateParameters()
        {
            PostBackDataSource dataSource = DataSource();
            dataSource.EnableUpdate = true;
            dataSource.UpdateParameters.Add("Category", "Sale");
            Select(dataSource);

            dataSource.Update(Values("Id", 3), Values("Name", "Leek"), null);

            Assert.Equal("Sale", Stored(3).Category);
        }

        /// <summary>
        /// Another context renames Apple after the select, so the update from stale view state
        /// throws and the other context's name survives.
        /// </summary>
        [Fact]
        public void UpdateOfARowChangedSinceTheSelectIsRefused()
        {
            PostBackDataSource dataSource = DataSource();
            dataSource.EnableUpdate = true;
            Select(dataSource);
            using (Shop other = new Shop(database))
            {
                other.Products.Single(p => p.Id == 1).Name = "Red apple";
                other.SaveChanges();
            }

            Assert.Throws<InvalidOperationException>(() => dataSource.Update(Values("Id", 1), Values("Name", "Crab apple"), null));
            Assert.Equal("Red apple", Stored(1).Name);
        }

        /// <summary>
        /// The keys dictionary is empty, so the key Id = 4 (Kale) comes from DeleteParameters,
        /// converted to Int32. Leek surviving shows only the matching row is removed.
        /// </summary>
        [Fact]
        public void DeleteRemovesTheObjectWithKeysFromDeleteParameters()
        {
            PostBackDataSource dataSource = DataSource();
            dataSource.EnableDelete = true;
            dataSource.DeleteParameters.Add("Id", TypeCode.Int32, "4");
            List<string> events = new List<string>();
            dataSource.Deleting += (sender, e) => events.Add("Deleting " + ((Product)e.OriginalObject).Name);
            dataSource.Deleted += (sender, e) => events.Add("Deleted");
            Select(dataSource);

            Assert.Equal(1, dataSource.Delete(new OrderedDictionary(), null));

            Assert.Null(Stored(4));
            Assert.NotNull(Stored(3));
            Assert.Equal(new[] { "Deleting Kale", "Deleted" }, events);
        }

        /// <summary>
        /// Both ContextCreating handlers run in subscription order, so this later one's instance
        /// replaces the helper's Shop. ContextCreated and ContextDisposing see that same instance,
        /// and it is then disposed through IDisposable.
        /// </summary>
        [Fact]
        public void ContextIsHandedInCreatedAndDisposedUnlessCancelled()
        {
            PostBackDataSource dataSource = DataSource();
            dataSource.EnableInsert = true;
            Shop shop = new Shop(database);
            object created = null, disposing = null;
            dataSource.ContextCreating += (sender, e) => e.ObjectInstance = shop;
            dataSource.ContextCreated += (sender, e) => created = e.Result;
            dataSource.ContextDisposing += (sender, e) => disposing = e.ObjectInstance;

            dataSource.Insert(Values("Id", 5, "Name", "Plum"));

            Assert.Same(shop, created);
            Assert.Same(shop, disposing);
            Assert.True(shop.Disposed);

            // Handlers accumulate, so kept now wins ContextCreating, and cancelling
            // ContextDisposing leaves kept undisposed.
            Shop kept = new Shop(database);
            dataSource.ContextCreating += (sender, e) => e.ObjectInstance = kept;
            dataSource.ContextDisposing += (sender, e) => e.Cancel = true;
            dataSource.Insert(Values("Id", 6, "Name", "Date"));
            Assert.False(kept.Disposed);

            // Outside a host Mono's BuildManager finds no type; a host adds its bin/ assemblies to this list.
            ((List<Assembly>)typeof(BuildManager).GetField("TopLevel_Assemblies", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Add(typeof(Product).Assembly);
            // With ResourceSetName cleared, the select depends on the entity type name set on the
            // view next. The six names confirm that both inserts above were saved.
            dataSource.ResourceSetName = null;
            ((OpenAccessLinqDataSourceView)((IDataSource)dataSource).GetView(string.Empty)).EntityTypeName = typeof(Product).FullName;
            Assert.Equal("Apple,Pear,Leek,Kale,Plum,Date", Names(Select(dataSource)));
        }

        /// <summary>
        /// EntitySetName set through IDynamicDataSource stands in for the cleared ResourceSetName.
        /// An unknown property in Where makes the select throw, and the same failure is reported
        /// through the Exception event tagged as a Select.
        /// </summary>
        [Fact]
        public void DynamicDataSourceNamesTheEntitySetAndReportsExceptions()
        {
            PostBackDataSource dataSource = DataSource();
            IDynamicDataSource dynamicDataSource = dataSource;
            dataSource.ResourceSetName = null;
            dynamicDataSource.EntitySetName = "Products";
            dynamicDataSource.Where = "NoSuchProperty == 1";
            DynamicValidatorEventArgs reported = null;
            dynamicDataSource.Exception += (sender, e) => reported = e;

            Assert.ThrowsAny<Exception>(() => Select(dataSource));

            Assert.Equal(DynamicDataSourceOperation.Select, reported.Operation);
            Assert.Contains("NoSuchProperty", reported.Exception.Message);
        }

        [Fact]
        public void ErrorsAreReportedAsWorded()
        {
            // With neither ContextTypeName nor a ContextCreating handler there is no context to
            // query.
            OpenAccessLinqDataSource noContext = new OpenAccessLinqDataSource { ID = "Plain", ResourceSetName = "Products" };
            page.Controls.Add(noContext);
            Assert.Equal("The ContextTypeName property of OpenAccessLinqDataSource 'Plain' must specify a domain context type.",
                Assert.Throws<InvalidOperationException>(() => Select(noContext)).Message);
            // A name that resolves to no type gives a different message; only its start is
            // checked.
            noContext.ContextTypeName = "NoSuchContext";
            Assert.StartsWith("Could not find the type specified in the ContextTypeName property of OpenAccessLinqDataSource 'Plain'",
                Assert.Throws<InvalidOperationException>(() => Select(noContext)).Message);

            // The helper's control does have a context, so this error is about the missing
            // ResourceSetName alone.
            PostBackDataSource dataSource = DataSource();
            dataSource.ResourceSetName = null;
            Assert.Equal("The ResourceSetName property of OpenAccessLinqDataSource 'Products' must specify an IQueryable property on the domain context type.",
                Assert.Throws<InvalidOperationException>(() => Select(dataSource)).Message);
            dataSource.ResourceSetName = "Products";

            // Modifying calls are refused before anything else while EnableInsert is false.
            Assert.Equal("OpenAccessLinqDataSource 'Products' does not support the Insert operation unless EnableInsert is true.",
                Assert.Throws<NotSupportedException>(() => dataSource.Insert(Values("Id", 9))).Message);
            dataSource.EnableInsert = true;
            Assert.Equal("OpenAccessLinqDataSource 'Products' has no values to insert. Check that the 'values' dictionary contains values.",
                Assert.Throws<InvalidOperationException>(() => dataSource.Insert(new OrderedDictionary())).Message);

            // GroupBy and Select projections are rejected only once a modifying operation is
            // enabled and invoked; each is cleared again so the next check stands alone.
            dataSource.GroupBy = "Category";
            Assert.Contains("does not support the GroupBy property when the Delete, Insert or Update operations are enabled",
                Assert.Throws<InvalidOperationException>(() => dataSource.Insert(Values("Id", 9))).Message);
            dataSource.GroupBy = null;
            dataSource.Select = "new (Name)";
            Assert.Contains("does not support the Select property when the Delete, Insert or Update operations are enabled",
                Assert.Throws<InvalidOperationException>(() => dataSource.Insert(Values("Id", 9))).Message);
            dataSource.Select = null;

            // Update depends on original values kept in view state, so turning that off makes data
            // changes fail.
            dataSource.EnableUpdate = true;
            dataSource.StoreOriginalValuesInViewState = false;
            Assert.StartsWith("Currently OpenAccessLinqDataSource does not support data changes when StoreOriginalValuesInViewState='false'.",
                Assert.Throws<InvalidOperationException>(() => dataSource.Update(Values("Id", 1), Values("Name", "x"), null)).Message);

            // This later handler makes Catalog the context, which passes for reading but fails the
            // OpenAccessContext check for modifying operations.
            dataSource.ContextCreating += (sender, e) => e.ObjectInstance = new Catalog();
            Assert.Equal("The domain context used by OpenAccessLinqDataSource 'Products' must derive from OpenAccessContext when the Delete, Insert or Update operations are enabled.",
                Assert.Throws<InvalidOperationException>(() => dataSource.Insert(Values("Id", 9))).Message);
        }
    }
}
