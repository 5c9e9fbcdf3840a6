/*
 * Tests the four kinds of link a content block can carry: products, categories, manufacturers and
 * page slugs. Each test builds an installed shop with one block, adds links including duplicates,
 * and reads the link grids back to show that duplicates are dropped, updates apply and deletes
 * take effect. The tests also show that unknown link ids give a failing status and that a deleted
 * product leaves a placeholder row.
 */
namespace ContentManager.Tests;

public class LinkTests
{
    /// <summary>
    /// Returns the shop together with the new block's id as a string; the caller owns disposal,
    /// which each test takes on with using var _.
    /// </summary>
    private static async Task<(Shop Shop, string Id)> BlockAsync()
    {
        var shop = await Shop.InstalledAsync();
        return (shop, (await shop.CreateBlockAsync("Summer sale", "home_page_top")).ToString());
    }

    /// <summary>
    /// Posts the block id to the named grid for the first page of ten rows, and returns the rows as
    /// a list so the tests can index them.
    /// </summary>
    private static async Task<List<System.Text.Json.JsonElement>> RowsAsync(Shop shop, string grid, string id) =>
        (await shop.GridAsync($"/Admin/ContentAdmin/{grid}", ("ContentId", id), ("Page", "1"), ("PageSize", "10"))).GetProperty("Data").EnumerateArray().ToList();

    [Fact]
    public async Task ProductsAreAddedInThePopupListedAndDeleted()
    {
        var (shop, id) = await BlockAsync();
        using var _ = shop;
        // Repeating the SelectedProductIds key posts products 1 and 3 at once, and the reply
        // script reloads the opener's product grid. The second post, with product 1 alone, adds no
        // row.
        var popup = await shop.PostAsync($"/Admin/ContentAdmin/ProductAddPopup?contentId={id}", ("SelectedProductIds", "1"), ("SelectedProductIds", "3"), ("save", ""));
        Assert.Contains("window.opener.reloadProducts()", await popup.Content.ReadAsStringAsync());
        await shop.PostAsync($"/Admin/ContentAdmin/ProductAddPopup?contentId={id}", ("SelectedProductIds", "1"), ("save", ""));

        var rows = await RowsAsync(shop, "ProductList", id);
        // Rows come back in the order of products 1 then 3, and both are published.
        Assert.Equal(new[] { "MacBook Pro", "Legion 7" }, rows.Select(r => r.GetProperty("ProductName").GetString()));
        Assert.True(rows.All(r => r.GetProperty("Published").GetBoolean()));

        // Deleting product 3 straight from the table leaves its link in place, and the grid shows
        // a placeholder name for that second row instead of failing.
        shop.Scalar("delete from Product where Id = 3");
        Assert.Equal("Deleted product from Database", (await RowsAsync(shop, "ProductList", id))[1].GetProperty("ProductName").GetString());

        // Deleting the first link leaves one row, and an unknown link id gives a non-success
        // status.
        await shop.PostAsync("/Admin/ContentAdmin/ProductDelete", ("id", rows[0].GetProperty("Id").ToString()));
        Assert.Single(await RowsAsync(shop, "ProductList", id));
        Assert.False((await shop.PostAsync("/Admin/ContentAdmin/ProductDelete", ("id", "999"))).IsSuccessStatusCode);
    }

    [Fact]
    public async Task CategoriesShowTheirBreadcrumbAndKeepTheirSubcategoryFlag()
    {
        var (shop, id) = await BlockAsync();
        using var _ = shop;
        // The second insert of category 3 is ignored, so the single row keeps the false flag from
        // the first. The category path is joined with " >> ".
        await shop.PostAsync("/Admin/ContentAdmin/CategoryInsert", ("ContentId", id), ("CategoryId", "3"), ("ForSubCategory", "false"));
        await shop.PostAsync("/Admin/ContentAdmin/CategoryInsert", ("ContentId", id), ("CategoryId", "3"), ("ForSubCategory", "true"));

        var row = Assert.Single(await RowsAsync(shop, "CategoryList", id));
        Assert.Equal("Computers >> Notebooks >> Gaming notebooks", row.GetProperty("Category").GetString());
        Assert.False(row.GetProperty("ForSubCategory").GetBoolean());

        // The update sets the flag, and a one-row select of the column reads as 1.
        await shop.PostAsync("/Admin/ContentAdmin/CategoryUpdate", ("Id", row.GetProperty("Id").ToString()), ("ForSubCategory", "true"));
        Assert.Equal(1, shop.Count("select ForSubCategory from ZENDATRA_ContentCategory"));
        Assert.False((await shop.PostAsync("/Admin/ContentAdmin/CategoryDelete", ("id", "999"))).IsSuccessStatusCode);
    }

    [Fact]
    public async Task ManufacturersAreAddedOnceListedAndDeleted()
    {
        var (shop, id) = await BlockAsync();
        using var _ = shop;
        await shop.PostAsync("/Admin/ContentAdmin/ManufacturerInsert", ("ContentId", id), ("ManufacturerId", "2"));
        // Adding the same manufacturer twice still leaves one row.
        await shop.PostAsync("/Admin/ContentAdmin/ManufacturerInsert", ("ContentId", id), ("ManufacturerId", "2"));

        var row = Assert.Single(await RowsAsync(shop, "ManufacturerList", id));
        Assert.Equal("Lenovo", row.GetProperty("Manufacturer").GetString());
        await shop.PostAsync("/Admin/ContentAdmin/ManufacturerDelete", ("id", row.GetProperty("Id").ToString()));
        Assert.Empty(await RowsAsync(shop, "ManufacturerList", id));
    }

    [Fact]
    public async Task PageAddressesAreAddedOnceIgnoringCaseEditedAndDeleted()
    {
        var (shop, id) = await BlockAsync();
        using var _ = shop;
        await shop.PostAsync("/Admin/ContentAdmin/ContentSlugInsert", ("ContentId", id), ("Slug", "summer-sale"));
        // A whitespace-only slug is ignored, and the uppercase variant counts as a duplicate, so
        // the original lowercase text is kept.
        await shop.PostAsync("/Admin/ContentAdmin/ContentSlugInsert", ("ContentId", id), ("Slug", " "));
        await shop.PostAsync("/Admin/ContentAdmin/ContentSlugInsert", ("ContentId", id), ("Slug", "SUMMER-SALE"));

        var row = Assert.Single(await RowsAsync(shop, "ContentSlugList", id));
        Assert.Equal("summer-sale", row.GetProperty("Slug").GetString());
        // The update keeps the row's id, so deleting by the original id afterwards empties the
        // grid.
        await shop.PostAsync("/Admin/ContentAdmin/ContentSlugUpdate", ("Id", row.GetProperty("Id").ToString()), ("Slug", "winter-sale"));
        Assert.Equal("winter-sale", Assert.Single(await RowsAsync(shop, "ContentSlugList", id)).GetProperty("Slug").GetString());
        await shop.PostAsync("/Admin/ContentAdmin/ContentSlugDelete", ("id", row.GetProperty("Id").ToString()));
        Assert.Empty(await RowsAsync(shop, "ContentSlugList", id));
    }
}
