using System.Web.Ria.Data;
using Editing.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Services.AddDbContext<NorthwindContext>(options => options.UseSqlite(builder.Configuration.GetConnectionString("Northwind")));
WebApplication app = builder.Build();
app.Services.CreateScope().ServiceProvider.GetRequiredService<NorthwindContext>().Database.EnsureCreated();
app.MapDomainService<CategoryService>();
app.Run();
