// Test helper: the stand-in host on a database of its own, with the calls a user's browser makes.
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ContentManager.Tests;

/// <summary>
/// Hosts Program on a database file in Folder and drives it through one shared client, with sign-in
/// and language carried as cookies; the assembly attribute above runs tests one after another.
/// </summary>
public class Shop : WebApplicationFactory<Program>
{
    /// <summary>
    /// Used for the install post and, in the tests, as the prefix of the debug log file name.
    /// </summary>
    public const string SystemName = "MelveVo.Plugin.Misc.ContentManager";
    public string Folder { get; }
    private HttpClient _client;

    /// <summary>
    /// With no folder each Shop gets a new temp directory, so tests never share data; passing an
    /// existing folder reuses the nop.db already in it.
    /// </summary>
    public Shop(string folder = null) => Folder = folder ?? Directory.CreateTempSubdirectory("shop-").FullName;

    /// <summary>
    /// Points the host at the same file that Scalar opens directly.
    /// </summary>
    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.UseSetting("Database:Path", Path.Combine(Folder, "nop.db"));

    /// <summary>
    /// Built on first use and then kept, so the cookie header set on it applies to every later
    /// call; redirects are not followed so CreateBlockAsync can read the Location header.
    /// </summary>
    public HttpClient Client => _client ??= CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false, BaseAddress = new Uri("http://127.0.0.1") });

    public static async Task<Shop> InstalledAsync()
    {
        var shop = new Shop();
        // The install response is not checked, so a failed install shows up only in later asserts.
        await shop.PostAsync("/Admin/Plugin/Install", ("systemName", SystemName));
        return shop;
    }

    /// <summary>Creates a block through the admin's Create form ("save-continue") and returns its id.</summary>
    public async Task<int> CreateBlockAsync(string title, string widget, params (string Key, string Value)[] fields)
    {
        var response = await PostAsync("/Admin/ContentAdmin/Create",
            fields.Concat(new[] { ("Title", title), ("Widget", widget), ("Published", "true"), ("save-continue", "") }).ToArray());
        // Takes the last path segment as the id, so a Location ending in "/5" gives 5; it throws
        // when there is no Location or the segment is not a number.
        return int.Parse(response.Headers.Location!.OriginalString.Split('/').Last());
    }

    public async Task<string> GetAsync(string url)
    {
        var response = await Client.GetAsync(url);
        // Returns the body whatever the status code.
        return await response.Content.ReadAsStringAsync();
    }

    public Task<HttpResponseMessage> PostAsync(string url, params (string Key, string Value)[] form) =>
        Client.PostAsync(url, new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Key, f.Value))));

    public async Task<JsonElement> GridAsync(string url, params (string Key, string Value)[] form) =>
        JsonDocument.Parse(await (await PostAsync(url, form)).Content.ReadAsStringAsync()).RootElement;

    /// <summary>Acts as the customer (by id) in the sign-in stand-in's cookie, or as the administrator for null.</summary>
    public void SignIn(int? customerId) => SetCookie("customer", customerId);

    public void UseLanguage(int? languageId) => SetCookie("language", languageId);

    /// <summary>
    /// Holds every cookie set so far, because the Cookie header is rebuilt from all of them on each
    /// change.
    /// </summary>
    private readonly Dictionary<string, int> _cookies = new();

    /// <summary>
    /// Null drops the cookie; after SignIn(2) and UseLanguage(2) the header holds both "customer=2"
    /// and "language=2", joined by "; ".
    /// </summary>
    private void SetCookie(string name, int? value)
    {
        if (value == null)
            _cookies.Remove(name);
        else
            _cookies[name] = value.Value;
        Client.DefaultRequestHeaders.Remove("Cookie");
        Client.DefaultRequestHeaders.Add("Cookie", string.Join("; ", _cookies.Select(c => $"{c.Key}={c.Value}")));
    }

    public object Scalar(string sql, params (string Name, object Value)[] parameters)
    {
        // Pooling is off so the file handle is released when the connection is disposed.
        using var connection = new SqliteConnection($"Data Source={Path.Combine(Folder, "nop.db")};Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        // Returns the first column of the first row, or null when there are no rows.
        return command.ExecuteScalar();
    }

    /// <summary>
    /// A null result converts to 0.
    /// </summary>
    public long Count(string sql, params (string Name, object Value)[] parameters) => Convert.ToInt64(Scalar(sql, parameters));
}
