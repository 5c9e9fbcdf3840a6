/*
 * Runs the plugin's storefront display rules end to end. Each test installs the plugin on a fresh
 * Shop with its own database, creates content blocks by posting the admin forms, then loads
 * storefront pages and checks whether a block's title markup appears in the HTML. Visibility is
 * judged only by that rendered title div. One test checks the widget zones directly through the
 * service container, and the last reads the log file from the host's App_Data folder. Each Shop is
 * disposed by its using declaration when the test ends.
 */
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;
using Nop.Services.Cms;
using Nop.Web.Infrastructure;

namespace ContentManager.Tests;

public class StorefrontTests
{
    /// <summary>
    /// The whole text of the title div must equal the title, so "First" does not match a block
    /// titled "First sale".
    /// </summary>
    private static async Task<bool> ShowsAsync(Shop shop, string url, string title) =>
        (await shop.GetAsync(url)).Contains($"<div class=\"content-block-title\">{title}</div>");

    private static async Task AssertShownAsync(Shop shop, string title, string[] shownOn, string[] hiddenOn)
    {
        foreach (var url in shownOn)
            Assert.True(await ShowsAsync(shop, url, title), $"{title} on {url}");
        foreach (var url in hiddenOn)
            Assert.False(await ShowsAsync(shop, url, title), $"{title} not on {url}");
    }

    [Fact]
    public async Task ZoneAndDatesDecideAndDisplayOrderSorts()
    {
        using var shop = await Shop.InstalledAsync();
        // Second is created before First, so their order on the page can only come from
        // DisplayOrder.
        await shop.CreateBlockAsync("Second", "home_page_top", ("DisplayOrder", "2"));
        await shop.CreateBlockAsync("First", "home_page_top", ("DisplayOrder", "1"));
        // Posted with "save" and no Published field, so this block stays unpublished;
        // CreateBlockAsync cannot be used because it always sends Published as true.
        await shop.PostAsync("/Admin/ContentAdmin/Create", ("Title", "Unpublished"), ("Widget", "home_page_top"), ("save", ""));
        // An end date in the past and, on the next line, a start date far in the future keep both
        // blocks off the page.
        await shop.CreateBlockAsync("Ended", "home_page_top", ("DatenEndUtc", "2020-01-01T00:00"));
        await shop.CreateBlockAsync("Not yet", "home_page_top", ("DatenStartUtc", "2099-01-01T00:00"));

        var home = await shop.GetAsync("/");
        // The "> 0" check also proves First is present, since a missing title gives IndexOf -1.
        Assert.True(home.IndexOf(">First<") > 0 && home.IndexOf(">First<") < home.IndexOf(">Second<"));
        Assert.DoesNotContain(">Unpublished<", home);
        Assert.DoesNotContain(">Ended<", home);
        Assert.DoesNotContain(">Not yet<", home);
        // A home_page_top block must not appear on a product page.
        Assert.False(await ShowsAsync(shop, "/macbook-pro", "First"));
    }

    [Fact]
    public async Task ManufacturerLinkShowsOnThatManufacturerAndItsProducts()
    {
        using var shop = await Shop.InstalledAsync();
        var id = await shop.CreateBlockAsync("Apple news", "content_before");
        // Links the block to manufacturer 1; it is expected on that manufacturer's page and one of
        // its product pages, and not on another manufacturer's pages.
        await shop.PostAsync("/Admin/ContentAdmin/ManufacturerInsert", ("ContentId", id.ToString()), ("ManufacturerId", "1"));
        await AssertShownAsync(shop, "Apple news", new[] { "/apple", "/macbook-pro" }, new[] { "/lenovo", "/thinkpad-x1" });
    }

    [Fact]
    public async Task CategoryLinkShowsOnTheCategoryAndWithTheFlagOnItsSubcategories()
    {
        using var shop = await Shop.InstalledAsync();
        var withSubcategories = await shop.CreateBlockAsync("Tree", "content_before");
        // Both blocks link category 1 and differ only in ForSubCategory, so the two asserts below
        // show what the flag adds.
        await shop.PostAsync("/Admin/ContentAdmin/CategoryInsert", ("ContentId", withSubcategories.ToString()), ("CategoryId", "1"), ("ForSubCategory", "true"));
        var categoryOnly = await shop.CreateBlockAsync("Only computers", "content_before");
        await shop.PostAsync("/Admin/ContentAdmin/CategoryInsert", ("ContentId", categoryOnly.ToString()), ("CategoryId", "1"), ("ForSubCategory", "false"));

        await AssertShownAsync(shop, "Tree", new[] { "/computers", "/gaming-notebooks", "/legion-7" }, new[] { "/apparel", "/t-shirt" });
        // Without the flag the block shows on the category and a page directly under it, but not
        // on its subcategories or their products.
        await AssertShownAsync(shop, "Only computers", new[] { "/computers", "/desktop-tower" }, new[] { "/notebooks", "/gaming-notebooks", "/macbook-pro" });
    }

    [Fact]
    public async Task ProductLinkShowsOnThatProductOnly()
    {
        using var shop = await Shop.InstalledAsync();
        var id = await shop.CreateBlockAsync("MacBook offer", "productdetails_bottom");
        // The popup takes the block id from the query string and the chosen product ids from the
        // form.
        await shop.PostAsync($"/Admin/ContentAdmin/ProductAddPopup?contentId={id}", ("SelectedProductIds", "1"), ("save", ""));
        await AssertShownAsync(shop, "MacBook offer", new[] { "/macbook-pro" }, new[] { "/thinkpad-x1", "/legion-7" });
    }

    [Fact]
    public async Task PageAddressLinkShowsOnThatPageOnly()
    {
        using var shop = await Shop.InstalledAsync();
        var id = await shop.CreateBlockAsync("ThinkPad offer", "productdetails_top");
        // The slug link matches one page address, so another product page stays without the block.
        await shop.PostAsync("/Admin/ContentAdmin/ContentSlugInsert", ("ContentId", id.ToString()), ("Slug", "thinkpad-x1"));
        await AssertShownAsync(shop, "ThinkPad offer", new[] { "/thinkpad-x1" }, new[] { "/macbook-pro" });
    }

    [Fact]
    public async Task HomeOnlyBlockShowsOnHomeOnly()
    {
        using var shop = await Shop.InstalledAsync();
        await shop.CreateBlockAsync("Welcome", "content_before", ("OnlyForHomePage", "true"));
        await AssertShownAsync(shop, "Welcome", new[] { "/" }, new[] { "/macbook-pro" });
    }

    [Fact]
    public async Task StoresAndRolesLimitWhoSeesABlock()
    {
        using var shop = await Shop.InstalledAsync();
        await shop.CreateBlockAsync("Second store", "home_page_top", ("SelectedStoreIds", "2"));
        await shop.CreateBlockAsync("Main store", "home_page_top", ("SelectedStoreIds", "1"));
        await shop.CreateBlockAsync("Registered", "home_page_top", ("SelectedCustomerRoleIds", "2"));
        await shop.CreateBlockAsync("Guests", "home_page_top", ("SelectedCustomerRoleIds", "3"));
        // Customer 2 must see only the blocks for store 1 and role 3, and neither the store 2 nor
        // the role 2 block.
        shop.SignIn(2);
        var home = await shop.GetAsync("/");
        Assert.Contains(">Main store<", home);
        Assert.Contains(">Guests<", home);
        Assert.DoesNotContain(">Second store<", home);
        Assert.DoesNotContain(">Registered<", home);
    }

    [Fact]
    public async Task TheWorkingLanguageChoosesTheBody()
    {
        using var shop = await Shop.InstalledAsync();
        // Locale 0 has no body of its own, so with no language cookie the default Body is shown;
        // language 2 has its own body.
        await shop.CreateBlockAsync("Sale", "home_page_top", ("Body", "Summer sale"), ("Locales[0].LanguageId", "1"), ("Locales[1].LanguageId", "2"), ("Locales[1].Body", "Sommerschlussverkauf"));
        Assert.Contains(">Summer sale<", await shop.GetAsync("/"));
        shop.UseLanguage(2);
        Assert.Contains(">Sommerschlussverkauf<", await shop.GetAsync("/"));
    }

    [Fact]
    public async Task AnEditShowsAtOnceAndANewZoneIsListed()
    {
        using var shop = await Shop.InstalledAsync();
        var id = await shop.CreateBlockAsync("Sale", "home_page_top", ("Body", "Old text"));
        Assert.Contains(">Old text<", await shop.GetAsync("/"));
        // The edit resends the full form, and the very next page load must show the new body.
        await shop.PostAsync("/Admin/ContentAdmin/Edit", ("Id", id.ToString()), ("Title", "Sale"), ("Widget", "home_page_top"), ("Body", "New text"), ("Published", "true"), ("save", ""));
        Assert.Contains(">New text<", await shop.GetAsync("/"));

        // home_page_bottom had no block before, so its block showing proves a newly used zone is
        // picked up.
        await shop.CreateBlockAsync("Bottom", "home_page_bottom");
        Assert.True(await ShowsAsync(shop, "/", "Bottom"));
    }

    [Fact]
    public async Task ADisabledPluginShowsNothingAndListsOnlyTheAdminZones()
    {
        using var shop = await Shop.InstalledAsync();
        await shop.CreateBlockAsync("Sale", "home_page_top");
        // Turning the plugin off must hide even a published block in an active zone.
        await shop.PostAsync("/Admin/ContentSettings/Configure", ("Enabled", "false"), ("SerialNumber", ""));
        Assert.False(await ShowsAsync(shop, "/", "Sale"));

        using var scope = shop.Services.CreateScope();
        // Sets the engine's scope so the plugin can be resolved, and resets it to null before this
        // scope is disposed at the end of the test.
        NopEngine.UseScope(scope.ServiceProvider);
        var manager = scope.ServiceProvider.GetRequiredService<PluginManager>();
        // Single throws unless exactly one plugin is loaded.
        var zones = await ((IWidgetPlugin)manager.Resolve(scope.ServiceProvider, manager.Plugins.Single())).GetWidgetZonesAsync();
        NopEngine.UseScope(null);
        // When the plugin is off, only these three admin zones remain, in this order.
        Assert.Equal(new[] { "admin_product_details_block", "admin_category_details_block", "admin_manufacturer_details_block" }, zones);
    }

    [Fact]
    public async Task TheDebugLogIsWrittenOnlyWhenSwitchedOn()
    {
        using var shop = await Shop.InstalledAsync();
        await shop.CreateBlockAsync("Sale", "home_page_top");
        var log = Path.Combine(shop.Services.GetRequiredService<INopFileProvider>().MapPath("~/App_Data"), Shop.SystemName + "_log.txt");
        // Counts a missing file as length 0, so the test works whether or not the log exists yet.
        long Length() => File.Exists(log) ? new FileInfo(log).Length : 0;

        var before = Length();
        await shop.GetAsync("/");
        // With debug output off, a page load must not grow the log.
        Assert.Equal(before, Length());

        await shop.PostAsync("/Admin/ContentSettings/Configure", ("Enabled", "true"), ("showDebugInfo", "true"), ("SerialNumber", ""));
        await shop.GetAsync("/");
        // Only the text written after the first page load is searched, so older log lines cannot
        // satisfy the check.
        Assert.Contains("ContentManagerViewComponent. widgetZone=home_page_top", File.ReadAllText(log).Substring((int)before));
    }
}
