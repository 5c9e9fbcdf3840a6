/*
 * Chooses which content records to render in one widget zone for the current visitor and page.
 * GetContentRecordsForCachingAsync loads published, unexpired records filtered by ACL and store
 * mapping, and caches them per store and customer-role set. GetContentsForWidgetAsync then narrows
 * that list in a fixed order: zone and dates, manufacturer, category, product, then page slug. It
 * returns an empty list as soon as nothing remains. Each record's link lists are cached under
 * per-record keys, and different stages reuse those keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using MelveVo.Plugin.Misc.ContentManager.Infrastructure.Cache;
using MelveVo.Plugin.Misc.ContentManager.Logger;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Security;
using Nop.Data;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Services.Stores;

namespace MelveVo.Plugin.Misc.ContentManager.Services
{
    /// <summary>
    /// ContentManager processing service
    /// </summary>
    public partial class ContentManagerProcessingService : IContentManagerProcessingService
    {
        #region Fields

        private readonly IRepository<ContentRecord> _contentRecordRepository;
        private readonly IContentManagerService _contentManagerService;
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IAclService _aclService;
        private readonly IStoreMappingService _storeMappingService;
        /// <summary>
        /// Holds both the per-store record list and each record's link lists. The cache keys are
        /// built from the constants on ModelCacheEventConsumer.
        /// </summary>
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;
        private readonly ICustomerService _customerService;
        private readonly ILocalizationService _localizationService;
        private readonly CatalogSettings _catalogSettings;
        /// <summary>
        /// Read once in the constructor, so this instance does not see later changes to the
        /// setting.
        /// </summary>
        private readonly bool showDebugInfo;
        private readonly ZENDATRALogger _zendatraLogger;

        #endregion
        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="contentManagerService">ContentManager service</param>
        /// <param name="contentRecordRepository">ContentRecord repository</param>
        /// <param name="categoryService">Category service</param>
        /// <param name="manufacturerService">Manufacturer service</param>
        /// <param name="aclService">Acl service</param>
        /// <param name="storeMappingService">Store mapping service</param>
        /// <param name="staticCacheManager">Static cache manager</param>
        /// <param name="workContext">Work context</param>
        /// <param name="storeContext">Store context</param>
        /// <param name="customerService">Customer service</param>
        /// <param name="localizationService">Localization service</param>
        /// <param name="contentSettings">Content settings</param>
        /// <param name="catalogSettings">Catalog settings</param>
        /// <param name="zendatraLogger">ZENDATRA logger</param>
        public ContentManagerProcessingService(IContentManagerService contentManagerService,
            IRepository<ContentRecord> contentRecordRepository,
            ICategoryService categoryService,
            IManufacturerService manufacturerService,
            IAclService aclService,
            IStoreMappingService storeMappingService,
            IStaticCacheManager staticCacheManager,
            IWorkContext workContext,
            IStoreContext storeContext,
            ICustomerService customerService,
            ILocalizationService localizationService,
            ContentSettings contentSettings,
            CatalogSettings catalogSettings,
            ZENDATRALogger zendatraLogger)
        {
            _contentManagerService = contentManagerService;
            _contentRecordRepository = contentRecordRepository;
            _categoryService = categoryService;
            _manufacturerService = manufacturerService;
            _aclService = aclService;
            _storeMappingService = storeMappingService;
            _staticCacheManager = staticCacheManager;
            _workContext = workContext;
            _storeContext = storeContext;
            _customerService = customerService;
            _localizationService = localizationService;
            _catalogSettings = catalogSettings;
            showDebugInfo = contentSettings.showDebugInfo;
            _zendatraLogger = zendatraLogger;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Forwards the message to the logger only when debug info was enabled at construction.
        /// Otherwise it completes without doing anything.
        /// </summary>
        private async Task LogMessageAsync(string message)
        {                        
            if (showDebugInfo)
            {
                await _zendatraLogger.LogMessageAsync(message);
            }
        }

        /// <summary>
        /// Depth-first search below parentcategoryId. It returns true as soon as categoryvalueId is
        /// found as a child or any deeper descendant, and false after every branch is visited. The
        /// parent itself does not count, so callers test a direct match separately. Example: for
        /// the tree 1 → 2 → 5, a call with (1, 5) checks 2, recurses into 2 and returns true at 5.
        /// Each visited level makes one category-service call.
        /// </summary>
        private async Task<bool> CheckSubCategoriesAsync(int parentcategoryId, int categoryvalueId)
        {
            foreach (var subcategory in await _categoryService.GetAllCategoriesByParentCategoryIdAsync(parentcategoryId, true))
            {
                if (subcategory.Id == categoryvalueId)
                    return true;
                if (await CheckSubCategoriesAsync(subcategory.Id, categoryvalueId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets current content records. Used for caching.
        /// </summary>
        /// <returns>Result</returns>
        public async Task<IList<ContentRecord>> GetContentRecordsForCachingAsync()
        {
            // When ACL is ignored this list stays empty, so every visitor in a store gets the same
            // cache key.
            var allowedCustomerRolesIds = new List<int>();

            if (!_catalogSettings.IgnoreAcl)
                allowedCustomerRolesIds.AddRange(await _customerService.GetCustomerRoleIdsAsync(await _workContext.GetCurrentCustomerAsync(), false));

            // Role IDs are joined in the order returned, so roles 3 and 1 give "3,1". This string
            // and the store ID form the cache key, so visitors with the same roles in the same
            // store share one cached list.
            var commaSeparatedAllowedCustomerRoleIds = string.Join(",", allowedCustomerRolesIds);

            var store = await _storeContext.GetCurrentStoreAsync();
            var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.ContentRecords_All_CacheKey, store.Id, commaSeparatedAllowedCustomerRoleIds );
            // The factory runs only on a cache miss, so its end-date filter reflects when the
            // entry was built. The end-date check in the widget method is what drops records that
            // expire while they are cached.
            return await _staticCacheManager.GetAsync(cacheKey,
            async () =>
            {
                var query = _contentRecordRepository.Table.Where(c => c.Published);
                // The start date is not checked here. Records scheduled for later are cached and
                // held back by the widget method until they start.
                query = query.Where(p => !p.DatenEndUtc.HasValue || p.DatenEndUtc.Value > DateTime.UtcNow);

                if (!_catalogSettings.IgnoreAcl)
                {
                    var customer = await _workContext.GetCurrentCustomerAsync();
                    query = await _aclService.ApplyAcl(query, customer);
                }

                if (!_catalogSettings.IgnoreStoreLimitations)
                    query = await _storeMappingService.ApplyStoreMapping(query, store.Id);

                // Records are sorted by DisplayOrder, with ties broken by Id. Later stages only
                // remove items, so the final result keeps this order.
                return  await query.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();
            });
        }

        /// <summary>
        /// Gets content records for widget.
        /// </summary>
        /// <param name="productId">Product ID</param>
        /// <param name="categoryId">Category ID</param>
        /// <param name="manufacturerId">Manufacturer ID</param>
        /// <param name="seName">SE name</param>
        /// <param name="widgetZone">Widget zone</param>
        /// <returns>Result</returns>
        public async Task<IList<ContentForCaching>> GetContentsForWidgetAsync(int productId, int categoryId, int manufacturerId,
            string seName, string widgetZone)
        {
            // Filters the cached list in memory. A record must have exactly the same widget zone,
            // a start date already passed and an end date not yet reached. Example: a record
            // starting tomorrow is cached but excluded here until then.
            var contentRecords = (await GetContentRecordsForCachingAsync()).Where(p => p.Widget == widgetZone && (!p.DatenStartUtc.HasValue || p.DatenStartUtc.Value < DateTime.UtcNow) && (!p.DatenEndUtc.HasValue || p.DatenEndUtc.Value > DateTime.UtcNow)).ToList();

            // Every stage is followed by this check, so an empty list returns before any further
            // cache or service calls.
            if (!contentRecords.Any())
                return new List<ContentForCaching>();

            // Manufacturer stage: a record stays if it has no manufacturer links, or if one of
            // them equals manufacturerId. Otherwise it is removed.
            if (manufacturerId > 0)
            {
                // The loop runs over a copy because records are removed from contentRecords inside
                // it. Removing from the list being enumerated would throw.
                foreach (var contentRecord in contentRecords.ToList())
                {
                    // The product stage uses this same key, so both stages share one cached
                    // manufacturer list per record.
                    var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.ContentManufacturers_ContentRecordId_CacheKey, contentRecord.Id);

                    var contentManufacturers = await _staticCacheManager.GetAsync(cacheKey, async () => await _contentManagerService.GetContentManufacturersByContentIdAsync(contentRecord.Id));

                    if (!contentManufacturers.Any())
                        continue;

                    if (contentManufacturers.Any(s => s.ManufacturerId == manufacturerId))
                        continue;

                    contentRecords.Remove(contentRecord);
                }
            }

            if (!contentRecords.Any())
                return new List<ContentForCaching>();

            // Category stage: a record stays if it has no category links, links categoryId
            // directly, or has a ForSubCategory link whose category has categoryId somewhere
            // beneath it. Example: with a flagged link to 10 and a page category 12 that sits
            // under 11, which sits under 10, the record stays. Without the flag it is removed.
            if (categoryId > 0)
            {
                foreach (var contentRecord in contentRecords.ToList())
                {
                    var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.ContentCategories_ContentRecordId_CacheKey, contentRecord.Id);

                    var contentCategories = await _staticCacheManager.GetAsync(cacheKey, async () => await _contentManagerService.GetContentCategoriesByContentIdAsync(contentRecord.Id));

                    if (!contentCategories.Any())
                        continue;

                    if (contentCategories.Any(s => s.CategoryId == categoryId))
                        continue;

                    // Only ForSubCategory links take part in the tree search, and the loop stops
                    // at the first subtree that contains categoryId.
                    var hasSuchCategory = false;
                    foreach (var contentCategory in contentCategories)
                    {
                        if (!contentCategory.ForSubCategory)
                            continue;

                        hasSuchCategory = await CheckSubCategoriesAsync(contentCategory.CategoryId, categoryId);
                        if (hasSuchCategory)
                            break;
                    }

                    if (!hasSuchCategory)
                        contentRecords.Remove(contentRecord);
                }
            }

            if (!contentRecords.Any())
                return new List<ContentForCaching>();

            // Product stage: a record stays if it links the product, shares a manufacturer with
            // it, or links one of its categories directly or through a ForSubCategory ancestor. A
            // record with no product, manufacturer or category links at all also stays. Any other
            // record is removed.
            if (productId > 0)
            {
                foreach (var contentRecord in contentRecords.ToList())
                {
                    var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.ContentProducts_ContentRecordId_CacheKey, contentRecord.Id);

                    var contentProducts = await _staticCacheManager.GetAsync(cacheKey, async () => await _contentManagerService.GetContentProductsByContentIdAsync(contentRecord.Id, 0, int.MaxValue - 1));

                    if (contentProducts.Any(s => s.ProductId == productId))
                        continue;

                    cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.ContentManufacturers_ContentRecordId_CacheKey, contentRecord.Id);
                    var contentManufacturers = await _staticCacheManager.GetAsync(cacheKey, async () => await _contentManagerService.GetContentManufacturersByContentIdAsync(contentRecord.Id));

                    // When the record has no manufacturer links, the product's manufacturers are
                    // not loaded. The empty list then counts toward the final test.
                    if (contentManufacturers.Any())
                    {
                        var hasManufacturer = false;
                        var productManufacturers = await _manufacturerService.GetProductManufacturersByProductIdAsync(productId, true);
                        foreach (var productManufacturer in productManufacturers)
                        {
                            if (contentManufacturers.Any(m => m.ManufacturerId == productManufacturer.ManufacturerId))
                            {
                                hasManufacturer = true;
                                break;
                            }
                        }
                        if (hasManufacturer)
                            continue;
                    }

                    cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.ContentCategories_ContentRecordId_CacheKey, contentRecord.Id);

                    var contentCategories = await _staticCacheManager.GetAsync(cacheKey, async () => await _contentManagerService.GetContentCategoriesByContentIdAsync(contentRecord.Id));

                    if (contentCategories.Any())
                    {
                        var hasCategory = false;
                        // Each of the product's categories is tried in turn: first a direct link,
                        // then each ForSubCategory link's subtree. The outer break stops at the
                        // first match.
                        var productCategories = await _categoryService.GetProductCategoriesByProductIdAsync(productId, true);
                        foreach (var productCategory in productCategories)
                        {
                            if (contentCategories.Any(m => m.CategoryId == productCategory.CategoryId))
                            {
                                hasCategory = true;
                                break;
                            }
                            foreach (var contentCategory in contentCategories)
                            {
                                if (!contentCategory.ForSubCategory)
                                    continue;

                                hasCategory = await CheckSubCategoriesAsync(contentCategory.CategoryId, productCategory.CategoryId);
                                if (hasCategory)
                                    break;
                            }
                            if (hasCategory)
                                break;
                        }

                        if (hasCategory) 
                            continue;
                    }

                    // Reached only after every kind of match failed. The record survives only if
                    // it has no product, manufacturer or category links. Example: a record with
                    // only slug links stays, but a record with one unrelated category link is
                    // removed.
                    if (!((!contentProducts.Any()) && (!contentManufacturers.Any()) && (!contentCategories.Any())))
                        contentRecords.Remove(contentRecord);
                }
            }

            if (!contentRecords.Any())
                return new List<ContentForCaching>();

            // Slug stage: it is skipped for a blank or whitespace seName. Otherwise a record stays
            // if it has no slug links, or one slug equals seName ignoring case under the invariant
            // culture.
            if (!string.IsNullOrWhiteSpace(seName))
            {
                foreach (var contentRecord in contentRecords.ToList())
                {
                    var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.ContentSlugs_ContentRecordId_CacheKey, contentRecord.Id);

                    var contentSlugs = await _staticCacheManager.GetAsync(cacheKey, async () => await _contentManagerService.GetContentSlugsByContentIdAsync(contentRecord.Id));

                    if (!contentSlugs.Any())
                        continue;

                    if (contentSlugs.Any(s => s.Slug.Equals(seName,StringComparison.InvariantCultureIgnoreCase)))
                        continue;

                    contentRecords.Remove(contentRecord);
                }
            }

            if (!contentRecords.Any())
                return new List<ContentForCaching>();

            // Copies the surviving records in cached order. Only Body goes through the
            // localization service; Title is taken as stored.
            IList<ContentForCaching> result = new List<ContentForCaching>();

            foreach (var content in contentRecords)
            {
                result.Add(new ContentForCaching()
                {
                    Id = content.Id,
                    Title = content.Title,
                    Body = await _localizationService.GetLocalizedAsync(content, x=>x.Body),
                    Widget=content.Widget,
                    DisplayOrder = content.DisplayOrder,
                    OnlyForHomePage = content.OnlyForHomePage
                }); 
            }

            return result;
        }
        #endregion
    }
}
