using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Ria.Data;
using Editing.Web;
using Xunit;

namespace Editing.Tests;

// The client's rules, through a service of the test's own: it answers with what is stored and keeps what is sent.
public class RuleTests : DomainClient
{
    private readonly List<string> sent = new List<string>();
    private Category[] stored = { new Category { CategoryID = 1, CategoryName = "Beverages" } };

    [Fact]
    public void AReloadKeepsALocalEditAndARemovedNewCategoryIsNotSent()
    {
        var context = new CategoryContext(this);
        context.LoadCategories();
        Started.Until(() => context.Categories.Count() == 1);
        context.Categories.Single().CategoryName = "Drinks";
        var category = new Category();
        context.Categories.Add(category);
        context.Categories.Remove(category);
        context.SubmitChanges();
        this.stored = new[] { new Category { CategoryID = 1, CategoryName = "Beverages" }, new Category { CategoryID = 2, CategoryName = "Condiments" } };
        context.LoadCategories();
        Started.Until(() => context.Categories.Count() == 2);
        Assert.Equal(new[] { "Drinks", "Condiments" }, context.Categories.Select(c => c.CategoryName));
        Assert.Equal(new[] { "UpdateCategory" }, this.sent);
    }

    [Fact]
    public void AListRefusesWhatItsOperationsLeaveOut()
    {
        EntityList<Category> list = new AddOnly().GetEntityList<Category>();
        var category = new Category();
        list.Add(category);
        Assert.Throws<InvalidOperationException>(() => category.CategoryName = "Drinks");
        Assert.Throws<InvalidOperationException>(() => list.Remove(category));
    }

    public override Task<IEnumerable<Entity>> Query(string queryName, IEnumerable<Type> entityTypes)
    {
        return Task.FromResult<IEnumerable<Entity>>(this.stored);
    }

    public override Task<Entity> Submit(string operation, Entity entity)
    {
        this.sent.Add(operation);
        return Task.FromResult(entity);
    }

    private sealed class AddOnly : EntityContainer
    {
        public AddOnly()
        {
            this.CreateEntityList<Category>(EntityListOperations.Add);
        }
    }
}
