/*
 * Covers the plugin's lifecycle. Installing on a fresh shop creates the plugin's tables, settings,
 * widget activation and resources in two languages; uninstalling removes them, and a second
 * install succeeds. A restart test rewrites the recorded plugin version to show that an older
 * version runs the update, which restores the settings version and deleted resources, and that
 * nothing is restored when the stored settings version is already current. The admin menu nodes
 * are checked last.
 */
namespace ContentManager.Tests;

public class InstallTests
{
    /// <summary>
    /// The five tables the install must create; only their count is compared, against the tables in
    /// sqlite_master that carry the plugin's prefix.
    /// </summary>
    private static readonly string[] Tables = { "ZENDATRA_Content", "ZENDATRA_ContentProduct", "ZENDATRA_ContentCategory", "ZENDATRA_ContentManufacturer", "ZENDATRA_ContentSlug" };

    /// <summary>
    /// Counts tables whose name starts with the prefix, so the check holds only while no other
    /// table shares it.
    /// </summary>
    private static long TableCount(Shop shop) =>
        shop.Count("select count(*) from sqlite_master where type = 'table' and name like 'ZENDATRA%'");

    [Fact]
    public async Task InstallUninstallAndInstallAgain()
    {
        // The Shop is built directly rather than through InstalledAsync, so the plugin starts
        // uninstalled.
        using var shop = new Shop();
        Assert.Contains("Not installed", await shop.GetAsync("/Admin/Plugin/List"));

        await shop.PostAsync("/Admin/Plugin/Install", ("systemName", Shop.SystemName));
        Assert.Equal(Tables.Length, TableCount(shop));
        Assert.Equal("True", shop.Scalar("select Value from Setting where Name = 'contentsettings.enabled'"));
        Assert.Equal("107", shop.Scalar("select Value from Setting where Name = 'contentsettings.version'"));
        Assert.Equal(Shop.SystemName, shop.Scalar("select Value from Setting where Name = 'widgetsettings.activewidgetsystemnames'"));
        Assert.Equal(2, shop.Count("select count(distinct LanguageId) from LocaleStringResource where ResourceName like 'Admin.MelveVo.Plugin.Misc.ContentManager.%'"));

        await shop.PostAsync("/Admin/Plugin/Uninstall", ("systemName", Shop.SystemName));
        Assert.Equal(0, TableCount(shop));
        Assert.Equal(0, shop.Count("select count(*) from Setting where Name like 'contentsettings.%'"));
        Assert.Equal(0, shop.Count("select count(*) from LocaleStringResource where ResourceName like '%MelveVo%'"));
        // The active widget list is empty after uninstall because the plugin was its only entry.
        Assert.Equal("", shop.Scalar("select Value from Setting where Name = 'widgetsettings.activewidgetsystemnames'"));
        Assert.Contains("Not installed", await shop.GetAsync("/Admin/Plugin/List"));

        await shop.PostAsync("/Admin/Plugin/Install", ("systemName", Shop.SystemName));
        Assert.Equal(Tables.Length, TableCount(shop));
    }

    [Fact]
    public async Task RestartWithOlderRecordedVersionRunsUpdate()
    {
        // The folder outlives the first shop's disposal so that the restarted shops reopen the
        // same database and files.
        string folder;
        using (var shop = await Shop.InstalledAsync())
        {
            folder = shop.Folder;
            // The version is set back to 105 and the Menu.List resources are deleted; the update
            // must restore both.
            shop.Scalar("update Setting set Value = '105' where Name = 'contentsettings.version'");
            shop.Scalar("delete from LocaleStringResource where ResourceName like '%.Menu.List'");
        }
        var installedPlugins = Path.Combine(folder, "installed_plugins.json");
        // Records version 1.05 for the plugin, so the restart sees an older version than installed
        // and the file is rewritten to 1.07.
        File.WriteAllText(installedPlugins, $"{{\"{Shop.SystemName}\":\"1.05\"}}");
        using (var restarted = new Shop(folder))
        {
            // The version check runs during the startup that creating a client triggers, so the
            // assertions follow this call.
            restarted.CreateClient();
            Assert.Equal("107", restarted.Scalar("select Value from Setting where Name = 'contentsettings.version'"));
            Assert.Equal(2, restarted.Count("select count(*) from LocaleStringResource where ResourceName like '%.Menu.List'"));
            Assert.Contains("\"1.07\"", File.ReadAllText(installedPlugins));
            // a stored 107 changes nothing: the missing string stays missing
            restarted.Scalar("delete from LocaleStringResource where ResourceName like '%.Menu.List'");
        }
        // Only the file is set back to the older version while the setting stays at 107, which
        // shows which of the two decides whether the update step restores resources.
        File.WriteAllText(installedPlugins, $"{{\"{Shop.SystemName}\":\"1.05\"}}");
        using var again = new Shop(folder);
        again.CreateClient();
        Assert.Equal(0, again.Count("select count(*) from LocaleStringResource where ResourceName like '%.Menu.List'"));
    }

    [Fact]
    public async Task AdminMenuShowsThePluginNodeWithListAndConfigure()
    {
        using var shop = await Shop.InstalledAsync();
        var page = await shop.GetAsync("/Admin");
        // The parent node must appear before the plugin's node in the menu markup, and both must
        // be found.
        var company = page.IndexOf("data-system-name=\"MelveVo\"");
        var plugin = page.IndexOf("data-system-name=\"MelveVo.ContentManager\"");
        Assert.True(company > 0 && plugin > company);
        Assert.Contains("<span>Content Manager</span>", page);
        Assert.Contains("<a href=\"/Admin/ContentAdmin/List\">Content blocks</a>", page);
        Assert.Contains("<a href=\"/Admin/ContentSettings/Configure\">Configure</a>", page);
    }
}
