/*
 * Carries the admin edit form for one content block. It holds the values an editor sets (dates,
 * title, widget zone, body, publish flag, order, home-page flag, role and store choices) alongside
 * option lists that fill the form's dropdowns. It implements nopCommerce's localized, ACL and
 * store-mapping model interfaces, so per-language text and role and store selections travel in the
 * shapes those helpers use.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin
{
    public partial record ContentRecordModel : BaseNopEntityModel, ILocalizedModel<ContentRecordLocalizedModel>, IAclSupportedModel, IStoreMappingSupportedModel
    {
        #region Ctor
        /// <summary>
        /// Every list and nested model starts empty rather than null, so a new model renders and
        /// binds without null checks; the option lists stay empty until filled elsewhere.
        /// </summary>
        public ContentRecordModel()
        {
            Locales = new List<ContentRecordLocalizedModel>();
            AvailableWidgets = new List<SelectListItem>();
            SelectedCustomerRoleIds = new List<int>();
            AvailableCustomerRoles = new List<SelectListItem>();
            SelectedStoreIds = new List<int>();
            AvailableStores = new List<SelectListItem>();
            ContentRecordSearchModel = new ContentRecordSearchModel();
            AddContentCategory = new ContentCategoryModel();
            AddContentManufacturer = new ContentManufacturerModel();
            AddContentSlugModel = new ContentSlugModel();
            AvailableCategories = new List<SelectListItem>();
            AvailableManufacturers = new List<SelectListItem>();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Nullable, so a block can have no start bound and no end bound.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.DatenStartUtc")]
        [UIHint("DateTimeNullable")]
        public DateTime? DatenStartUtc { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.DatenEndUtc")]
        [UIHint("DateTimeNullable")]
        public DateTime? DatenEndUtc { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.Title")]
        public string Title { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.Widget")]
        public string Widget { get; set; }
        /// <summary>
        /// Holds only the dropdown options; the chosen option's value binds into Widget as a
        /// string.
        /// </summary>
        public IList<SelectListItem> AvailableWidgets { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.Body")]
        public string Body { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Published")]
        public bool Published { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.DisplayOrder")]
        public int DisplayOrder { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.OnlyForHomePage")]
        public bool OnlyForHomePage { get; set; }

        //ACL (customer roles)
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.AclCustomerRoles")]
        [UIHint("MultiSelect")]
        public IList<int> SelectedCustomerRoleIds { get; set; }
        /// <summary>
        /// Options for the multi-select above; only the chosen ids come back, in
        /// SelectedCustomerRoleIds.
        /// </summary>
        public IList<SelectListItem> AvailableCustomerRoles { get; set; }

        //Store mapping
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.LimitedToStores")]
        [UIHint("MultiSelect")]
        public IList<int> SelectedStoreIds { get; set; }
        public IList<SelectListItem> AvailableStores { get; set; }
        /// <summary>
        /// One entry per language, each carrying that language's Body alongside the default Body.
        /// </summary>
        public IList<ContentRecordLocalizedModel> Locales { get; set; }
        /// <summary>
        /// Plain counts that nothing in this model computes; they stay zero unless set elsewhere.
        /// </summary>
        public int NumberOfAvailableCategories { get; set; }
        public int NumberOfAvailableManufacturers { get; set; }
        /// <summary>
        /// Nested models are created empty in the constructor and carried with this record.
        /// </summary>
        public ContentRecordSearchModel ContentRecordSearchModel { get; set; }
        public ContentCategoryModel AddContentCategory { get; set; }
        public ContentManufacturerModel AddContentManufacturer { get; set; }
        public ContentSlugModel AddContentSlugModel { get; set; }
        public IList<SelectListItem> AvailableCategories { get; set; }
        public IList<SelectListItem> AvailableManufacturers { get; set; }

        #endregion
    }

    public partial class ContentRecordLocalizedModel :ILocalizedLocaleModel
    {
        /// <summary>
        /// Identifies which language this entry's Body belongs to.
        /// </summary>
        public int LanguageId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.Body")]
        public string Body { get; set; }
    }
}
