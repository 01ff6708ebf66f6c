/*
 * Tests the page and its rules end to end, with no in-process fakes. Each test starts the web
 * program as its own process, on a free loopback port with a SQLite file in a fresh temp folder,
 * and seeds three categories through a CategoryContext; Dispose tears both down. The UI tests
 * start the Example program against that site, type control commands into its standard input and
 * wait for the page it prints. The other tests drive a CategoryContext directly. Until retries a
 * check for up to a minute and counts an InvalidOperationException as "not yet".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Ria.Data;
using Editing.Web;
using Xunit;

namespace Editing.Tests;

// The page and its rules: the example (App in the stand-in host) or a CategoryContext against the web program.
public class Tests : IDisposable
{
    private static readonly HttpClient Http = new HttpClient();
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly Started site;
    private readonly string address;
    private readonly Uri service;

    public Tests()
    {
        // Port 0 lets the server take any free port, which is then read from its log. The
        // connection string override gives each test its own database file, so seeded IDs always
        // start at 1.
        this.site = new Started("Editing.Web", "--urls http://127.0.0.1:0 \"--ConnectionStrings:Northwind=Data Source=" + this.folder + "/Northwind.db\"");
        this.address = Regex.Match(this.site.WaitFor("Now listening on: "), @"http://\S+").Value + "/";
        // The path follows MapDomainService's route, in which the dots of the service's full name
        // become dashes: Editing.Web.CategoryService gives Editing-Web-CategoryService. The
        // trailing slash lets operation names such as GetCategories be appended.
        this.service = new Uri(this.address + "DataService.axd/Editing-Web-CategoryService/");
        // The seeds go out in order through one context's queue, so the new database gives them
        // IDs 1, 2 and 3, each with its name in lower case as the description.
        this.Insert("Beverages", "Condiments", "Confections");
    }

    [Fact]
    public void StartShowsTheCategories() => this.StartApp().Dispose();

    [Fact]
    public void PickingShowsTheFields()
    {
        using Started app = this.StartApp();
        app.Type("cmbCategories Condiments", "  > Condiments\n", "txtCategoryID: 2\ntxtCategoryName: Condiments\ntxtCategoryDescription: condiments");
    }

    [Fact]
    public void UpdateStoresNameAndDescription()
    {
        using Started app = this.StartApp();
        app.Type("cmbCategories Condiments\ntxtCategoryName Relishes\ntxtCategoryDescription Pickles\nbtnUpdate");
        this.WaitForStored("1 Beverages beverages 2 Relishes Pickles 3 Confections confections");
    }

    [Fact]
    public void DeleteRemovesTheSelectedCategory()
    {
        using Started app = this.StartApp();
        // After the delete the combo lists two items with none marked, and all three fields print
        // empty.
        app.Type("cmbCategories Beverages\nbtnDelete", "cmbCategories:\n    Condiments\n    Confections\ntxtCategoryID: \ntxtCategoryName: \ntxtCategoryDescription: \n");
        this.WaitForStored("2 Condiments condiments 3 Confections confections");
    }

    [Fact]
    public void InsertStoresACategoryWithTheDatabasesID()
    {
        using Started app = this.StartApp();
        app.Type("txtCategoryName Seafood\ntxtCategoryDescription Fish\nbtnInsert");
        this.WaitForStored("1 Beverages beverages 2 Condiments condiments 3 Confections confections 4 Seafood Fish");
        // The ID comes with the answer: pick the new item until it shows.
        Until(() => app.Type("cmbCategories Seafood", "  > Seafood\ntxtCategoryID: ").Contains("txtCategoryID: 4\n"));
    }

    [Fact]
    public void AComposedLoadBringsTheMatchesInOrder()
    {
        var context = new CategoryContext(this.service);
        // The Where and OrderByDescending run over all loaded categories. Of IDs 1 to 3, only 3
        // (Confections) and 2 (Condiments) start with "Con", in that order.
        context.LoadCategories(CategoryContext.CategoriesQuery.Where(c => c.CategoryName.StartsWith("Con")).OrderByDescending(c => c.CategoryID), null);
        Until(() => context.Categories.Count() == 2);
        Assert.Equal(new[] { "Confections", "Condiments" }, context.Categories.Select(c => c.CategoryName));
    }

    [Fact]
    public void AFailedLoadIsReportedAndTheAppRunsOn()
    {
        // Nothing listens on port 1, so the first load fails. The test expects the error to be
        // reported and the app to keep taking typed lines.
        using var app = new Started("Example", "http://127.0.0.1:1/");
        app.WaitFor("Unhandled Error in Silverlight Application ");
        app.Type("txtCategoryName Seafood", "txtCategoryName: Seafood");
    }

    [Fact]
    public void AReloadKeepsALocalEditAndARemovedNewCategoryIsNotSent()
    {
        var context = new CategoryContext(this.service);
        context.LoadCategories();
        Until(() => context.Categories.Count() == 3);
        var category = new Category();
        context.Categories.Add(category);
        // Removing an entity that is still pending insert clears its Pending, so the SubmitChanges
        // below finds nothing to send for it, although it sits in Deleted.
        context.Categories.Remove(category);
        context.SubmitChanges();
        // This edit marks the entity for update but is never submitted, so the server keeps
        // "Beverages". The reload must leave the local "Drinks" in place and only add Seafood,
        // which gets ID 4.
        context.Categories.First().CategoryName = "Drinks";
        this.Insert("Seafood");
        context.LoadCategories();
        Until(() => context.Categories.Count() == 4);
        Assert.Equal("Drinks", context.Categories.First().CategoryName);
        // The service logs each request.
        Assert.DoesNotContain("DeleteCategory", this.site.WaitFor());
        this.WaitForStored("1 Beverages beverages 2 Condiments condiments 3 Confections confections 4 Seafood seafood");
    }

    [Fact]
    public void AListRefusesWhatItsOperationsLeaveOut()
    {
        var category = new Category();
        // Add attaches the entity to a list that allows only Add. A later property change reaches
        // Require(Edit) through RaiseDataMemberChanging and throws.
        new AddOnly().GetEntityList<Category>().Add(category);
        Assert.Throws<InvalidOperationException>(() => category.CategoryName = "Drinks");
    }

    public void Dispose()
    {
        // The site is stopped first, because its database file lives in the folder deleted next.
        this.site.Dispose();
        Directory.Delete(this.folder, true);
    }

    private Started StartApp()
    {
        var app = new Started("Example", this.address);
        // The app is ready once it has printed the combo with the three seeded names, none of them
        // selected.
        app.WaitFor("cmbCategories:\n    Beverages\n    Condiments\n    Confections\n");
        return app;
    }

    private void Insert(params string[] names)
    {
        var context = new CategoryContext(this.service);
        foreach (string name in names)
        {
            context.Categories.Add(new Category { CategoryName = name, Description = name.ToLower() });
        }
        context.SubmitChanges();
        // Each ID is written back from the server's answer, on a thread of its own when the test
        // has no synchronization context. That is why Until polls for it.
        Until(() => context.Categories.All(c => c.CategoryID > 0));
    }

    // A list read while another thread fills it may throw: it is read again.
    internal static void Until(Func<bool> condition)
    {
        // After 60000 ms without success, Assert.True fails the test.
        Assert.True(SpinWait.SpinUntil(() =>
        {
            try
            {
                return condition();
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }, 60000));
    }

    // A fresh GetCategories, the XML's tags left out.
    private void WaitForStored(string categories) => Until(() => categories == Regex.Replace(Http.GetStringAsync(this.service + "GetCategories").Result, "(<[^>]*>)+", " ").Trim());

    private sealed class AddOnly : EntityContainer
    {
        public AddOnly() => this.CreateEntityList<Category>(EntityListOperations.Add);
    }
}

// A program of this repository, run as a process.
internal sealed class Started : IDisposable
{
    private readonly StringBuilder output = new StringBuilder();
    private readonly Process process;

    public Started(string program, string arguments)
    {
        // The program is started as "<program>.dll" from the working directory. Standard output
        // and standard error are read into the same buffer, so WaitFor matches text from either.
        this.process = Process.Start(new ProcessStartInfo("dotnet", program + ".dll " + arguments) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
        this.process.OutputDataReceived += (sender, e) => this.Add(e.Data + "\n");
        this.process.ErrorDataReceived += (sender, e) => this.Add(e.Data + "\n");
        this.process.BeginOutputReadLine();
        this.process.BeginErrorReadLine();
    }

    // Types lines, then waits for the texts to be printed after them.
    public string Type(string lines, params string[] texts)
    {
        lock (this.output)
        {
            // The buffer is cleared before typing, so only text printed from now on can satisfy
            // the wait.
            this.output.Clear();
        }
        this.process.StandardInput.WriteLine(lines);
        return this.WaitFor(texts);
    }

    public string WaitFor(params string[] texts)
    {
        string seen = "";
        // Add("") reads a snapshot under the lock. The last snapshot taken is returned, so a
        // caller can inspect more than the awaited texts.
        Tests.Until(() => texts.All((seen = this.Add("")).Contains));
        return seen;
    }

    public void Dispose() => this.process.Kill();

    private string Add(string text)
    {
        lock (this.output)
        {
            return this.output.Append(text).ToString();
        }
    }
}
