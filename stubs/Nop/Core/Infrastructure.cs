// Stand-in for the shop host's (nopCommerce) Nop.Core infrastructure: the engine's service
// resolution, the file provider, paging, the static cache, entity events and the contexts of the
// current request.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;

namespace Nop.Core.Infrastructure
{
    /// <summary>Resolves services from the current request's scope, else the host's start scope, else the root.</summary>
    public class NopEngine
    {
        private static readonly AsyncLocal<IServiceProvider> _scope = new();
        private readonly IServiceProvider _root;

        public NopEngine(IServiceProvider root) => _root = root;

        /// <summary>Makes the given scope the one that Resolve uses on this flow of work (the host's start tasks).</summary>
        public static void UseScope(IServiceProvider scope) => _scope.Value = scope;

        public T Resolve<T>() where T : class
        {
            var provider = _scope.Value
                ?? _root.GetService<IHttpContextAccessor>()?.HttpContext?.RequestServices
                ?? _root;
            // Throws when T is not registered. nopCommerce's engine resolves with GetService and
            // gives null instead.
            return provider.GetRequiredService<T>();
        }
    }

    public static class EngineContext
    {
        public static NopEngine Current { get; private set; }

        public static void Initialize(IServiceProvider root) => Current = new NopEngine(root);
    }

    public interface INopFileProvider
    {
        string MapPath(string path);
        bool FileExists(string filePath);
        void DeleteFile(string filePath);
        Task<string> ReadAllTextAsync(string path, Encoding encoding);
        Task WriteAllTextAsync(string path, string contents, Encoding encoding);
        IEnumerable<string> EnumerateFiles(string directoryPath, string searchPattern, bool topDirectoryOnly = true);
    }

    /// <summary>Files under the host's content root; "~/" paths are mapped there.</summary>
    public class NopFileProvider : INopFileProvider
    {
        private readonly string _root;

        public NopFileProvider(string root) => _root = root;

        public string MapPath(string path) =>
            Path.Combine(_root, path.TrimStart('~').TrimStart('/').Replace('/', Path.DirectorySeparatorChar));

        public bool FileExists(string filePath) => File.Exists(filePath);

        public void DeleteFile(string filePath) => File.Delete(filePath);

        public Task<string> ReadAllTextAsync(string path, Encoding encoding) => File.ReadAllTextAsync(path, encoding);

        public Task WriteAllTextAsync(string path, string contents, Encoding encoding) => File.WriteAllTextAsync(path, contents, encoding);

        public IEnumerable<string> EnumerateFiles(string directoryPath, string searchPattern, bool topDirectoryOnly = true) =>
            Directory.Exists(directoryPath)
                ? Directory.EnumerateFiles(directoryPath, searchPattern, topDirectoryOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories)
                : Enumerable.Empty<string>();
    }

    public interface ITypeFinder { }

    /// <summary>A plug-in's start-up step; the host applies them by Order.</summary>
    public interface INopStartup
    {
        void ConfigureServices(IServiceCollection services, IConfiguration configuration);
        void Configure(IApplicationBuilder application);
        int Order { get; }
    }
}

namespace Nop.Core.Infrastructure.DependencyManagement
{
    public interface IDependencyRegistrar
    {
        void Register(IServiceCollection services, Nop.Core.Infrastructure.ITypeFinder typeFinder, Nop.Core.Configuration.AppSettings appSettings);
        int Order { get; }
    }
}

namespace Nop.Core.Infrastructure.Mapper
{
    /// <summary>An AutoMapper profile that the host adds by Order.</summary>
    public interface IOrderedMapperProfile
    {
        int Order { get; }
    }
}

namespace Nop.Core.Http
{
    public static class NopHttpDefaults
    {
        public static string DefaultHttpClient => "default";
    }
}

namespace Nop.Core.Events
{
    public class EntityInsertedEvent<T> where T : BaseEntity
    {
        public EntityInsertedEvent(T entity) => Entity = entity;
        public T Entity { get; }
    }

    public class EntityUpdatedEvent<T> where T : BaseEntity
    {
        public EntityUpdatedEvent(T entity) => Entity = entity;
        public T Entity { get; }
    }

    public class EntityDeletedEvent<T> where T : BaseEntity
    {
        public EntityDeletedEvent(T entity) => Entity = entity;
        public T Entity { get; }
    }
}

namespace Nop.Core.Caching
{
    public class CacheKey
    {
        public CacheKey(string key, params string[] prefixes)
        {
            Key = key;
            Prefixes = prefixes.ToList();
        }

        public string Key { get; }
        public List<string> Prefixes { get; }
    }

    public interface IStaticCacheManager
    {
        CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters);
        Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire);
        Task<T> GetAsync<T>(CacheKey key, Func<T> acquire);
        Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters);
    }

    /// <summary>An in-memory cache for the life of the host.</summary>
    public class MemoryStaticCacheManager : IStaticCacheManager
    {
        /// <summary>
        /// Entries here stay until a prefix removal clears them. In nopCommerce a CacheKey carries
        /// a cache time, and its entry expires after that time.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _items = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A collection of ids falls to Convert.ToString here and becomes its type name, such as
        /// "System.Int32[]", so different id lists give the same key. nopCommerce hashes the ids
        /// into the key.
        /// </summary>
        private static string Format(string text, object[] parameters) =>
            string.Format(CultureInfo.InvariantCulture, text, parameters.Select(p => p switch
            {
                null => "null",
                BaseEntity entity => entity.Id.ToString(CultureInfo.InvariantCulture),
                _ => Convert.ToString(p, CultureInfo.InvariantCulture)
            }).ToArray());

        public CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters) =>
            new(Format(cacheKey.Key, cacheKeyParameters), cacheKey.Prefixes.ToArray());

        public async Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire)
        {
            if (_items.TryGetValue(key.Key, out var value))
                return (T)value;
            var result = await acquire();
            _items[key.Key] = result;
            return result;
        }

        public Task<T> GetAsync<T>(CacheKey key, Func<T> acquire) => GetAsync(key, () => Task.FromResult(acquire()));

        public Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters)
        {
            prefix = Format(prefix, prefixParameters);
            foreach (var key in _items.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                _items.TryRemove(key, out _);
            return Task.CompletedTask;
        }
    }
}

namespace Nop.Core
{
    public interface IWebHelper
    {
        string GetStoreLocation();
        string GetStoreHost(bool useSsl);
    }

    public class WebHelper : IWebHelper
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public WebHelper(IHttpContextAccessor httpContextAccessor) => _httpContextAccessor = httpContextAccessor;

        public string GetStoreHost(bool useSsl)
        {
            var host = _httpContextAccessor.HttpContext?.Request.Host.Value;
            return string.IsNullOrEmpty(host) ? "" : (useSsl ? "https://" : "http://") + host + "/";
        }

        public string GetStoreLocation()
        {
            var request = _httpContextAccessor.HttpContext?.Request;
            return request == null ? "/" : $"{request.Scheme}://{request.Host}{request.PathBase}/";
        }
    }

    public interface IWorkContext
    {
        Task<Customer> GetCurrentCustomerAsync();
        Task<Language> GetWorkingLanguageAsync();
    }

    public interface IStoreContext
    {
        Task<Store> GetCurrentStoreAsync();
    }

    /// <summary>One page of a list, with the count of all its items.</summary>
    public interface IPagedList<T> : IList<T>
    {
        /// <summary>
        /// Only TotalCount here. nopCommerce's IPagedList also has PageIndex, PageSize, TotalPages
        /// and the has-previous and has-next flags.
        /// </summary>
        int TotalCount { get; }
    }

    public class PagedList<T> : List<T>, IPagedList<T>
    {
        public PagedList(IEnumerable<T> page, int totalCount) : base(page) => TotalCount = totalCount;

        public int TotalCount { get; }
    }

    public static class AsyncIQueryableExtensions
    {
        /// <summary>
        /// Runs the query at once and returns a finished task. nopCommerce awaits linq2db's
        /// asynchronous ToListAsync.
        /// </summary>
        public static Task<List<T>> ToListAsync<T>(this IQueryable<T> source) => Task.FromResult(source.ToList());

        public static Task<IPagedList<T>> ToPagedListAsync<T>(this IQueryable<T> source, int pageIndex, int pageSize)
        {
            pageSize = Math.Max(pageSize, 1);
            var count = source.Count();
            var skip = (int)Math.Min((long)Math.Max(pageIndex, 0) * pageSize, int.MaxValue);
            IPagedList<T> page = new PagedList<T>(source.Skip(skip).Take(pageSize).ToList(), count);
            return Task.FromResult(page);
        }
    }

    public static class AsyncIEnumerableExtensions
    {
        public static async IAsyncEnumerable<TResult> SelectAwait<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, Task<TResult>> selector)
        {
            foreach (var item in source)
                yield return await selector(item);
        }
    }
}
