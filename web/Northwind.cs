/*
 * Entity Framework Core model of the categories table. Category maps one row, with CategoryID as
 * its key by naming convention, and NorthwindContext exposes the set.
 */
using Microsoft.EntityFrameworkCore;

namespace Editing.Web;

public class Category
{
    public int CategoryID { get; set; }

    public string CategoryName { get; set; }

    public string Description { get; set; }

    public byte[] Picture { get; set; }
}

public class NorthwindContext : DbContext
{
    public NorthwindContext(DbContextOptions<NorthwindContext> options) : base(options)
    {
    }

    public DbSet<Category> Categories { get; set; }
}
