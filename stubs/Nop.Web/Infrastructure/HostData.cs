// Part of the stand-in shop host: its own tables (built with the same BuildTable call as the
// plug-in's), the first start's seed of a small shop, the slug route and the licence server
// stand-in that refuses every request.
using System.Net;
using System.Text;
using FluentMigrator;
using Microsoft.AspNetCore.Mvc.Routing;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Logging;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Data.Migrations;

namespace Nop.Web.Infrastructure
{
    [NopMigration("2000/01/01 00:00:00:0000000", "Stand-in host schema")]
    public class HostSchemaMigration : Migration
    {
        private readonly IMigrationManager _migrationManager;

        public HostSchemaMigration(IMigrationManager migrationManager) => _migrationManager = migrationManager;

        /// <summary>
        /// Only these tables are created, while the shop's schema migration builds every table of
        /// its domain.
        /// </summary>
        public override void Up()
        {
            _migrationManager.BuildTable<Setting>(Create);
            _migrationManager.BuildTable<Store>(Create);
            _migrationManager.BuildTable<StoreMapping>(Create);
            _migrationManager.BuildTable<Language>(Create);
            _migrationManager.BuildTable<LocaleStringResource>(Create);
            _migrationManager.BuildTable<LocalizedProperty>(Create);
            _migrationManager.BuildTable<Customer>(Create);
            _migrationManager.BuildTable<CustomerRole>(Create);
            _migrationManager.BuildTable<CustomerCustomerRoleMapping>(Create);
            _migrationManager.BuildTable<AclRecord>(Create);
            _migrationManager.BuildTable<Category>(Create);
            _migrationManager.BuildTable<Manufacturer>(Create);
            _migrationManager.BuildTable<Product>(Create);
            _migrationManager.BuildTable<ProductCategory>(Create);
            _migrationManager.BuildTable<ProductManufacturer>(Create);
            _migrationManager.BuildTable<UrlRecord>(Create);
            _migrationManager.BuildTable<ActivityLog>(Create);
            _migrationManager.BuildTable<Log>(Create);
        }

        public override void Down() { }
    }

    public static class ShopSeeder
    {
        /// <summary>A small shop: two stores, two languages, three roles, an administrator and a guest, a category tree, products and manufacturers with their slugs.</summary>
        public static async Task SeedAsync(IServiceProvider services)
        {
            var stores = services.GetRequiredService<IRepository<Store>>();
            // Seeding stops if any store already exists, so data entered after the first start is
            // kept. The shop fills a new database through its install page instead.
            if (stores.Table.Any())
                return;
            await stores.InsertAsync(new Store { Name = "Main store", Url = "http://127.0.0.1:5080/", DisplayOrder = 1 });
            await stores.InsertAsync(new Store { Name = "Second store", Url = "http://second-store.example/", DisplayOrder = 2 });

            var languages = services.GetRequiredService<IRepository<Language>>();
            await languages.InsertAsync(new Language { Name = "English", LanguageCulture = "en-US", Published = true, DisplayOrder = 1 });
            await languages.InsertAsync(new Language { Name = "Deutsch", LanguageCulture = "de-DE", Published = true, DisplayOrder = 2 });
            var resources = services.GetRequiredService<IRepository<LocaleStringResource>>();
            foreach (var language in languages.Table.ToList())
                await resources.InsertAsync(new LocaleStringResource
                {
                    LanguageId = language.Id, ResourceName = "Admin.AccessDenied.Description", ResourceValue = "You do not have permission to perform the selected operation."
                });

            var roles = services.GetRequiredService<IRepository<CustomerRole>>();
            var customers = services.GetRequiredService<IRepository<Customer>>();
            var mappings = services.GetRequiredService<IRepository<CustomerCustomerRoleMapping>>();
            async Task<int> Role(string name)
            {
                var role = new CustomerRole { Name = name, SystemName = name, Active = true };
                await roles.InsertAsync(role);
                return role.Id;
            }
            async Task Customer(string username, params int[] roleIds)
            {
                // Customers get only a username, with no email or password like those the shop's
                // installer gives its administrator.
                var customer = new Customer { Username = username };
                await customers.InsertAsync(customer);
                foreach (var roleId in roleIds)
                    await mappings.InsertAsync(new CustomerCustomerRoleMapping { CustomerId = customer.Id, CustomerRoleId = roleId });
            }
            var administrators = await Role("Administrators");
            var registered = await Role("Registered");
            var guests = await Role("Guests");
            await Customer("admin", administrators, registered);
            await Customer("guest", guests);

            var slugs = services.GetRequiredService<IRepository<UrlRecord>>();
            async Task<T> Entity<T>(T entity, string slug) where T : Nop.Core.BaseEntity
            {
                await services.GetRequiredService<IRepository<T>>().InsertAsync(entity);
                await slugs.InsertAsync(new UrlRecord { EntityId = entity.Id, EntityName = typeof(T).Name, Slug = slug });
                return entity;
            }
            var computers = await Entity(new Category { Name = "Computers", Published = true, DisplayOrder = 1 }, "computers");
            var notebooks = await Entity(new Category { Name = "Notebooks", ParentCategoryId = computers.Id, Published = true }, "notebooks");
            var gaming = await Entity(new Category { Name = "Gaming notebooks", ParentCategoryId = notebooks.Id, Published = true }, "gaming-notebooks");
            var apparel = await Entity(new Category { Name = "Apparel", Published = true, DisplayOrder = 2 }, "apparel");
            var apple = await Entity(new Manufacturer { Name = "Apple", Published = true, DisplayOrder = 1 }, "apple");
            var lenovo = await Entity(new Manufacturer { Name = "Lenovo", Published = true, DisplayOrder = 2 }, "lenovo");

            var productCategories = services.GetRequiredService<IRepository<ProductCategory>>();
            var productManufacturers = services.GetRequiredService<IRepository<ProductManufacturer>>();
            async Task Product(string name, string slug, Category category, Manufacturer manufacturer)
            {
                var product = await Entity(new Product { Name = name, Published = true }, slug);
                await productCategories.InsertAsync(new ProductCategory { ProductId = product.Id, CategoryId = category.Id });
                if (manufacturer != null)
                    await productManufacturers.InsertAsync(new ProductManufacturer { ProductId = product.Id, ManufacturerId = manufacturer.Id });
            }
            await Product("MacBook Pro", "macbook-pro", notebooks, apple);
            await Product("ThinkPad X1", "thinkpad-x1", notebooks, lenovo);
            await Product("Legion 7", "legion-7", gaming, lenovo);
            await Product("Desktop tower", "desktop-tower", computers, null);
            await Product("T-shirt", "t-shirt", apparel, null);
        }
    }

    /// <summary>The storefront's "/{SeName}" route: a product, category or manufacturer page by its slug.</summary>
    public class SlugRouteTransformer : DynamicRouteValueTransformer
    {
        /// <summary>
        /// Unlike the shop's transformer, this one ignores whether the slug record is active and
        /// which language it has, and it never redirects to a newer slug. The first record whose
        /// slug matches case-insensitively wins. A slug with no record, or with another entity
        /// name, gives null, so the route does not match.
        /// </summary>
        public override ValueTask<RouteValueDictionary> TransformAsync(HttpContext httpContext, RouteValueDictionary values)
        {
            var slug = values["SeName"] as string ?? "";
            var record = httpContext.RequestServices.GetRequiredService<IRepository<UrlRecord>>().Table
                .FirstOrDefault(r => r.Slug.ToLower() == slug.ToLower());
            RouteValueDictionary result = record?.EntityName switch
            {
                nameof(Product) => new() { ["controller"] = "Product", ["action"] = "ProductDetails", ["productId"] = record.EntityId },
                nameof(Category) => new() { ["controller"] = "Catalog", ["action"] = "Category", ["categoryId"] = record.EntityId },
                nameof(Manufacturer) => new() { ["controller"] = "Catalog", ["action"] = "Manufacturer", ["manufacturerId"] = record.EntityId },
                _ => null
            };
            if (result != null)
                result["SeName"] = slug;
            return ValueTask.FromResult(result);
        }
    }

    /// <summary>The licence server stand-in: refuses every request, so nothing leaves this machine.</summary>
    public class LicenceServerRefusal : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage(HttpStatusCode.Forbidden)
            {
                Content = new StringContent("{\"Success\":false,\"Error\":\"The licence server stand-in refuses every request.\"}", Encoding.UTF8, "application/json")
            });
    }
}
