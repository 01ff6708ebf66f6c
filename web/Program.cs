/*
 * Hosts the category service over SQLite. The "Northwind" connection string picks the file,
 * EnsureCreated builds the schema at start inside a scope, and then the service's endpoint is
 * mapped.
 */
using System.Web.Ria.Data;
using Editing.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddDbContext<NorthwindContext>(options => options.UseSqlite(builder.Configuration.GetConnectionString("Northwind")));
var app = builder.Build();
app.Services.CreateScope().ServiceProvider.GetRequiredService<NorthwindContext>().Database.EnsureCreated();
app.MapDomainService<CategoryService>();
app.Run();
