// Stand-in for the shop host's (nopCommerce) Nop.Services: settings, localization, catalog,
// customers, ACL, stores, logging, notifications, events and plug-in base types, each working over
// the stand-in's SQLite database.
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Logging;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Stores;
using Nop.Core.Events;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Customers;
using Nop.Services.Localization;

namespace Nop.Services.Events
{
    public interface IConsumer<T>
    {
        Task HandleEventAsync(T eventMessage);
    }

    public interface IEventPublisher
    {
        Task PublishAsync<TEvent>(TEvent @event);
    }

    /// <summary>Hands an event to every registered consumer of its type.</summary>
    public class EventPublisher : IEventPublisher
    {
        private readonly IServiceProvider _serviceProvider;

        public EventPublisher(IServiceProvider serviceProvider) => _serviceProvider = serviceProvider;

        public async Task PublishAsync<TEvent>(TEvent @event)
        {
            // An exception from a consumer stops the loop and reaches the publisher, such as a
            // repository whose row is already written. nopCommerce catches and logs each
            // consumer's exception and goes on to the next consumer.
            foreach (var consumer in _serviceProvider.GetServices<IConsumer<TEvent>>())
                await consumer.HandleEventAsync(@event);
        }
    }
}

namespace Nop.Services.Caching
{
    /// <summary>Clears cache entries when an entity of the type is inserted, updated or deleted.</summary>
    public abstract class CacheEventConsumer<TEntity> : Events.IConsumer<EntityInsertedEvent<TEntity>>,
        Events.IConsumer<EntityUpdatedEvent<TEntity>>, Events.IConsumer<EntityDeletedEvent<TEntity>> where TEntity : BaseEntity
    {
        protected readonly IStaticCacheManager _staticCacheManager = EngineContext.Current.Resolve<IStaticCacheManager>();

        /// <summary>
        /// Clears nothing unless overridden. nopCommerce's consumer also removes the entity type's
        /// default by-id and list cache entries on its own.
        /// </summary>
        protected virtual Task ClearCacheAsync(TEntity entity) => Task.CompletedTask;

        protected Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters) =>
            _staticCacheManager.RemoveByPrefixAsync(prefix, prefixParameters);

        public Task HandleEventAsync(EntityInsertedEvent<TEntity> eventMessage) => ClearCacheAsync(eventMessage.Entity);
        public Task HandleEventAsync(EntityUpdatedEvent<TEntity> eventMessage) => ClearCacheAsync(eventMessage.Entity);
        public Task HandleEventAsync(EntityDeletedEvent<TEntity> eventMessage) => ClearCacheAsync(eventMessage.Entity);
    }
}

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        Task<Nop.Core.Configuration.ISettings> LoadSettingAsync(Type type, int storeId = 0);
        Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : Nop.Core.Configuration.ISettings;
        Task DeleteSettingAsync<T>() where T : Nop.Core.Configuration.ISettings;
        Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false);
        Task SetSettingAsync<T>(string key, T value, int storeId = 0);
    }

    /// <summary>Settings stored one property a row, named "Class.Property".</summary>
    public class SettingService : ISettingService
    {
        private readonly IRepository<Setting> _settingRepository;

        public SettingService(IRepository<Setting> settingRepository) => _settingRepository = settingRepository;

        private static IEnumerable<PropertyInfo> Properties(Type type) =>
            type.GetProperties().Where(p => p.CanRead && p.CanWrite);

        private static string ToText(object value) => value is IEnumerable<string> list
            ? string.Join(",", list)
            : TypeDescriptor.GetConverter(value?.GetType() ?? typeof(string)).ConvertToInvariantString(value);

        private static object FromText(string text, Type type) => type == typeof(List<string>)
            ? text.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList()
            : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);

        private Setting Find(string key, int storeId)
        {
            key = key.Trim().ToLowerInvariant();
            return _settingRepository.Table.FirstOrDefault(s => s.Name.ToLower() == key && s.StoreId == storeId);
        }

        public async Task<Nop.Core.Configuration.ISettings> LoadSettingAsync(Type type, int storeId = 0)
        {
            var settings = (Nop.Core.Configuration.ISettings)Activator.CreateInstance(type);
            foreach (var property in Properties(type))
            {
                // Reads only the rows of storeId, and text its converter rejects throws.
                // nopCommerce falls back to the shared store-0 value when the store has none, and
                // it skips values that cannot be converted.
                var setting = Find(type.Name + "." + property.Name, storeId);
                if (setting != null)
                    property.SetValue(settings, FromText(setting.Value, property.PropertyType));
            }
            return settings;
        }

        public async Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : Nop.Core.Configuration.ISettings
        {
            foreach (var property in Properties(typeof(T)))
                await SetSettingAsync(typeof(T).Name + "." + property.Name, property.GetValue(settings), storeId);
        }

        public async Task DeleteSettingAsync<T>() where T : Nop.Core.Configuration.ISettings
        {
            // Deletes only the store-0 rows and leaves store-specific ones. nopCommerce deletes
            // the key's rows for every store.
            foreach (var property in Properties(typeof(T)))
                if (Find(typeof(T).Name + "." + property.Name, 0) is { } setting)
                    await _settingRepository.DeleteAsync(setting);
        }

        public async Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default, int storeId = 0, bool loadSharedValueIfNotFound = false)
        {
            // A null key throws in Find. nopCommerce returns defaultValue for a null or empty key.
            var setting = Find(key, storeId) ?? (loadSharedValueIfNotFound && storeId > 0 ? Find(key, 0) : null);
            return setting == null ? defaultValue : (T)FromText(setting.Value, typeof(T));
        }

        public async Task SetSettingAsync<T>(string key, T value, int storeId = 0)
        {
            var setting = Find(key, storeId);
            if (setting == null)
                await _settingRepository.InsertAsync(new Setting { Name = key.Trim().ToLowerInvariant(), Value = ToText(value), StoreId = storeId });
            else
            {
                setting.Value = ToText(value);
                await _settingRepository.UpdateAsync(setting);
            }
        }
    }
}

namespace Nop.Services.Localization
{
    public interface ILanguageService
    {
        Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false);
    }

    public class LanguageService : ILanguageService
    {
        private readonly IRepository<Language> _languageRepository;

        public LanguageService(IRepository<Language> languageRepository) => _languageRepository = languageRepository;

        public async Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false) =>
            _languageRepository.Table.Where(l => showHidden || l.Published).OrderBy(l => l.DisplayOrder).ThenBy(l => l.Id).ToList();
    }

    public interface ILocalizationService
    {
        Task<string> GetResourceAsync(string resourceKey);
        Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
            int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true)
            where TEntity : BaseEntity, ILocalizedEntity;
    }

    public class LocalizationService : ILocalizationService
    {
        private readonly IRepository<LocaleStringResource> _resourceRepository;
        private readonly IRepository<LocalizedProperty> _localizedPropertyRepository;
        private readonly ILanguageService _languageService;
        private readonly IWorkContext _workContext;

        public LocalizationService(IRepository<LocaleStringResource> resourceRepository, IRepository<LocalizedProperty> localizedPropertyRepository,
            ILanguageService languageService, IWorkContext workContext)
        {
            _resourceRepository = resourceRepository;
            _localizedPropertyRepository = localizedPropertyRepository;
            _languageService = languageService;
            _workContext = workContext;
        }

        /// <summary>The working language's text for the key, else the key itself.</summary>
        public async Task<string> GetResourceAsync(string resourceKey)
        {
            var languageId = (await _workContext.GetWorkingLanguageAsync()).Id;
            var key = resourceKey.Trim().ToLowerInvariant();
            return _resourceRepository.Table.FirstOrDefault(r => r.LanguageId == languageId && r.ResourceName.ToLower() == key)?.ResourceValue
                ?? resourceKey;
        }

        public async Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector,
            int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true)
            where TEntity : BaseEntity, ILocalizedEntity
        {
            var localeKey = ((MemberExpression)keySelector.Body).Member.Name;
            languageId ??= (await _workContext.GetWorkingLanguageAsync()).Id;
            string value = null;
            if (!ensureTwoPublishedLanguages || (await _languageService.GetAllLanguagesAsync()).Count > 1)
                value = _localizedPropertyRepository.Table.FirstOrDefault(p => p.LocaleKeyGroup == typeof(TEntity).Name && p.LocaleKey == localeKey
                    && p.EntityId == entity.Id && p.LanguageId == languageId)?.LocaleValue;
            if (!string.IsNullOrEmpty(value))
                return (TPropType)TypeDescriptor.GetConverter(typeof(TPropType)).ConvertFromInvariantString(value);
            return returnDefaultValue ? keySelector.Compile()(entity) : default;
        }
    }

    public interface ILocalizedEntityService
    {
        Task SaveLocalizedValueAsync<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId)
            where T : BaseEntity, ILocalizedEntity;
    }

    public class LocalizedEntityService : ILocalizedEntityService
    {
        private readonly IRepository<LocalizedProperty> _localizedPropertyRepository;

        public LocalizedEntityService(IRepository<LocalizedProperty> localizedPropertyRepository) => _localizedPropertyRepository = localizedPropertyRepository;

        /// <summary>Stores, replaces or (for an empty value) removes the entity's value in one language.</summary>
        public async Task SaveLocalizedValueAsync<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId)
            where T : BaseEntity, ILocalizedEntity
        {
            var localeKey = ((MemberExpression)keySelector.Body).Member.Name;
            var property = _localizedPropertyRepository.Table.FirstOrDefault(p => p.LocaleKeyGroup == typeof(T).Name && p.LocaleKey == localeKey
                && p.EntityId == entity.Id && p.LanguageId == languageId);
            if (property == null && !string.IsNullOrEmpty(localeValue))
                await _localizedPropertyRepository.InsertAsync(new LocalizedProperty
                {
                    EntityId = entity.Id, LanguageId = languageId, LocaleKeyGroup = typeof(T).Name, LocaleKey = localeKey, LocaleValue = localeValue
                });
            else if (property != null && string.IsNullOrEmpty(localeValue))
                await _localizedPropertyRepository.DeleteAsync(property);
            else if (property != null)
            {
                property.LocaleValue = localeValue;
                await _localizedPropertyRepository.UpdateAsync(property);
            }
        }
    }
}

namespace Nop.Services.Catalog
{
    public interface ICategoryService
    {
        Task<IList<Category>> GetAllCategoriesAsync(bool showHidden = false);
        Task<IList<Category>> GetAllCategoriesByParentCategoryIdAsync(int parentCategoryId, bool showHidden = false);
        Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId, bool showHidden = false);
        Task<Category> GetCategoryByIdAsync(int categoryId);
        Task<string> GetFormattedBreadCrumbAsync(Category category, IList<Category> allCategories = null, string separator = ">>");
    }

    public class CategoryService : ICategoryService
    {
        private readonly IRepository<Category> _categoryRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;

        public CategoryService(IRepository<Category> categoryRepository, IRepository<ProductCategory> productCategoryRepository)
        {
            _categoryRepository = categoryRepository;
            _productCategoryRepository = productCategoryRepository;
        }

        /// <summary>
        /// Gives a flat list ordered by DisplayOrder then Id, with no ACL or store filtering.
        /// nopCommerce also filters by the current customer's roles and store unless showHidden,
        /// and orders the categories as a tree.
        /// </summary>
        public async Task<IList<Category>> GetAllCategoriesAsync(bool showHidden = false) =>
            _categoryRepository.Table.Where(c => showHidden || c.Published).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToList();

        public async Task<IList<Category>> GetAllCategoriesByParentCategoryIdAsync(int parentCategoryId, bool showHidden = false) =>
            _categoryRepository.Table.Where(c => c.ParentCategoryId == parentCategoryId && (showHidden || c.Published))
                .OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToList();

        public async Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId, bool showHidden = false) =>
            _productCategoryRepository.Table.Where(pc => pc.ProductId == productId
                && (showHidden || _categoryRepository.Table.Any(c => c.Id == pc.CategoryId && c.Published))).ToList();

        public Task<Category> GetCategoryByIdAsync(int categoryId) => _categoryRepository.GetByIdAsync(categoryId);

        /// <summary>The names from the root down to the category, e.g. "Apparel >> Shoes".</summary>
        public async Task<string> GetFormattedBreadCrumbAsync(Category category, IList<Category> allCategories = null, string separator = ">>")
        {
            var names = new List<string>();
            var seen = new HashSet<int>();
            while (category != null && seen.Add(category.Id))
            {
                // Uses Name as stored. nopCommerce puts each category's localized name into the
                // crumb.
                names.Insert(0, category.Name);
                var parentId = category.ParentCategoryId;
                category = allCategories != null ? allCategories.FirstOrDefault(c => c.Id == parentId) : await GetCategoryByIdAsync(parentId);
            }
            return string.Join($" {separator} ", names);
        }
    }

    public interface IManufacturerService
    {
        Task<IPagedList<Manufacturer>> GetAllManufacturersAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);
        Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId);
        Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId, bool showHidden = false);
    }

    public class ManufacturerService : IManufacturerService
    {
        private readonly IRepository<Manufacturer> _manufacturerRepository;
        private readonly IRepository<ProductManufacturer> _productManufacturerRepository;

        public ManufacturerService(IRepository<Manufacturer> manufacturerRepository, IRepository<ProductManufacturer> productManufacturerRepository)
        {
            _manufacturerRepository = manufacturerRepository;
            _productManufacturerRepository = productManufacturerRepository;
        }

        /// <summary>
        /// No ACL or store filtering here. nopCommerce applies both unless showHidden.
        /// </summary>
        public Task<IPagedList<Manufacturer>> GetAllManufacturersAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false) =>
            _manufacturerRepository.Table.Where(m => showHidden || m.Published)
                .OrderBy(m => m.DisplayOrder).ThenBy(m => m.Id).ToPagedListAsync(pageIndex, pageSize);

        public Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId) => _manufacturerRepository.GetByIdAsync(manufacturerId);

        public async Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId, bool showHidden = false) =>
            _productManufacturerRepository.Table.Where(pm => pm.ProductId == productId
                && (showHidden || _manufacturerRepository.Table.Any(m => m.Id == pm.ManufacturerId && m.Published))).ToList();
    }

    public interface IProductService
    {
        Task<Product> GetProductByIdAsync(int productId);
    }

    public class ProductService : IProductService
    {
        private readonly IRepository<Product> _productRepository;

        public ProductService(IRepository<Product> productRepository) => _productRepository = productRepository;

        public Task<Product> GetProductByIdAsync(int productId) => _productRepository.GetByIdAsync(productId);
    }
}

namespace Nop.Services.Customers
{
    public interface ICustomerService
    {
        Task<int[]> GetCustomerRoleIdsAsync(Customer customer, bool showHidden = false);
        Task<IList<CustomerRole>> GetAllCustomerRolesAsync(bool showHidden = false);
    }

    public class CustomerService : ICustomerService
    {
        private readonly IRepository<CustomerRole> _customerRoleRepository;
        private readonly IRepository<CustomerCustomerRoleMapping> _mappingRepository;

        public CustomerService(IRepository<CustomerRole> customerRoleRepository, IRepository<CustomerCustomerRoleMapping> mappingRepository)
        {
            _customerRoleRepository = customerRoleRepository;
            _mappingRepository = mappingRepository;
        }

        public async Task<int[]> GetCustomerRoleIdsAsync(Customer customer, bool showHidden = false) =>
            _customerRoleRepository.Table.Where(r => (showHidden || r.Active)
                && _mappingRepository.Table.Any(m => m.CustomerId == customer.Id && m.CustomerRoleId == r.Id)).Select(r => r.Id).ToArray();

        public async Task<IList<CustomerRole>> GetAllCustomerRolesAsync(bool showHidden = false) =>
            _customerRoleRepository.Table.Where(r => showHidden || r.Active).OrderBy(r => r.Id).ToList();
    }
}

namespace Nop.Services.Security
{
    public static class StandardPermissionProvider
    {
        public const string ManageSettings = "ManageSettings";
    }

    public interface IPermissionService
    {
        Task<bool> AuthorizeAsync(string permissionSystemName);
    }

    /// <summary>Grants every permission to the Administrators role, and none to others.</summary>
    public class PermissionService : IPermissionService
    {
        private readonly IWorkContext _workContext;
        private readonly ICustomerService _customerService;
        private readonly IRepository<CustomerRole> _customerRoleRepository;

        public PermissionService(IWorkContext workContext, ICustomerService customerService, IRepository<CustomerRole> customerRoleRepository)
        {
            _workContext = workContext;
            _customerService = customerService;
            _customerRoleRepository = customerRoleRepository;
        }

        public async Task<bool> AuthorizeAsync(string permissionSystemName)
        {
            var roleIds = await _customerService.GetCustomerRoleIdsAsync(await _workContext.GetCurrentCustomerAsync());
            // permissionSystemName is never read. nopCommerce checks the permission records mapped
            // to each of the customer's roles.
            return _customerRoleRepository.Table.Any(r => roleIds.Contains(r.Id) && r.SystemName == "Administrators");
        }
    }

    public interface IAclService
    {
        Task<IList<AclRecord>> GetAclRecordsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported;
        Task InsertAclRecordAsync<TEntity>(TEntity entity, int customerRoleId) where TEntity : BaseEntity, IAclSupported;
        Task DeleteAclRecordAsync(AclRecord aclRecord);
        Task<IQueryable<TEntity>> ApplyAcl<TEntity>(IQueryable<TEntity> query, Customer customer) where TEntity : BaseEntity, IAclSupported;
    }

    public class AclService : IAclService
    {
        private readonly IRepository<AclRecord> _aclRepository;
        private readonly ICustomerService _customerService;

        public AclService(IRepository<AclRecord> aclRepository, ICustomerService customerService)
        {
            _aclRepository = aclRepository;
            _customerService = customerService;
        }

        public async Task<IList<AclRecord>> GetAclRecordsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IAclSupported =>
            _aclRepository.Table.Where(a => a.EntityId == entity.Id && a.EntityName == typeof(TEntity).Name).ToList();

        public Task InsertAclRecordAsync<TEntity>(TEntity entity, int customerRoleId) where TEntity : BaseEntity, IAclSupported =>
            _aclRepository.InsertAsync(new AclRecord { EntityId = entity.Id, EntityName = typeof(TEntity).Name, CustomerRoleId = customerRoleId });

        public Task DeleteAclRecordAsync(AclRecord aclRecord) => _aclRepository.DeleteAsync(aclRecord);

        /// <summary>Keeps the entities not subject to ACL and those allowed to one of the customer's roles.</summary>
        public async Task<IQueryable<TEntity>> ApplyAcl<TEntity>(IQueryable<TEntity> query, Customer customer) where TEntity : BaseEntity, IAclSupported
        {
            // CatalogSettings.IgnoreAcl is not consulted. nopCommerce returns the query unchanged
            // when it is set.
            var roleIds = await _customerService.GetCustomerRoleIdsAsync(customer);
            var entityName = typeof(TEntity).Name;
            var acl = _aclRepository.Table;
            return query.Where(e => !e.SubjectToAcl || acl.Any(a => a.EntityName == entityName && a.EntityId == e.Id && roleIds.Contains(a.CustomerRoleId)));
        }
    }
}

namespace Nop.Services.Stores
{
    public interface IStoreService
    {
        Task<IList<Store>> GetAllStoresAsync();
    }

    public class StoreService : IStoreService
    {
        private readonly IRepository<Store> _storeRepository;

        public StoreService(IRepository<Store> storeRepository) => _storeRepository = storeRepository;

        public async Task<IList<Store>> GetAllStoresAsync() => _storeRepository.Table.OrderBy(s => s.DisplayOrder).ThenBy(s => s.Id).ToList();
    }

    public interface IStoreMappingService
    {
        Task<IList<StoreMapping>> GetStoreMappingsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported;
        Task InsertStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported;
        Task DeleteStoreMappingAsync(StoreMapping storeMapping);
        Task<IQueryable<TEntity>> ApplyStoreMapping<TEntity>(IQueryable<TEntity> query, int storeId) where TEntity : BaseEntity, IStoreMappingSupported;
    }

    public class StoreMappingService : IStoreMappingService
    {
        private readonly IRepository<StoreMapping> _storeMappingRepository;

        public StoreMappingService(IRepository<StoreMapping> storeMappingRepository) => _storeMappingRepository = storeMappingRepository;

        public async Task<IList<StoreMapping>> GetStoreMappingsAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported =>
            _storeMappingRepository.Table.Where(m => m.EntityId == entity.Id && m.EntityName == typeof(TEntity).Name).ToList();

        public Task InsertStoreMappingAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported =>
            _storeMappingRepository.InsertAsync(new StoreMapping { EntityId = entity.Id, EntityName = typeof(TEntity).Name, StoreId = storeId });

        public Task DeleteStoreMappingAsync(StoreMapping storeMapping) => _storeMappingRepository.DeleteAsync(storeMapping);

        /// <summary>Keeps the entities not limited to stores and those mapped to the store.</summary>
        public async Task<IQueryable<TEntity>> ApplyStoreMapping<TEntity>(IQueryable<TEntity> query, int storeId) where TEntity : BaseEntity, IStoreMappingSupported
        {
            // A storeId of 0 keeps only entities not limited to stores, and
            // CatalogSettings.IgnoreStoreLimitations is not read. nopCommerce returns the query
            // unchanged in either case.
            var entityName = typeof(TEntity).Name;
            var mappings = _storeMappingRepository.Table;
            return query.Where(e => !e.LimitedToStores || mappings.Any(m => m.EntityName == entityName && m.EntityId == e.Id && m.StoreId == storeId));
        }
    }
}

namespace Nop.Services.Logging
{
    public interface ILogger
    {
        Task WarningAsync(string message);
    }

    public class DefaultLogger : ILogger
    {
        private readonly IRepository<Log> _logRepository;

        public DefaultLogger(IRepository<Log> logRepository) => _logRepository = logRepository;

        public Task WarningAsync(string message) =>
            _logRepository.InsertAsync(new Log { LogLevel = "Warning", ShortMessage = message, CreatedOnUtc = DateTime.UtcNow });
    }

    public interface ICustomerActivityService
    {
        Task InsertActivityAsync(string systemKeyword, string comment, BaseEntity entity = null);
    }

    public class CustomerActivityService : ICustomerActivityService
    {
        private readonly IRepository<ActivityLog> _activityLogRepository;
        private readonly IWorkContext _workContext;

        public CustomerActivityService(IRepository<ActivityLog> activityLogRepository, IWorkContext workContext)
        {
            _activityLogRepository = activityLogRepository;
            _workContext = workContext;
        }

        /// <summary>
        /// Always writes a row and stores the keyword itself. nopCommerce writes nothing when the
        /// keyword names no activity type or a disabled one, and it stores the type's id.
        /// </summary>
        public async Task InsertActivityAsync(string systemKeyword, string comment, BaseEntity entity = null) =>
            await _activityLogRepository.InsertAsync(new ActivityLog
            {
                SystemKeyword = systemKeyword,
                Comment = comment,
                EntityId = entity?.Id,
                EntityName = entity?.GetType().Name,
                CustomerId = (await _workContext.GetCurrentCustomerAsync()).Id,
                CreatedOnUtc = DateTime.UtcNow
            });
    }
}

namespace Nop.Services.Messages
{
    public interface INotificationService
    {
        void SuccessNotification(string message, bool encode = true);
        void ErrorNotification(string message, bool encode = true);
    }

    /// <summary>Keeps messages in TempData, as HTML, until a page shows them (also after a redirect).</summary>
    public class NotificationService : INotificationService
    {
        public const string TempDataKey = "nop.notifications";
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ITempDataDictionaryFactory _tempDataDictionaryFactory;

        public NotificationService(IHttpContextAccessor httpContextAccessor, ITempDataDictionaryFactory tempDataDictionaryFactory)
        {
            _httpContextAccessor = httpContextAccessor;
            _tempDataDictionaryFactory = tempDataDictionaryFactory;
        }

        private void Add(string type, string message, bool encode)
        {
            var tempData = _tempDataDictionaryFactory.GetTempData(_httpContextAccessor.HttpContext);
            var messages = tempData.Peek(TempDataKey) is string json ? JsonSerializer.Deserialize<List<string[]>>(json) : new List<string[]>();
            messages.Add(new[] { type, encode ? HtmlEncoder.Default.Encode(message) : message });
            tempData[TempDataKey] = JsonSerializer.Serialize(messages);
        }

        public void SuccessNotification(string message, bool encode = true) => Add("success", message, encode);

        public void ErrorNotification(string message, bool encode = true) => Add("error", message, encode);
    }
}

namespace Nop.Services.Plugins
{
    /// <summary>What plugin.json says of a plug-in.</summary>
    public class PluginDescriptor
    {
        public string SystemName { get; set; }
        public string FriendlyName { get; set; }
        public string Version { get; set; }
        public string FileName { get; set; }
    }

    public interface IPlugin
    {
        PluginDescriptor PluginDescriptor { get; set; }
        string GetConfigurationPageUrl();
        Task InstallAsync();
        Task UninstallAsync();
        Task UpdateAsync(string currentVersion, string targetVersion);
    }

    public abstract class BasePlugin : IPlugin
    {
        public virtual PluginDescriptor PluginDescriptor { get; set; }
        public virtual string GetConfigurationPageUrl() => null;
        public virtual Task InstallAsync() => Task.CompletedTask;
        public virtual Task UninstallAsync() => Task.CompletedTask;
        public virtual Task UpdateAsync(string currentVersion, string targetVersion) => Task.CompletedTask;
    }
}

namespace Nop.Services.Cms
{
    public interface IWidgetPlugin : Plugins.IPlugin
    {
        Task<IList<string>> GetWidgetZonesAsync();
        string GetWidgetViewComponentName(string widgetZone);
        bool HideInWidgetList { get; }
    }
}

namespace Nop.Services.Common
{
    public interface IMiscPlugin : Plugins.IPlugin { }
}
