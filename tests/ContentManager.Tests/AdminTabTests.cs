/*
 * Checks the content-manager panel on the admin edit pages for products, categories and
 * manufacturers. Blocks are first linked to a catalog entity through the plugin's admin endpoints.
 * Each edit page is then checked for the tab's entity markup and form id, and the tab's grid
 * endpoint is checked for the linked block's title. The file also covers the tab action's empty
 * answers when the group is missing or the id is zero, and the licence message on the system
 * warnings page.
 */
namespace ContentManager.Tests;

public class AdminTabTests
{
    /// <summary>
    /// Posts the group and id to the tab's list grid for the first page of up to ten rows, and
    /// returns each row's Title in the order the grid sends them.
    /// </summary>
    private static async Task<IEnumerable<string>> TabTitlesAsync(Shop shop, string group, int id) =>
        (await shop.GridAsync("/Admin/ContentAdmin/AdminTabStripContentList", ("EntityGroup", group), ("EntityId", id.ToString()), ("Page", "1"), ("PageSize", "10")))
            .GetProperty("Data").EnumerateArray().Select(r => r.GetProperty("Title").GetString());

    [Fact]
    public async Task CatalogEditPagesShowThePanelOfTheirLinkedBlocks()
    {
        using var shop = await Shop.InstalledAsync();
        // Four blocks, each linked a different way: two by product (ids 1 and 2), one by category
        // 2 and one by manufacturer 2, so each edit page must find only the block linked to that
        // exact entity.
        var mac = await shop.CreateBlockAsync("Mac", "home_page_top");
        await shop.PostAsync($"/Admin/ContentAdmin/ProductAddPopup?contentId={mac}", ("SelectedProductIds", "1"), ("save", ""));
        var thinkPad = await shop.CreateBlockAsync("ThinkPad", "home_page_top");
        await shop.PostAsync($"/Admin/ContentAdmin/ProductAddPopup?contentId={thinkPad}", ("SelectedProductIds", "2"), ("save", ""));
        var notebooks = await shop.CreateBlockAsync("Notebooks", "home_page_top");
        await shop.PostAsync("/Admin/ContentAdmin/CategoryInsert", ("ContentId", notebooks.ToString()), ("CategoryId", "2"));
        var lenovo = await shop.CreateBlockAsync("Lenovo", "home_page_top");
        await shop.PostAsync("/Admin/ContentAdmin/ManufacturerInsert", ("ContentId", lenovo.ToString()), ("ManufacturerId", "2"));

        // Product 1 must list only the first block and not the one linked to product 2, which
        // shows the links are filtered by entity id as well as by group.
        foreach (var (page, group, id, title) in new[] { ("Product", "Product", 1, "Mac"), ("Category", "Category", 2, "Notebooks"), ("Manufacturer", "Manufacturer", 2, "Lenovo") })
        {
            var html = await shop.GetAsync($"/Admin/Catalog/{page}/{id}");
            // Doubled braces in the interpolated string give literal braces, so for category 2 the
            // page must contain "{ EntityGroup: 'Category', EntityId: 2 }".
            Assert.Contains($"{{ EntityGroup: '{group}', EntityId: {id} }}", html);
            Assert.Contains($"data-form-id=\"{group.ToLower()}-form\"", html);
            Assert.Equal(new[] { title }, await TabTitlesAsync(shop, group, id));
        }
        // Id 0 is the product edit page before any product is saved, where no tab markup is
        // expected.
        Assert.DoesNotContain("content-manager-tab", await shop.GetAsync("/Admin/Catalog/Product/0"));
    }

    [Fact]
    public async Task TheTabActionAnswersEmptyWithoutGroupOrId()
    {
        using var shop = await Shop.InstalledAsync();
        Assert.Contains("{ EntityGroup: 'Category', EntityId: 2 }", await shop.GetAsync("/Admin/ContentAdmin/AdminTabStripContent?entitygroup=Category&entityid=2"));
        // A missing group or an id of 0 gives an empty body rather than an error, and the list
        // endpoint answers id 0 with the JSON literal null.
        Assert.Equal("", await shop.GetAsync("/Admin/ContentAdmin/AdminTabStripContent?entityid=2"));
        Assert.Equal("", await shop.GetAsync("/Admin/ContentAdmin/AdminTabStripContent?entitygroup=Category&entityid=0"));
        Assert.Equal("null", await (await shop.PostAsync("/Admin/ContentAdmin/AdminTabStripContentList", ("EntityGroup", "Category"), ("EntityId", "0"))).Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task SystemWarningsListTheLicenceMessage()
    {
        using var shop = await Shop.InstalledAsync();
        Assert.Contains("<li class=\"warning\">MelveVo.Plugin.Misc.ContentManager. The plugin is not registered", await shop.GetAsync("/Admin/Common/Warnings"));
    }
}
