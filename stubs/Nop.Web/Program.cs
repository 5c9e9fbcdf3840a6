// The stand-in shop host: starts the shop, creates and seeds its database, loads the plug-ins as
// the shop does and serves a small admin area and storefront.
using AutoMapper;
using FluentMigrator.Runner;
using FluentValidation.AspNetCore;
using Microsoft.AspNetCore.Mvc.Razor.RuntimeCompilation;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Configuration;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Cms;
using Nop.Core.Http;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;
using Nop.Core.Infrastructure.Mapper;
using Nop.Data;
using Nop.Data.Migrations;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Framework;
using Nop.Web.Framework.Factories;
using Nop.Web.Framework.Themes;
using Nop.Web.Infrastructure;

var builder = WebApplication.CreateBuilder(args);
var services = builder.Services;
var contentRoot = builder.Environment.ContentRootPath;
var databasePath = Path.GetFullPath(Path.Combine(contentRoot, builder.Configuration["Database:Path"] ?? "App_Data/nop.db"));
// the shop's App_Data folder (the plug-in's debug log goes there), and the database's folder
Directory.CreateDirectory(Path.Combine(contentRoot, "App_Data"));
Directory.CreateDirectory(Path.GetDirectoryName(databasePath));

var pluginManager = new PluginManager(contentRoot, Path.Combine(Path.GetDirectoryName(databasePath), "installed_plugins.json"));
var pluginAssemblies = pluginManager.Plugins.Select(p => p.Assembly).ToList();
var pluginTypes = pluginAssemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract).ToList();
var dataSettings = new NopDataSettings(databasePath);

services.AddSingleton(pluginManager);
services.AddSingleton<SlugRouteTransformer>();
services.AddHttpContextAccessor();
services.AddSingleton<INopFileProvider>(new NopFileProvider(contentRoot));
services.AddSingleton(dataSettings);
services.AddSingleton<IStaticCacheManager, MemoryStaticCacheManager>();
services.AddScoped(typeof(IRepository<>), typeof(EntityRepository<>));
services.AddScoped<IEventPublisher, EventPublisher>();
services.AddScoped<IMigrationManager, MigrationManager>();
services.AddScoped<ISettingService, SettingService>();
services.AddScoped<ILanguageService, LanguageService>();
services.AddScoped<ILocalizationService, LocalizationService>();
services.AddScoped<ILocalizedEntityService, LocalizedEntityService>();
services.AddScoped<ICategoryService, CategoryService>();
services.AddScoped<IManufacturerService, ManufacturerService>();
services.AddScoped<IProductService, ProductService>();
services.AddScoped<ICustomerService, CustomerService>();
services.AddScoped<IPermissionService, PermissionService>();
services.AddScoped<IAclService, AclService>();
services.AddScoped<IStoreService, StoreService>();
services.AddScoped<IStoreMappingService, StoreMappingService>();
services.AddScoped<Nop.Services.Logging.ILogger, DefaultLogger>();
services.AddScoped<ICustomerActivityService, CustomerActivityService>();
services.AddScoped<INotificationService, NotificationService>();
services.AddScoped<IWorkContext, WebWorkContext>();
services.AddScoped<IStoreContext, WebStoreContext>();
services.AddScoped<IThemeContext, ThemeContext>();
services.AddScoped<IWebHelper, WebHelper>();
services.AddScoped<ILocalizedModelFactory, LocalizedModelFactory>();
services.AddScoped<IAclSupportedModelFactory, AclSupportedModelFactory>();
services.AddScoped<IStoreMappingSupportedModelFactory, StoreMappingSupportedModelFactory>();
services.AddScoped<ICategoryModelFactory, CategoryModelFactory>();
// Every request through the shop's default HTTP client is refused locally, so no call reaches the
// network as it would in the shop.
services.AddHttpClient(NopHttpDefaults.DefaultHttpClient).ConfigurePrimaryHttpMessageHandler(() => new LicenceServerRefusal());

// settings, plug-ins and event consumers
foreach (var settingsType in new[] { typeof(WidgetSettings), typeof(CatalogSettings) }.Concat(pluginTypes.Where(t => typeof(ISettings).IsAssignableFrom(t))))
    services.AddScoped(settingsType, sp => sp.GetRequiredService<ISettingService>().LoadSettingAsync(settingsType).GetAwaiter().GetResult());
foreach (var plugin in pluginManager.Plugins)
    services.AddScoped(plugin.PluginType);
foreach (var consumer in pluginTypes)
    foreach (var consumerInterface in consumer.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IConsumer<>)))
        services.AddScoped(consumerInterface, consumer);
// Registrars get null for the type finder, and a new AppSettings in place of the shop's loaded
// configuration.
foreach (var registrar in pluginTypes.Where(t => typeof(IDependencyRegistrar).IsAssignableFrom(t)).Select(t => (IDependencyRegistrar)Activator.CreateInstance(t)).OrderBy(r => r.Order))
    registrar.Register(services, null, new AppSettings());
// Start-up types come from the plug-ins only, while the shop also runs its own.
var startups = pluginTypes.Where(t => typeof(INopStartup).IsAssignableFrom(t)).Select(t => (INopStartup)Activator.CreateInstance(t)).OrderBy(s => s.Order).ToList();
foreach (var startup in startups)
    startup.ConfigureServices(services, builder.Configuration);
MappingExtensions.Mapper = new MapperConfiguration(config =>
{
    // Only the plug-ins' ordered profiles go into the mapper, none of the shop's own admin mapping
    // profiles.
    foreach (var profile in pluginTypes.Where(t => typeof(IOrderedMapperProfile).IsAssignableFrom(t) && typeof(Profile).IsAssignableFrom(t))
                 .Select(t => (Profile)Activator.CreateInstance(t)).OrderBy(p => ((IOrderedMapperProfile)p).Order))
        config.AddProfile(profile);
}).CreateMapper();

var mvc = services.AddControllersWithViews().AddJsonOptions(options => options.JsonSerializerOptions.PropertyNamingPolicy = null);
foreach (var assembly in pluginAssemblies)
    mvc.AddApplicationPart(assembly);
mvc.AddRazorRuntimeCompilation(options => pluginAssemblies.ForEach(a => options.AdditionalReferencePaths.Add(a.Location)));
services.AddFluentValidationAutoValidation();
services.AddFluentMigratorCore().ConfigureRunner(runner => runner.AddSQLite().WithGlobalConnectionString(dataSettings.ConnectionString)
    .ScanIn(pluginAssemblies.Prepend(typeof(Program).Assembly).ToArray()).For.Migrations());

var app = builder.Build();
EngineContext.Initialize(app.Services);
using (var scope = app.Services.CreateScope())
{
    NopEngine.UseScope(scope.ServiceProvider);
    PluginManager.MigrateUp(scope.ServiceProvider, typeof(Program).Assembly);
    await ShopSeeder.SeedAsync(scope.ServiceProvider);
    await pluginManager.UpdateAsync(scope.ServiceProvider);
    NopEngine.UseScope(null);
}

foreach (var startup in startups)
    startup.Configure(app);
app.UseRouting();
app.MapControllerRoute("admin", "{area:exists}/{controller=Home}/{action=Index}/{id?}");
app.MapControllerRoute("home", "", new { controller = "Home", action = "Index" });
app.MapDynamicControllerRoute<SlugRouteTransformer>("{SeName}");
app.Run();

public partial class Program { }
