using System.ComponentModel.DataAnnotations;
using System.Linq;
using Telerik.OpenAccess;

/// <summary>
/// The example's persistent class.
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
/// The example's domain context, on the in-memory database "example" of the OpenAccess stand-in.
/// </summary>
public class ShopContext : OpenAccessContext
{
    public ShopContext() : base("example")
    {
    }

    public IQueryable<Product> Products
    {
        get { return GetAll<Product>(); }
    }
}
