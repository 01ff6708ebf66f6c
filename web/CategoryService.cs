/*
 * Serves the Categories table through the domain-service endpoint. GetCategories answers GET
 * queries, and each write method applies one posted category and saves it at once. The endpoint
 * builds a new service per request with a NorthwindContext taken from dependency injection.
 */
using System.Linq;
using System.Web.Ria.Data;

namespace Editing.Web;

public class CategoryService : DomainService
{
    private readonly NorthwindContext context;

    public CategoryService(NorthwindContext context) => this.context = context;

    public IQueryable<Category> GetCategories() => this.context.Categories;

    public void InsertCategory(Category category)
    {
        this.context.Categories.Add(category);
        this.context.SaveChanges();
    }

    public void UpdateCategory(Category category)
    {
        this.context.Categories.Update(category);
        this.context.SaveChanges();
    }

    public void DeleteCategory(Category category)
    {
        this.context.Categories.Remove(category);
        this.context.SaveChanges();
    }
}
