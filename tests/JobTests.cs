using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Editing.Web;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Editing.Tests;

// The page's jobs: the example (App in the stand-in host) against the web program on a database of its own.
public class JobTests : IDisposable
{
    private readonly string database = Path.GetTempFileName();
    private readonly Started site;
    private readonly string address;

    public JobTests()
    {
        this.site = new Started("Editing.Web", "--urls http://127.0.0.1:0 \"--ConnectionStrings:Northwind=Data Source=" + this.database + "\"");
        this.address = Regex.Match(this.site.WaitFor("Now listening on: "), @"http://\S+").Value + "/";
        this.Sql("INSERT INTO Categories (CategoryName, Description) VALUES ('Beverages', 'Drinks'), ('Condiments', 'Sauces'), ('Confections', 'Sweets')");
    }

    [Fact]
    public void StartShowsTheCategories()
    {
        using Started app = this.StartApp();
        app.WaitFor("cmbCategories:\n    Beverages\n    Condiments\n    Confections\n");
    }

    [Fact]
    public void PickingShowsTheFields()
    {
        using Started app = this.StartApp();
        app.Type("cmbCategories Condiments", "  > Condiments\n    Confections\ntxtCategoryID: 2\ntxtCategoryName: Condiments\ntxtCategoryDescription: Sauces");
    }

    [Fact]
    public void UpdateStoresNameAndDescription()
    {
        using Started app = this.StartApp();
        app.Type("cmbCategories Condiments");
        app.Type("txtCategoryName Relishes");
        app.Type("txtCategoryDescription Pickles");
        app.Type("btnUpdate");
        this.WaitForRows("1 Beverages Drinks, 2 Relishes Pickles, 3 Confections Sweets");
    }

    [Fact]
    public void DeleteRemovesTheSelectedCategory()
    {
        using Started app = this.StartApp();
        app.Type("cmbCategories Beverages");
        app.Type("btnDelete", "cmbCategories:\n    Condiments\n    Confections\ntxtCategoryID: \ntxtCategoryName: \ntxtCategoryDescription: \n");
        this.WaitForRows("2 Condiments Sauces, 3 Confections Sweets");
    }

    [Fact]
    public void InsertStoresACategoryWithTheDatabasesID()
    {
        using Started app = this.StartApp();
        app.Type("txtCategoryName Seafood");
        app.Type("txtCategoryDescription Fish");
        app.Type("btnInsert");
        this.WaitForRows("1 Beverages Drinks, 2 Condiments Sauces, 3 Confections Sweets, 4 Seafood Fish");
        // The ID comes with the answer: pick the new item until it shows.
        Started.Until(() => app.Type("cmbCategories Seafood", "  > Seafood\ntxtCategoryID: ").Contains("txtCategoryID: 4\n"));
    }

    [Fact]
    public void AComposedLoadBringsTheMatchesInOrder()
    {
        var context = new CategoryContext(new Uri(this.address + "DataService.axd/Editing-Web-CategoryService/"));
        context.LoadCategories(CategoryContext.CategoriesQuery.Where(c => c.CategoryName.StartsWith("Con")).OrderByDescending(c => c.CategoryID), null);
        Started.Until(() => context.Categories.Count() == 2);
        Assert.Equal(new[] { "Confections", "Condiments" }, context.Categories.Select(c => c.CategoryName));
    }

    [Fact]
    public void AFailedLoadIsReportedAndTheAppRunsOn()
    {
        using var app = new Started("Example", "http://127.0.0.1:1/");
        app.WaitFor("stderr: throw new Error(\"Unhandled Error in Silverlight Application ");
        app.Type("txtCategoryName Seafood", "txtCategoryName: Seafood");
    }

    public void Dispose()
    {
        this.site.Dispose();
        SqliteConnection.ClearAllPools();
        File.Delete(this.database);
    }

    private Started StartApp()
    {
        var app = new Started("Example", this.address);
        app.WaitFor("Confections");
        return app;
    }

    private void WaitForRows(string rows)
    {
        Started.Until(() => rows.Equals(this.Sql("SELECT group_concat(CategoryID || ' ' || CategoryName || ' ' || Description, ', ') FROM Categories")));
    }

    private object Sql(string sql)
    {
        using var connection = new SqliteConnection("Data Source=" + this.database);
        connection.Open();
        return new SqliteCommand(sql, connection).ExecuteScalar();
    }
}

// A program of this repository as a process, gathering what it prints.
internal sealed class Started : IDisposable
{
    private readonly StringBuilder output = new StringBuilder();
    private readonly Process process;

    public Started(string program, string arguments)
    {
        this.process = Process.Start(new ProcessStartInfo("dotnet", program + ".dll " + arguments) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
        this.process.OutputDataReceived += (sender, e) => this.Add(e.Data + "\n");
        this.process.ErrorDataReceived += (sender, e) => this.Add("stderr: " + e.Data + "\n");
        this.process.BeginOutputReadLine();
        this.process.BeginErrorReadLine();
    }

    // A list read while another thread fills it may throw: it is read again.
    public static void Until(Func<bool> condition)
    {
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

    // Types the line, then waits until what is printed after it holds the texts.
    public string Type(string line, params string[] texts)
    {
        lock (this.output)
        {
            this.output.Clear();
        }
        this.process.StandardInput.WriteLine(line);
        return this.WaitFor(texts);
    }

    public string WaitFor(params string[] texts)
    {
        string seen = "";
        Until(() => texts.All((seen = this.Add("")).Contains));
        return seen;
    }

    public void Dispose()
    {
        this.process.Kill();
    }

    private string Add(string text)
    {
        lock (this.output)
        {
            return this.output.Append(text).ToString();
        }
    }
}
