// Stand-in for the platform's host: starts the Web API module the way the platform does.
using FendaVia.Em2s.Hosting;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API;
using Microsoft.FeatureManagement;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");

builder.Services.AddPlatformStandIn(builder.Configuration);
builder.Services.AddFeatureManagement();
builder.Services.AddSignInStandIn();
builder.Services.AddAuthorization();

var context = new RuntimeInitializationContext(builder.Services, builder.Configuration);
context.RegisterNamedHierarchyView<AssetsHierarchyView>(AssetsHierarchyView.Name);
var module = new WebApiModule();
module.Initialize(context);
module.ConfigureMvc(builder.Services.AddControllers());

var app = builder.Build();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
module.MapEndpoints(app);
app.MapOpenApi("/openapi/{documentName}.json");

app.Run();

/// <summary>The host's entry point, public so that tests can host it.</summary>
public partial class Program
{
}
