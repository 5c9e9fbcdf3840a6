/*
 * Drives the content block admin pages end to end against an installed shop: listing, creating,
 * editing and deleting blocks, the settings page and the permission check. Assertions read both
 * the HTTP responses and the database rows the plugin and the host write, such as localized
 * properties, store mappings, ACL records and the activity log. Several tests also fix the
 * behaviour while the plugin is unregistered: a notice on the admin pages and a cap of five
 * blocks.
 */
namespace ContentManager.Tests;

public class ContentAdminTests
{
    /// <summary>
    /// Text of the unregistered-licence notice, expected on the list and settings pages while no
    /// valid serial is stored.
    /// </summary>
    private const string NotRegistered = "The plugin is not registered";

    /// <summary>
    /// Returns the Title of each row in a grid response's Data array, keeping the grid's order.
    /// </summary>
    private static IEnumerable<string> Titles(System.Text.Json.JsonElement grid) =>
        grid.GetProperty("Data").EnumerateArray().Select(r => r.GetProperty("Title").GetString());

    [Fact]
    public async Task ListIsOrderedAndSearchedByTitle()
    {
        using var shop = await Shop.InstalledAsync();
        // The blocks are created as Winter (order 2), Summer (order 1), Autumn (order 2). The
        // expected Summer, Winter, Autumn shows sorting by display order first, with the tie at 2
        // coming back in creation order rather than alphabetically.
        await shop.CreateBlockAsync("Winter news", "home_page_top", ("DisplayOrder", "2"));
        await shop.CreateBlockAsync("Summer sale", "home_page_top", ("DisplayOrder", "1"));
        await shop.CreateBlockAsync("Autumn", "home_page_top", ("DisplayOrder", "2"));

        Assert.Contains(NotRegistered, await shop.GetAsync("/Admin/ContentAdmin/List"));
        Assert.Equal(new[] { "Summer sale", "Winter news", "Autumn" }, Titles(await shop.GridAsync("/Admin/ContentAdmin/List", ("Page", "1"), ("PageSize", "10"))));
        // The search term matches part of a title, so only the one block whose title contains it
        // comes back.
        Assert.Equal(new[] { "Summer sale" }, Titles(await shop.GridAsync("/Admin/ContentAdmin/List", ("SearchContentTitle", "sale"), ("Page", "1"), ("PageSize", "10"))));
    }

    [Fact]
    public async Task CreateStoresTheBlockWithItsLanguageStoreAndRole()
    {
        using var shop = await Shop.InstalledAsync();
        // Language 1 gets only an id and language 2 gets a body. Store 1 and role 3 make the block
        // limited to stores and subject to ACL, which the flags on the content row confirm.
        var id = await shop.CreateBlockAsync("Summer sale", "home_page_top", ("Body", "<b>Sale</b>"),
            ("Locales[0].LanguageId", "1"), ("Locales[1].LanguageId", "2"), ("Locales[1].Body", "Sommerschlussverkauf"),
            ("SelectedStoreIds", "1"), ("SelectedCustomerRoleIds", "3"));

        Assert.Equal(1, shop.Count("select count(*) from ZENDATRA_Content where Id = @id and Title = 'Summer sale' and LimitedToStores = 1 and SubjectToAcl = 1", ("@id", id)));
        Assert.Equal("Sommerschlussverkauf", shop.Scalar("select LocaleValue from LocalizedProperty where EntityId = @id and LanguageId = 2 and LocaleKey = 'Body'", ("@id", id)));
        // The expected ids are long literals so that they equal the boxed integer Scalar returns;
        // an int would not compare equal as an object.
        Assert.Equal(1L, shop.Scalar("select StoreId from StoreMapping where EntityId = @id and EntityName = 'ContentRecord'", ("@id", id)));
        Assert.Equal(3L, shop.Scalar("select CustomerRoleId from AclRecord where EntityId = @id and EntityName = 'ContentRecord'", ("@id", id)));
        Assert.Equal(1, shop.Count("select count(*) from ActivityLog where SystemKeyword = 'MelveVo.Content.Add' and EntityId = @id", ("@id", id)));
        var edit = await shop.GetAsync($"/Admin/ContentAdmin/Edit/{id}");
        // The edit page after creation carries the success message and the body stored for
        // language 2.
        Assert.Contains("The content block has been added.", edit);
        Assert.Contains("Sommerschlussverkauf", edit);
    }

    [Fact]
    public async Task CreateRefusesAnEmptyTitleAndASixthUnregisteredBlock()
    {
        using var shop = await Shop.InstalledAsync();
        // An empty title renders the form again with the validation message, and no row is stored.
        var page = await (await shop.PostAsync("/Admin/ContentAdmin/Create", ("Title", ""), ("Widget", "home_page_top"), ("save", ""))).Content.ReadAsStringAsync();
        Assert.Contains("Title is required.", page);
        Assert.Equal(0, shop.Count("select count(*) from ZENDATRA_Content"));

        // Five blocks fill the unregistered quota. The sixth post answers with the notice instead
        // of redirecting (no Location header), and the row count stays at five.
        for (var i = 1; i <= 5; i++)
            await shop.CreateBlockAsync($"Block {i}", "home_page_top");
        var response = await shop.PostAsync("/Admin/ContentAdmin/Create", ("Title", "Block 6"), ("Widget", "home_page_top"), ("save", ""));
        Assert.Contains(NotRegistered, await response.Content.ReadAsStringAsync());
        Assert.Null(response.Headers.Location);
        Assert.Equal(5, shop.Count("select count(*) from ZENDATRA_Content"));
    }

    [Fact]
    public async Task EditChangesTheBlockAndReplacesItsChoices()
    {
        using var shop = await Shop.InstalledAsync();
        var id = await shop.CreateBlockAsync("Summer sale", "home_page_top", ("SelectedStoreIds", "1"), ("SelectedCustomerRoleIds", "3"));
        // CreatedOnUtc is read before the edit so the test can show the edit leaves it unchanged.
        var created = shop.Scalar("select CreatedOnUtc from ZENDATRA_Content where Id = @id", ("@id", id));

        // Published is not posted, so the row ends with Published = 0. The store and role posted
        // here replace the earlier ones, so group_concat yields only "2" in each table.
        await shop.PostAsync("/Admin/ContentAdmin/Edit", ("Id", id.ToString()), ("Title", "Winter sale"), ("Widget", "home_page_bottom"),
            ("DisplayOrder", "4"), ("SelectedStoreIds", "2"), ("SelectedCustomerRoleIds", "2"), ("save", ""));

        Assert.Equal(1, shop.Count("select count(*) from ZENDATRA_Content where Title = 'Winter sale' and Widget = 'home_page_bottom' and DisplayOrder = 4 and Published = 0"));
        Assert.Equal(created, shop.Scalar("select CreatedOnUtc from ZENDATRA_Content where Id = @id", ("@id", id)));
        Assert.Equal("2", shop.Scalar("select group_concat(StoreId) from StoreMapping where EntityId = @id", ("@id", id)));
        Assert.Equal("2", shop.Scalar("select group_concat(CustomerRoleId) from AclRecord where EntityId = @id", ("@id", id)));
        // An unknown id redirects back to the list; the raw client response is read so that its
        // Location header can be checked.
        Assert.EndsWith("/Admin/ContentAdmin/List", (await shop.Client.GetAsync("/Admin/ContentAdmin/Edit/999")).Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task DeleteRemovesTheBlockAndItsLinks()
    {
        using var shop = await Shop.InstalledAsync();
        var id = await shop.CreateBlockAsync("Summer sale", "home_page_top");
        await shop.PostAsync("/Admin/ContentAdmin/ContentSlugInsert", ("ContentId", id.ToString()), ("Slug", "summer-sale"));
        await shop.PostAsync("/Admin/ContentAdmin/CategoryInsert", ("ContentId", id.ToString()), ("CategoryId", "1"));
        // One slug and one category link are summed in a single query, which gives 2.
        Assert.Equal(2, shop.Count("select (select count(*) from ZENDATRA_ContentSlug) + (select count(*) from ZENDATRA_ContentCategory)"));

        await shop.PostAsync($"/Admin/ContentAdmin/Delete/{id}");
        // After the delete, the block and both link tables together count zero.
        Assert.Equal(0, shop.Count("select (select count(*) from ZENDATRA_Content) + (select count(*) from ZENDATRA_ContentSlug) + (select count(*) from ZENDATRA_ContentCategory)"));
    }

    [Fact]
    public async Task SettingsPageShowsAndSavesTheSettingsAndChecksTheSerial()
    {
        using var shop = await Shop.InstalledAsync();
        var page = await shop.GetAsync("/Admin/ContentSettings/Configure");
        // The pattern requires checked="checked" before id="Enabled" in the same tag, meaning
        // Enabled is on after install.
        Assert.Matches("checked=\"checked\"[^>]*id=\"Enabled\"", page);
        Assert.Contains("<span id=\"store-url\">test.com</span>", page);
        Assert.Contains(NotRegistered, page);

        // The finally block puts Enabled back to true and clears the serial even if an assertion
        // fails. The last assertion shows that an empty serial brings the notice back.
        try
        {
            // The boolean is stored as the text "False". The serial is saved as posted even though
            // the page then reports it as invalid and shows it in the field.
            await shop.PostAsync("/Admin/ContentSettings/Configure", ("Enabled", "false"), ("showDebugInfo", "false"), ("SerialNumber", "2299999999410000"));
            Assert.Equal("False", shop.Scalar("select Value from Setting where Name = 'contentsettings.enabled'"));
            Assert.Equal("2299999999410000", shop.Scalar("select Value from Setting where Name = 'contentsettings.serialnumber'"));
            page = await shop.GetAsync("/Admin/ContentSettings/Configure");
            Assert.DoesNotMatch("checked=\"checked\"[^>]*id=\"Enabled\"", page);
            Assert.Contains("Invalid serial number.", page);
            Assert.Contains("value=\"2299999999410000\"", page);
        }
        finally
        {
            await shop.PostAsync("/Admin/ContentSettings/Configure", ("Enabled", "true"), ("SerialNumber", ""));
        }
        Assert.Contains(NotRegistered, await shop.GetAsync("/Admin/ContentSettings/Configure"));
    }

    [Fact]
    public async Task ACustomerWhoIsNotAnAdministratorIsDenied()
    {
        using var shop = await Shop.InstalledAsync();
        // Customer 2 is not an administrator. The page requests redirect to the access-denied
        // page, while the grid post answers with a JSON error property.
        shop.SignIn(2);
        foreach (var page in new[] { "/Admin/ContentAdmin/List", "/Admin/ContentAdmin/Create", "/Admin/ContentSettings/Configure" })
            Assert.EndsWith("/Admin/Security/AccessDenied", (await shop.Client.GetAsync(page)).Headers.Location!.OriginalString);
        Assert.Equal("You do not have permission to perform the selected operation.",
            (await shop.GridAsync("/Admin/ContentAdmin/List", ("Page", "1"))).GetProperty("error").GetString());
    }
}
