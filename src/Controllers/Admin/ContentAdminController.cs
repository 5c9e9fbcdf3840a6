/*
 * Runs the back-office pages and grid endpoints for content blocks and for the links that tie each
 * block to products, categories, manufacturers and page slugs. Every action first checks the
 * ManageSettings permission. Page actions return an access-denied view, while grid and AJAX
 * actions return the data-tables JSON form of it. Create and Edit share one save sequence: write
 * the entity, then its translated bodies, store mappings and role ACL, then save the entity again
 * so the flags set along the way are stored. Link inserts first read the block's existing links
 * and skip a pair that is already there, so repeated posts add nothing. Page renders also show any
 * licence warning returned by the licence helper.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using MelveVo.Plugin.Misc.ContentManager.Factories.Admin;
using MelveVo.Plugin.Misc.ContentManager.Infrastructure;
using MelveVo.Plugin.Misc.ContentManager.Models.Admin;
using MelveVo.Plugin.Misc.ContentManager.Services;

using Microsoft.AspNetCore.Mvc;

using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Web.Areas.Admin.Controllers;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc;
using Nop.Web.Framework.Mvc.ModelBinding;
using Nop.Core.Events;
using Nop.Core;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Localization;
using MelveVo.Plugin.Misc.ContentManager.Logger;
using Nop.Core.Domain.Stores;

namespace MelveVo.Plugin.Misc.ContentManager.Controllers.Admin
{
    /// <summary>
    /// Admin controller whose views live inside the plugin folder, so every view is named by the
    /// full path from GetViewName rather than found by the usual controller and action lookup.
    /// </summary>
    public class ContentAdminController : BaseAdminController
    {
        #region Fields
        private readonly ICategoryModelFactory _categoryModelFactory;
        private readonly IContentManagerModelFactory _contentManagerModelFactory;
        /// <summary>
        /// Plugin settings. The constructor reads showDebugInfo from these settings once.
        /// </summary>
        private readonly ContentSettings _contentsettings;
        /// <summary>
        /// Stores and reads content blocks and all of their link records (products, categories,
        /// manufacturers, slugs).
        /// </summary>
        private readonly IContentManagerService _contentService;
        private readonly ILocalizationService _localizationService;
        private readonly INotificationService _notificationService;
        private readonly ICustomerService _customerService;
        private readonly ICustomerActivityService _customerActivityService;
        private readonly IProductService _productService;
        private readonly IPermissionService _permissionService;
        private readonly IStoreService _storeService;
        private readonly IAclService _aclService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly ILanguageService _languageService;
        private readonly IStoreMappingService _storeMappingService;
        private readonly ILogger _logger;
        /// <summary>
        /// Licence helper. Create asks it for the registration status before adding a block, and
        /// NotifyAboutLicenceAsync asks it for a warning text to show.
        /// </summary>
        private readonly TestDataPlugin _vsn;
        /// <summary>
        /// Copy of the settings flag made in the constructor. LogMessageAsync checks this copy, not
        /// the settings object.
        /// </summary>
        private bool showDebugInfo;
        /// <summary>
        /// Debug logger that LogMessageAsync writes to only when showDebugInfo is true.
        /// </summary>
        private readonly ZENDATRALogger _zendatraLogger;
        #endregion

        #region Ctor
        public ContentAdminController(ICategoryModelFactory categoryModelFactory,
            IContentManagerModelFactory contentManagerModelFactory,
            ContentSettings contentsettings,
            IContentManagerService contentService,
            ILocalizationService localizationService,
            ICustomerService customerService,
            ICustomerActivityService customerActivityService,
            IProductService productService,
            IPermissionService permissionService,
            IStoreService storeService,
            IAclService aclService,
            ILocalizedEntityService localizedEntityService,
            ILanguageService languageService,
            INotificationService notificationService,
            IStoreMappingService storeMappingService,
            ILogger logger,
            TestDataPlugin vsn,
            ZENDATRALogger zendatraLogger
        )
        {
            _categoryModelFactory = categoryModelFactory;
            _contentManagerModelFactory = contentManagerModelFactory;
            _contentsettings = contentsettings;
            _contentService = contentService;
            _localizationService = localizationService;
            _customerService = customerService;
            _customerActivityService = customerActivityService;
            _productService = productService;
            _permissionService = permissionService;
            _storeService = storeService;
            _aclService = aclService;
            _localizedEntityService = localizedEntityService;
            _languageService = languageService;
            _notificationService = notificationService;
            _storeMappingService = storeMappingService;
            _logger = logger;
            _vsn = vsn;
            showDebugInfo = _contentsettings.showDebugInfo;
            _zendatraLogger = zendatraLogger;
        }
        #endregion

        #region Utilites

        /// <summary>
        /// Writes a debug message only when showDebugInfo was true at construction. Otherwise it
        /// completes without doing anything.
        /// </summary>
        private async Task LogMessageAsync(string message)
        {
            if (showDebugInfo)
            {
                await _zendatraLogger.LogMessageAsync(message);
            }
        }

        /// <summary>
        /// Shows an admin error toast. With encode left true, the message is HTML-encoded before
        /// display.
        /// </summary>
        private void ErrorNotification(string message, bool encode = true)
        {
            _notificationService.ErrorNotification(message, encode);
        }
        /// <summary>
        /// Shows an admin success toast. Encoding works as in ErrorNotification.
        /// </summary>
        private void SuccessNotification(string message, bool encode = true)
        {
            _notificationService.SuccessNotification(message, encode);
        }

        /// <summary>
        /// Saves the translated Body of each locale entry against the block for that entry's
        /// language. Only Body is localized here, so Title stays the same in every language. The
        /// block must already have an Id, so Create calls this only after InsertContentAsync. An
        /// empty Locales list saves nothing.
        /// </summary>
        private async Task UpdateLocalesAsync(ContentRecord content, ContentRecordModel model)
        {
            foreach (var localized in model.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(content,
                    x => x.Body,
                    localized.Body,
                    localized.LanguageId);
            }
        }

        /// <summary>
        /// Brings the block's ACL records in line with the roles selected on the form. Example:
        /// existing records for roles {1,3} and selection {1,2} keep role 1, insert role 2 and
        /// delete role 3. SubjectToAcl is set only on the in-memory entity, so the caller must
        /// update the block afterwards. An empty selection clears the flag and removes every
        /// record. Selected ids that match no role returned by the role query are ignored.
        /// </summary>
        private async Task SaveRecordAclAsync(ContentRecord content, ContentRecordModel model)
        {
            content.SubjectToAcl = model.SelectedCustomerRoleIds.Any();

            // Reads the current records once before the loop. Later checks compare against this
            // snapshot, not against rows inserted during the loop.
            var existingAclRecords = await _aclService.GetAclRecordsAsync(content);
            // Passing true includes hidden roles, so records for those roles are also kept or
            // removed to match the selection.
            var allCustomerRoles = await _customerService.GetAllCustomerRolesAsync(true);
            foreach (var customerRole in allCustomerRoles)
            {
                if (model.SelectedCustomerRoleIds.Contains(customerRole.Id))
                {
                    //new role
                    if (existingAclRecords.Count(acl => acl.CustomerRoleId == customerRole.Id) == 0)
                        await _aclService.InsertAclRecordAsync(content, customerRole.Id);
                }
                else
                {
                    //remove role
                    var aclRecordToDelete = existingAclRecords.FirstOrDefault(acl => acl.CustomerRoleId == customerRole.Id);
                    if (aclRecordToDelete != null)
                        await _aclService.DeleteAclRecordAsync(aclRecordToDelete);
                }
            }
        }

        /// <summary>
        /// Brings the block's store mappings in line with the selected stores, with the same add
        /// and remove rules as SaveRecordAclAsync. Example: mapped stores {1,2} and selection {2}
        /// delete the mapping for store 1 and keep store 2. LimitedToStores becomes false when
        /// nothing is selected, and like SubjectToAcl it is stored only by the caller's later
        /// update.
        /// </summary>
        private async Task SaveStoreMappingsAsync(ContentRecord content, ContentRecordModel model)
        {
            content.LimitedToStores = model.SelectedStoreIds.Any();

            var existingStoreMappings = await _storeMappingService.GetStoreMappingsAsync(content);
            var allStores = await _storeService.GetAllStoresAsync();
            foreach (var store in allStores)
            {
                if (model.SelectedStoreIds.Contains(store.Id))
                {
                    //new store
                    if (existingStoreMappings.Count(sm => sm.StoreId == store.Id) == 0)
                        await _storeMappingService.InsertStoreMappingAsync(content, store.Id);
                }
                else
                {
                    //remove store
                    var storeMappingToDelete = existingStoreMappings.FirstOrDefault(sm => sm.StoreId == store.Id);
                    if (storeMappingToDelete != null)
                        await _storeMappingService.DeleteStoreMappingAsync(storeMappingToDelete);
                }
            }
        }

        /// <summary>
        /// Builds an absolute view path inside the plugin. Example: "Edit" becomes
        /// "~/Plugins/MelveVo.ContentManager/Views/ContentAdmin/Edit.cshtml". Renaming the plugin
        /// folder means changing this prefix.
        /// </summary>
        private string GetViewName(string viewname)
        {
            return "~/Plugins/MelveVo.ContentManager/Views/ContentAdmin/" + viewname + ".cshtml";
        }

        /// <summary>
        /// Shows the licence helper's warning as an error toast when there is one. An empty or null
        /// warning shows nothing. Every page render, including the redisplay of a failed form,
        /// calls this so the warning stays visible.
        /// </summary>
        private async Task NotifyAboutLicenceAsync()
        {
            var warning = await _vsn.GetMessageAboutLicenceAsync();

            if (!string.IsNullOrEmpty(warning))
                ErrorNotification(warning);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Renders the block list page with a prepared search model. The grid on that page then
        /// loads its rows through the POST overload.
        /// </summary>
        public async Task<IActionResult> List()
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            var model = await _contentManagerModelFactory.PrepareContentRecordSearchModelAsync(new ContentRecordSearchModel());
            await NotifyAboutLicenceAsync();

            return View(GetViewName("List"), model);
        }

        /// <summary>
        /// Grid data endpoint. Because it answers AJAX, an access failure returns data-tables JSON
        /// rather than a view.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> List(ContentRecordSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var model = await _contentManagerModelFactory.PrepareContentRecordListModelAsync(searchModel);
            return Json(model);
        }
        /// <summary>
        /// Opens an empty create form prepared by the factory, with no existing entity.
        /// </summary>
        public async Task<IActionResult> Create()
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            var model = await _contentManagerModelFactory.PrepareContentRecordModelAsync(null, null, false);
            // Sets the page area preselected for a new block. The admin can change it before
            // saving.
            model.Widget = "productdetails_bottom";
            await NotifyAboutLicenceAsync();
            return View(GetViewName("Create"), model);
        }
        /// <summary>
        /// continueEditing is true when the form was submitted with the button named
        /// "save-continue". In that case the action returns to the new block's edit page instead of
        /// the list.
        /// </summary>
        [HttpPost, ParameterBasedOnFormName("save-continue", "continueEditing")]
        public async Task<IActionResult> Create(ContentRecordModel model, bool continueEditing)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // An invalid model skips the whole save and falls through to the form redisplay below.
            if (ModelState.IsValid)
            {
                //Counting blocks
                var countContents = 0;
                // Only unregistered installs count existing blocks. Registered installs skip that
                // query.
                var isRegisted = await _vsn.GetLicenseStatusAsync() == LicenseStatus.Registered;
                if (!isRegisted)
                    countContents = (await _contentService.GetAllContentsAsync(null, 0, 0, 0, 0, int.MaxValue)).Count();

                // Example: an unregistered install with 4 blocks creates a fifth because 4 < 5.
                // With 5 blocks, the request falls to the limit error and nothing is written.
                if (isRegisted || countContents < 5)
                {
                    // CreatedOnUtc is set on the server after mapping, so the form never supplies
                    // it.
                    var content = model.ToEntity<ContentRecord>();
                    content.CreatedOnUtc = DateTime.UtcNow;
                    //update service
                    await _contentService.InsertContentAsync(content);
                    //update locales
                    await UpdateLocalesAsync(content, model);
                    //update stores
                    await SaveStoreMappingsAsync(content, model);
                    //update ACL
                    await SaveRecordAclAsync(content, model);
                    // Second save. The helpers above set LimitedToStores and SubjectToAcl only in
                    // memory after the first insert, and this update stores them. Without it, new
                    // blocks would keep their initial flag values.
                    await _contentService.UpdateContentAsync(content);
                    // Activity log entry whose localized text has the block title formatted into
                    // its placeholder.
                    await _customerActivityService.InsertActivityAsync("MelveVo.Content.Add",
                        string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.Content.ActivityLog.Add"), content.Title), content);

                    SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Added"));
                    // After insert the entity carries its new Id, which the edit redirect needs.
                    return continueEditing ? RedirectToAction("Edit", new { id = content.Id }) : RedirectToAction("List");
                }
                else
                {
                    // The empty key puts the message in the form's validation summary. The toast
                    // below shows the localized wording of the limit.
                    ModelState.AddModelError(string.Empty, "Limit of unregistered version (5 blocks)");
                    ErrorNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.IsNoRegisted"));
                }
            }
            //If we got this far, something failed, redisplay form
            model = await _contentManagerModelFactory.PrepareContentRecordModelAsync(model, null, false);
            // The redisplayed form goes back through the factory first, so its select lists are
            // filled again and the posted values are kept.
            await NotifyAboutLicenceAsync();
            return View(GetViewName("Create"), model);
        }
        /// <summary>
        /// Opens the edit form. An unknown id redirects to the list without any message.
        /// </summary>
        public async Task<IActionResult> Edit(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            var content = await _contentService.GetContentByIdAsync(id);
            if (content == null)
                return RedirectToAction("List");

            // The entity is mapped to the model first, and the factory then fills the lists and
            // related data using the entity.
            var model = content.ToModel<ContentRecordModel>();
            model = await _contentManagerModelFactory.PrepareContentRecordModelAsync(model, content, false);
            await NotifyAboutLicenceAsync();

            return View(GetViewName("Edit"), model);
        }
        /// <summary>
        /// Same submit-button handling as Create: "save-continue" keeps the admin on this edit
        /// page.
        /// </summary>
        [HttpPost, ParameterBasedOnFormName("save-continue", "continueEditing")]
        public async Task<IActionResult> Edit(ContentRecordModel model, bool continueEditing)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // Loads the block before validation so a failed post can still be redisplayed with its
            // stored data. A stale or unknown id redirects to the list.
            var content = await _contentService.GetContentByIdAsync(model.Id);
            if (content == null)
                return RedirectToAction("List");

            if (ModelState.IsValid)
            {
                // Copies the posted fields onto the loaded entity instead of creating a new one,
                // so unmapped fields such as CreatedOnUtc keep their stored values.
                content = model.ToEntity(content);
                //update service
                await _contentService.UpdateContentAsync(content);
                //update lecales
                await UpdateLocalesAsync(content, model);
                //update stores
                await SaveStoreMappingsAsync(content, model);
                //update ACL
                await SaveRecordAclAsync(content, model);

                // Stores the LimitedToStores and SubjectToAcl values that the mapping helpers just
                // changed in memory, as in Create.
                await _contentService.UpdateContentAsync(content);

                // The log text uses the title after the edit has been applied.
                await _customerActivityService.InsertActivityAsync("MelveVo.Content.Edit",
                        string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.Content.ActivityLog.Edit"), content.Title), content);

                SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Updated"));
                return continueEditing ? RedirectToAction("Edit", new { id = content.Id }) : RedirectToAction("List");
            }
            //If we got this far, something failed, redisplay form
            model = await _contentManagerModelFactory.PrepareContentRecordModelAsync(model, content, false);
            await NotifyAboutLicenceAsync();
            return View(GetViewName("Edit"), model);
        }
        /// <summary>
        /// Deletes the block directly when asked. An unknown id redirects to the list.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Delete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            var content = await _contentService.GetContentByIdAsync(id);
            if (content == null)
                return RedirectToAction("List");

            await _contentService.DeleteContentAsync(content);
            // The activity is logged after deletion using the title still held by the in-memory
            // entity.
            await _customerActivityService.InsertActivityAsync("MelveVo.Content.Delete",
                        string.Format(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.Content.ActivityLog.Delete"), content.Title), content);

            SuccessNotification(await _localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Deleted"));
            return RedirectToAction("List");
        }
        /// <summary>
        /// Grid data for the products linked to a block, built by the factory from the search
        /// model.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ProductList(ContentProductSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var model = await _contentManagerModelFactory.PrepareContentProductListModelAsync(searchModel);

            return Json(model);
        }

        /// <summary>
        /// Removes one product link by its own link id, not by product id. An unknown id throws, so
        /// the grid receives an error response instead of an empty result.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ProductDelete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var productContent = await _contentService.GetContentProductByIdAsync(id);
            if (productContent == null)
                throw new ArgumentException("No product Content mapping found with the specified id");

            await _contentService.DeleteContentProductAsync(productContent);

            // An empty JSON result is enough for the grid to reload its rows.
            return new NullJsonResult();
        }
        /// <summary>
        /// Grid update endpoint for a product link. An unknown link id throws like the delete
        /// endpoint.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ProductUpdate(ContentProductModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var productContent = await _contentService.GetContentProductByIdAsync(model.Id);
            if (productContent == null)
                throw new ArgumentException("No product content mapping found with the specified id");

            await _contentService.UpdateContentProductAsync(productContent);

            return new NullJsonResult();
        }
        /// <summary>
        /// Opens the product picker popup, reusing the standard category product-search model for
        /// its filters.
        /// </summary>
        public async Task<IActionResult> ProductAddPopup(int contentId)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            var model = await _categoryModelFactory.PrepareAddProductToCategorySearchModelAsync(new AddProductToCategorySearchModel());

            return View(GetViewName("ProductAddPopup"), model);
        }

        /// <summary>
        /// Handles the popup post only when the form contains a field named "save". Other posts of
        /// the same form do not reach this action.
        /// </summary>
        [HttpPost]
        [FormValueRequired("save")]
        public async Task<IActionResult> ProductAddPopup(AddProductToCategoryModel model, int contentId)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            // A post with no selection adds nothing but still refreshes the popup.
            if (model.SelectedProductIds != null)
            {
                foreach (var id in model.SelectedProductIds)
                {
                    // Ids that match no product are skipped without any error.
                    var product = await _productService.GetProductByIdAsync(id);
                    if (product != null)
                    {
                        // The block's links are read again for each product, so a link inserted
                        // earlier in this loop is seen. Example: selection {7,7} inserts product 7
                        // once.
                        var productContents = await _contentService.GetContentProductsByContentIdAsync(contentId, 0, int.MaxValue);
                        if (productContents.FindProductContent(id, contentId) == null)
                        {
                            await _contentService.InsertContentProductAsync(new ContentProduct
                            {
                                ContentId = contentId,
                                ProductId = id
                            });
                        }
                    }
                }
            }

            // Flag for the popup view after saving. A fresh empty search model is returned so the
            // popup does not reuse the posted selection.
            ViewBag.RefreshPage = true;
            return View(GetViewName("ProductAddPopup"), new AddProductToCategorySearchModel());
        }

        /// <summary>
        /// Grid data for the categories linked to a block.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CategoryList(ContentCategorySearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var model = await _contentManagerModelFactory.PrepareContentCategoryListModelAsync(searchModel);

            return Json(model);
        }

        /// <summary>
        /// Removes one category link by its link id. An unknown id throws.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CategoryDelete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var categoryContent = await _contentService.GetContentCategoryByIdAsync(id);
            if (categoryContent == null)
                throw new ArgumentException("No category Content mapping found with the specified id");

            await _contentService.DeleteContentCategoryAsync(categoryContent);

            return new NullJsonResult();
        }

        /// <summary>
        /// Only ForSubCategory is copied from the posted row. The content and category of the link
        /// cannot be changed here.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CategoryUpdate(ContentCategoryModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var categoryContent = await _contentService.GetContentCategoryByIdAsync(model.Id);
            if (categoryContent == null)
                throw new ArgumentException("No product Content mapping found with the specified id");

            // ForSubCategory is copied from the posted row onto the stored link before it is
            // saved.
            categoryContent.ForSubCategory = model.ForSubCategory;
            await _contentService.UpdateContentCategoryAsync(categoryContent);

            return new NullJsonResult();
        }
        /// <summary>
        /// Adds a category link with its ForSubCategory choice. No check is made that the block or
        /// category exists.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CategoryInsert(ContentCategoryModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var contentId = model.ContentId;
            var categoryId = model.CategoryId;

            var categoryContents = await _contentService.GetContentCategoriesByContentIdAsync(contentId);
            // When the pair is already linked, nothing is inserted, yet the response below still
            // reports success.
            if (categoryContents.FindCategoryContent(categoryId, model.ContentId) == null)
            {
                var categoryContent = new ContentCategory
                {
                    ContentId = contentId,
                    CategoryId = categoryId,
                    ForSubCategory = model.ForSubCategory
                };
                await _contentService.InsertContentCategoryAsync(categoryContent);
            }

            // The same status is returned whether a link was added or already existed.
            return Json(new { status = true });
        }

        /// <summary>
        /// Grid data for the manufacturers linked to a block.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ManufacturerList(ContentManufacturerSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var model = await _contentManagerModelFactory.PrepareContentManufacturerListModelAsync(searchModel);

            return Json(model);
        }

        /// <summary>
        /// Removes one manufacturer link by its link id. An unknown id throws.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ManufacturerDelete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var manufacturerContent = await _contentService.GetContentManufacturerByIdAsync(id);
            if (manufacturerContent == null)
                throw new ArgumentException("No manufacturer Content mapping found with the specified id");

            await _contentService.DeleteContentManufacturerAsync(manufacturerContent);

            return new NullJsonResult();
        }

        /// <summary>
        /// Grid update endpoint for a manufacturer link. An unknown link id throws.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ManufacturerUpdate(ContentManufacturerModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var manufacturerContent = await _contentService.GetContentManufacturerByIdAsync(model.Id);
            if (manufacturerContent == null)
                throw new ArgumentException("No manufacturer Content mapping found with the specified id");

            await _contentService.UpdateContentManufacturerAsync(manufacturerContent);

            return new NullJsonResult();
        }
        /// <summary>
        /// Adds a manufacturer link when the pair is not yet present, following the same duplicate
        /// rule as CategoryInsert.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ManufacturerInsert(ContentManufacturerModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var contentId = model.ContentId;
            var manufacturerId = model.ManufacturerId;

            var manufacturerContents = await _contentService.GetContentManufacturersByContentIdAsync(contentId);
            // The duplicate check looks only at links already stored for this block, read just
            // above.
            if (manufacturerContents.FindManufacturerContent(manufacturerId, model.ContentId) == null)
            {
                var manufacturerContent = new ContentManufacturer
                {
                    ContentId = contentId,
                    ManufacturerId = manufacturerId
                };
                await _contentService.InsertContentManufacturerAsync(manufacturerContent);
            }

            return Json(new { status = true });
        }

        /// <summary>
        /// Grid data for the page addresses linked to a block.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ContentSlugList(ContentSlugSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var model = await _contentManagerModelFactory.PrepareContentSlugListModelAsync(searchModel);

            return Json(model);
        }

        /// <summary>
        /// Removes one slug link by its link id. An unknown id throws.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ContentSlugDelete(int id)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var contentSlug = await _contentService.GetContentSlugByIdAsync(id);
            if (contentSlug == null)
                throw new ArgumentException("No contentSlug mapping found with the specified id");

            await _contentService.DeleteContentSlugAsync(contentSlug);

            return new NullJsonResult();
        }

        /// <summary>
        /// Only the slug text is replaced on the stored link. Its block does not change.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ContentSlugUpdate(ContentSlugModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var contentSlug = await _contentService.GetContentSlugByIdAsync(model.Id);
            if (contentSlug == null)
                throw new ArgumentException("No contentSlug mapping found with the specified id");

            contentSlug.Slug = model.Slug;
            await _contentService.UpdateContentSlugAsync(contentSlug);

            return new NullJsonResult();
        }
        /// <summary>
        /// Links a page address to a block. Blank or whitespace slugs return an empty result and
        /// store nothing.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ContentSlugInsert(ContentSlugModel model)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            var contentId = model.ContentId;
            var slug = model.Slug;

            if (string.IsNullOrWhiteSpace(slug))
                return new NullJsonResult();

            var contentSlugs = await _contentService.GetContentSlugsByContentIdAsync(contentId);
            // Duplicates are judged by FindContentSlug over this block's slugs, so the same
            // address may still be linked to other blocks.
            if (contentSlugs.FindContentSlug(slug, model.ContentId) == null)
            {
                var contentSlug = new ContentSlug
                {
                    ContentId = contentId,
                    Slug = slug
                };
                await _contentService.InsertContentSlugAsync(contentSlug);
            }

            return Json(new { status = true });
        }

        /// <summary>
        /// Renders the block tab that is embedded in another entity's edit page. A missing group or
        /// an id of 0 returns an empty result, so no tab is drawn.
        /// </summary>
        public async Task<IActionResult> AdminTabStripContent(string entitygroup = "", int entityid = 0)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return AccessDeniedView();

            if (string.IsNullOrWhiteSpace(entitygroup) || entityid == 0)
                return new EmptyResult();

            var model = new TabContentSearchModel
            {
                EntityGroup = entitygroup,
                EntityId = entityid
            };

            model = await _contentManagerModelFactory.PrepareTabContentSearchModelAsync(model);

            // Derives the host form's id from the group. Example: "Product" gives "product-form".
            if (!string.IsNullOrWhiteSpace(model.EntityGroup))
                model.FormId = model.EntityGroup.ToLower() + "-form";

            return View(GetViewName("AdminTabStripContent"), model);
        }
        /// <summary>
        /// Grid data for that tab, listing blocks for the given entity group and id. With either
        /// value missing, it returns an empty result instead of querying.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> AdminTabStripContentList(TabContentSearchModel searchModel)
        {
            if (!await _permissionService.AuthorizeAsync(StandardPermissionProvider.ManageSettings))
                return await AccessDeniedDataTablesJson();

            if (string.IsNullOrWhiteSpace(searchModel.EntityGroup) || searchModel.EntityId == 0)
                return new NullJsonResult();

            var model = await _contentManagerModelFactory.PrepareContentRecordListModelAsync(searchModel);
            return Json(model);
        }

        #endregion
    }
}
