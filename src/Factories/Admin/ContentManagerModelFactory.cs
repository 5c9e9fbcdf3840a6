/*
 * Builds the admin view models for content blocks: the paged block list, the block edit form with
 * its choice lists, and the paged grids of products, categories, manufacturers and slugs linked to
 * one block. Each list method reads Page and PageSize from a grid search model and turns the
 * 1-based Page into a 0-based page index. It loads records through the content manager service and
 * hands them to PrepareToGrid or PrepareToGridAsync with a projection into row models. Linked rows
 * look up their catalog entity by id, and if it no longer exists they get placeholder text and are
 * marked unpublished. The Prepare...SearchModelAsync methods set the grid page size that the list
 * methods later read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using MelveVo.Plugin.Misc.ContentManager.Models.Admin;
using MelveVo.Plugin.Misc.ContentManager.Services;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Web.Framework.Factories;
using Nop.Web.Framework.Models.Extensions;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;

namespace MelveVo.Plugin.Misc.ContentManager.Factories.Admin
{
    /// <summary>
    /// Represents the ContentManager model factory implementation
    /// </summary>
    public partial class ContentManagerModelFactory : IContentManagerModelFactory
    {
        #region Fields

        private readonly ILocalizedModelFactory _localizedModelFactory;
        private readonly IAclSupportedModelFactory _aclSupportedModelFactory;
        private readonly IStoreMappingSupportedModelFactory _storeMappingSupportedModelFactory;
        private readonly IContentManagerService _contentManagerService;
        private readonly IProductService _productService;
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly ILocalizationService _localizationService;

        #endregion

        #region Ctor

        public ContentManagerModelFactory(ILocalizedModelFactory localizedModelFactory,
            IAclSupportedModelFactory aclSupportedModelFactory,
            IStoreMappingSupportedModelFactory storeMappingSupportedModelFactory,
            IContentManagerService contentManagerService,
            IProductService productService,
            ICategoryService categoryService,
            IManufacturerService manufacturerService,
            ILocalizationService localizationService)
        {
            _localizedModelFactory = localizedModelFactory;
            _aclSupportedModelFactory = aclSupportedModelFactory;
            _storeMappingSupportedModelFactory = storeMappingSupportedModelFactory;
            _contentManagerService = contentManagerService;
            _productService = productService;
            _categoryService = categoryService;
            _manufacturerService = manufacturerService;
            _localizationService = localizationService;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Reads widget zone names from WidgetZones.xml in the plugin folder, taking the text of
        /// every element in document order and ignoring element names and attributes. For example,
        /// &lt;zones&gt;&lt;z&gt;a&lt;/z&gt;&lt;z&gt;b&lt;/z&gt;&lt;/zones&gt; yields a and b. The
        /// file is read again on every call.
        /// </summary>
        protected IList<string> GetWidgetZones()
        {
            IList<string> list = new List<string>();

            try
            {
                string path = EngineContext.Current.Resolve<INopFileProvider>().MapPath("~/Plugins/MelveVo.ContentManager/WidgetZones.xml");

                using (System.Xml.XmlTextReader xmlTextReader = new System.Xml.XmlTextReader(path))
                {
                    // Stops the reader from resolving external DTDs or entities that the file
                    // refers to.
                    xmlTextReader.XmlResolver = null;
                    while (xmlTextReader.Read())
                    {
                        switch (xmlTextReader.NodeType)
                        {
                            // The Element and EndElement cases do nothing, so only Text nodes add
                            // entries; CDATA sections, comments and attribute values never reach
                            // the list.
                            case System.Xml.XmlNodeType.Element:
                                break;
                            case System.Xml.XmlNodeType.Text:
                                list.Add(xmlTextReader.Value);
                                break;
                            case System.Xml.XmlNodeType.EndElement:
                                break;
                        }
                    }
                }
            }
            catch { }
            
            // The empty catch returns whatever zones were read before any failure. If the path
            // cannot be mapped or the file is missing or malformed, that is often an empty list,
            // and the edit form then offers no widget choices.
            return list;
        }

        /// <summary>
        /// Prepare content record search model
        /// </summary>
        /// <param name="searchModel">ContentRecord search model</param>
        /// <param name="contentRecord">ContentRecord</param>
        protected virtual void PrepareContentRecordSearchModel(ContentRecordSearchModel searchModel, ContentRecord contentRecord)
        {
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));

            if (contentRecord == null)
                throw new ArgumentNullException(nameof(contentRecord));

            // Stores the block's Id in the nested search model before the page size is set. The
            // null checks above mean this runs only for an existing record.
            searchModel.ContentId = contentRecord.Id;
            //prepare page parameters
            searchModel.SetGridPageSize();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prepare ContentRecord search model
        /// </summary>
        /// <param name="searchModel">ContentRecord search model</param>
        /// <returns>ContentRecord search model</returns>
        public virtual Task<ContentRecordSearchModel> PrepareContentRecordSearchModelAsync(ContentRecordSearchModel searchModel)
        {
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));

            //prepare page parameters
            searchModel.SetGridPageSize();

            // Nothing is awaited here, so the prepared model is wrapped in a completed task.
            return Task.FromResult(searchModel);
        }

        /// <summary>
        /// Prepare paged ContentRecord list model
        /// </summary>
        /// <param name="searchModel">ContentRecord search model</param>
        /// <returns>ContentRecord list model</returns>
        public virtual async Task<ContentRecordListModel> PrepareContentRecordListModelAsync(ContentRecordSearchModel searchModel)
        {
            // After this check, the service gets the title filter, zero for the product, category
            // and manufacturer arguments, and Page - 1 as the page index. Grid page 1 becomes
            // index 0. Each returned entity is then mapped to a row model through the AutoMapper
            // ToModel extension.
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));
            //get ContentRecord
            var contentRecords = await _contentManagerService.GetAllContentsAsync(searchModel.SearchContentTitle, 0, 0, 0, searchModel.Page - 1, searchModel.PageSize);

            //prepare list model
            var model = new ContentRecordListModel().PrepareToGrid(searchModel, contentRecords, () =>
            {
                return contentRecords.Select(x => x.ToModel<ContentRecordModel>());
            });

            return model;
        }

        /// <summary>
        /// Prepare ContentRecord model
        /// </summary>
        /// <param name="model">ContentRecord model</param>
        /// <param name="contentRecord">ContentRecord</param>
        /// <param name="excludeProperties">Whether to exclude populating of some properties of model</param>
        /// <returns>ContentRecord model</returns>
        public virtual async Task<ContentRecordModel> PrepareContentRecordModelAsync(ContentRecordModel model, ContentRecord contentRecord, bool excludeProperties)
        {
            // When no model is passed in, one is mapped from the entity, or a blank one is made
            // for a new record. A model that is passed in is reused as is, and only the properties
            // below are filled on it.
            if (model == null)
            {
                model = contentRecord == null ? new ContentRecordModel() : contentRecord.ToModel<ContentRecordModel>();
            }

            // With excludeProperties true, the method returns at once. The nested search model,
            // locales, customer roles, stores and all choice lists are then left as they were.
            if (!excludeProperties)
            {
                //define localized model configuration action
                Func<ContentRecordLocalizedModel, int, Task> localizedModelConfiguration = null;

                // For a new record (contentRecord null), no nested search model is prepared and
                // the configuration action stays null. Locale entries are still created for each
                // language, but without a Body.
                if (contentRecord != null)
                {
                    //prepare nested search model
                    PrepareContentRecordSearchModel(model.ContentRecordSearchModel, contentRecord);

                    localizedModelConfiguration = async (locale, languageId) =>
                    {
                        // The two false flags turn off returning the default value and the
                        // two-published-languages check. A language without its own translation
                        // then stays empty instead of showing the base Body.
                        locale.Body = await _localizationService.GetLocalizedAsync(contentRecord, entity => entity.Body, languageId, false, false);
                    };
                }

                //prepare localized models
                model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);

                //prepare model customer roles
                await _aclSupportedModelFactory.PrepareModelCustomerRolesAsync(model, contentRecord, excludeProperties); 

                //prepare model stores
                await _storeMappingSupportedModelFactory.PrepareModelStoresAsync(model, contentRecord, excludeProperties);

                // Each zone name is used as both the Text and the Value of its choice.
                foreach (var widgetZone in GetWidgetZones())
                {
                    model.AvailableWidgets.Add(new SelectListItem { Text = widgetZone, Value = widgetZone });
                }
                // Hidden categories are included. Passing the full list to
                // GetFormattedBreadCrumbAsync builds each category's parent path from that same
                // list, so the choice text reads like a parent > child path.
                var categories = await _categoryService.GetAllCategoriesAsync(showHidden: true);
                    model.NumberOfAvailableCategories = categories.Count;
                    foreach (var category in categories)
                    {
                        model.AvailableCategories.Add(new SelectListItem
                        {
                            Value = category.Id.ToString(),
                            Text = await _categoryService.GetFormattedBreadCrumbAsync(category, categories)
                        });
                    }
                // Page index 0 with a page size of int.MaxValue puts every manufacturer, hidden
                // ones included, into a single page.
                var manufacturers = await _manufacturerService.GetAllManufacturersAsync(pageIndex: 0, pageSize: int.MaxValue, showHidden: true);
                    model.NumberOfAvailableManufacturers = manufacturers.Count;
                    foreach (var manufacturer in manufacturers)
                        model.AvailableManufacturers.Add(new SelectListItem { Value = manufacturer.Id.ToString(), Text = manufacturer.Name });

            }

            return model;
        }
        
        // Products Linked Tab
        public virtual async Task<ContentProductListModel> PrepareContentProductListModelAsync(ContentProductSearchModel searchModel)
        {
            // Here the service does the paging itself. For example, Page 2 with PageSize 10 asks
            // for page index 1, which holds rows 11 to 20.
            var contentProducts = await _contentManagerService.GetContentProductsByContentIdAsync(
            contentId: searchModel.ContentId,

            pageIndex: searchModel.Page - 1,
            pageSize: searchModel.PageSize);

            // PrepareToGridAsync awaits the async projection, which makes one product lookup per
            // row on the current page.
            var contentProductListModel = await new ContentProductListModel().PrepareToGridAsync(searchModel, contentProducts, () =>
            {
                return contentProducts.SelectAwait(async x =>
                {
                    //fill in model values from the entity
                    var product = await _productService.GetProductByIdAsync(x.ProductId);
                    string productName;
                    bool published;
                    // A link whose product is no longer found is still listed. It shows the fixed
                    // placeholder name and Published false, so the admin can see it and remove it.
                    if (product != null)
                    {
                        productName = product.Name;
                        published = product.Published;
                    }
                    else
                    {
                        productName = "Deleted product from Database";
                        published = false;
                    }
                    var contentProductModel = new ContentProductModel
                    {
                        Id = x.Id,
                        ContentId = x.ContentId,
                        ProductId = x.ProductId,
                        ProductName = productName,
                        Published = published
                    };
                    return contentProductModel;
                });
            });
            return contentProductListModel;
        }
        
        // Categories Linked Tab
        public virtual async Task<ContentCategoryListModel> PrepareContentCategoryListModelAsync(ContentCategorySearchModel searchModel)
        {
            // Unlike the product tab, all of the block's category links are loaded first.
            // ToPagedList then cuts out the requested page in memory, using the search model's
            // Page and PageSize.
            var categories = await _contentManagerService.GetContentCategoriesByContentIdAsync(contentId: searchModel.ContentId);
            var contentCategories = categories.ToPagedList(searchModel);

            var contentCategoryListModel = await new ContentCategoryListModel().PrepareToGridAsync(searchModel, contentCategories, () =>
            {
                return contentCategories.SelectAwait(async x =>
                {
                    //fill in model values from the entity
                    var category = await _categoryService.GetCategoryByIdAsync(x.CategoryId);
                    string name;
                    bool published;
                    if (category != null)
                    {
                        // The breadcrumb shows the category with its parent path, matching how
                        // categories appear in the edit form's choice list.
                        name = await _categoryService.GetFormattedBreadCrumbAsync(category);
                        published = category.Published;
                    }
                    else
                    {
                        name = "Deleted category from Database";
                        published = false;
                    }
                    // ForSubCategory is copied directly from the link record. Every other field
                    // comes from the link or from the lookup above.
                    return new ContentCategoryModel
                    {
                        Id = x.Id,
                        ContentId = x.ContentId,
                        CategoryId = x.CategoryId,
                        Category = name,
                        Published = published,
                        ForSubCategory = x.ForSubCategory
                    };
                });
            });
            return contentCategoryListModel;
        }
        
        // Manufacturers Linked Tab
        public virtual async Task<ContentManufacturerListModel> PrepareContentManufacturerListModelAsync(ContentManufacturerSearchModel searchModel)
        {
            // Like the category tab, this loads every manufacturer link for the block and pages it
            // in memory.
            var manufacturers = await _contentManagerService.GetContentManufacturersByContentIdAsync(contentId: searchModel.ContentId);
            var contentManufacturers = manufacturers.ToPagedList(searchModel);

            var contentManufacturerListModel = await new ContentManufacturerListModel().PrepareToGridAsync(searchModel, contentManufacturers, () =>
            {
                return contentManufacturers.SelectAwait(async x =>
                {
                    //fill in model values from the entity
                    var manufacturer = await _manufacturerService.GetManufacturerByIdAsync(x.ManufacturerId);
                    string manufacturerName;
                    bool published;
                    if (manufacturer != null)
                    {
                        manufacturerName = manufacturer.Name;
                        published = manufacturer.Published;
                    }
                    else
                    {
                        // A missing manufacturer gets placeholder text and Published false, and
                        // its row is still shown.
                        manufacturerName = "Deleted manufacturer from Database";
                        published = false;
                    }
                    var contentManufacturerModel = new ContentManufacturerModel
                    {
                        Id = x.Id,
                        ContentId = x.ContentId,
                        ManufacturerId = x.ManufacturerId,
                        Manufacturer = manufacturerName,
                        Published = published
                    };
                    return contentManufacturerModel;
                });
            });
            return contentManufacturerListModel;
        }
        
        
        // Slugs Tab
        public virtual async Task<ContentSlugListModel> PrepareContentSlugListModelAsync(ContentSlugSearchModel searchModel)
        {
            var slugs = await _contentManagerService.GetContentSlugsByContentIdAsync(contentId: searchModel.ContentId);
            // Slugs are paged in memory as well, since the service returns all of the block's
            // slugs.
            var contentSlugs = slugs.ToPagedList(searchModel);

            // Slug rows need no lookups, so the synchronous PrepareToGrid and a plain Select are
            // enough.
            var contentSlugListModel = new ContentSlugListModel().PrepareToGrid(searchModel, contentSlugs, () =>
            {
                return contentSlugs.Select(x =>
                {
                    //fill in model values from the entity
                    var contentSlugModel = new ContentSlugModel
                    {
                        Id = x.Id,
                        ContentId = x.ContentId,
                        Slug = x.Slug
                    };
                    return contentSlugModel;
                });
            });
            return contentSlugListModel;
        }
        
        #endregion

        #region Method

        /// <summary>
        /// Prepare ContentRecord search model
        /// </summary>
        /// <param name="searchModel">ContentRecord search model</param>
        /// <returns>ContentRecord search model</returns>
        public virtual Task<TabContentSearchModel> PrepareTabContentSearchModelAsync(TabContentSearchModel searchModel)
        {
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));

            //prepare page parameters
            searchModel.SetGridPageSize();

            // Same preparation as the block search model, applied to the search model of a catalog
            // entity's tab.
            return Task.FromResult(searchModel);
        }
        
        /// <summary>
        /// Prepare paged ContentRecord list model
        /// </summary>
        /// <param name="searchModel">ContentRecord search model</param>
        /// <returns>ContentRecord list model</returns>
        public virtual async Task<ContentRecordListModel> PrepareContentRecordListModelAsync(TabContentSearchModel searchModel)
        {
            // This overload lists the content blocks linked to one product, category or
            // manufacturer, named by EntityGroup and EntityId.
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));
            
            var productId = 0;
            var categoryId = 0;
            var manufacturerId = 0;
            // EntityGroup is compared without regard to case, so "Product" and "PRODUCT" both
            // match. Only the matching id receives EntityId; for example, group "Category" with
            // EntityId 12 gives product 0, category 12 and manufacturer 0.
            if (searchModel.EntityGroup.Equals("product", StringComparison.InvariantCultureIgnoreCase))
                productId = searchModel.EntityId;

            if (searchModel.EntityGroup.Equals("category", StringComparison.InvariantCultureIgnoreCase))
                categoryId = searchModel.EntityId;

            if (searchModel.EntityGroup.Equals("manufacturer", StringComparison.InvariantCultureIgnoreCase))
                manufacturerId = searchModel.EntityId;

            // An unrecognised group, or an EntityId of 0, leaves all three ids at zero. The method
            // then returns an empty list model without querying, so this path never sends the
            // all-zero combination that the title-based overload passes.
            if (productId == 0 && categoryId == 0 && manufacturerId == 0)
                return new ContentRecordListModel();

            //get ContentRecord
            var contentRecords = await _contentManagerService.GetAllContentsAsync(
                null,
                productId,
                categoryId,
                manufacturerId,
                searchModel.Page - 1,
                searchModel.PageSize);

            //prepare list model
            var model = new ContentRecordListModel().PrepareToGrid(searchModel, contentRecords, () =>
            {
                // The title filter is null for this query, and rows are mapped the same way as in
                // the title-based overload.
                return contentRecords.Select(x => x.ToModel<ContentRecordModel>());
            });

            return model;
        }

        #endregion
    }
}
