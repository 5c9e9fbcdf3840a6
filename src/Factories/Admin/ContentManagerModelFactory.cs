/*
 * Builds the admin grid models for content records. One method sets the grid page size on a search
 * model. The other reads one page of records from the content manager service and maps each record
 * to a grid row model. The list method expects the search model's Page and PageSize to be already
 * filled, normally by the grid request after the search model has been prepared.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using MelveVo.Plugin.Misc.ContentManager.Models.Admin;
using MelveVo.Plugin.Misc.ContentManager.Services;
using Nop.Core;
using Nop.Services.Catalog;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.ExportImport;
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Framework.Models.Extensions;

namespace MelveVo.Plugin.Misc.ContentManager.Factories.Admin
{
    /// <summary>
    /// Represents the content manager admin model factory
    /// </summary>
    public partial class ContentManagerModelFactory : IContentManagerModelFactory
    {
        #region Fields

        private readonly ILocalizationService _localizationService;
        private readonly ISettingService _settingService;
        private readonly IWorkContext _workContext;
        private readonly IContentManagerService _contentmanagerService;
        #endregion

        #region Ctor

        public ContentManagerModelFactory(ILocalizationService localizationService,
            ISettingService settingService,
            IWorkContext workContext,
            IContentManagerService contentmanagerService)
        {
            _localizationService = localizationService;
            _settingService = settingService;
            _workContext = workContext;
            _contentmanagerService = contentmanagerService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prepare content record search model
        /// </summary>
        /// <param name="searchModel">Content record search model</param>
        /// <returns>Content record search model</returns>
        public virtual async Task<ContentRecordSearchModel> PrepareContentRecordContentRecordSearchModelAsync(ContentRecordSearchModel searchModel)
        {
            // A null search model is rejected before SetGridPageSize is called on it.
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));

            //contentrecords
            searchModel.SetGridPageSize();
            // Task.FromResult wraps the model that is already prepared, so this method finishes
            // synchronously even though its signature is async.
            return await Task.FromResult(searchModel);
        }

        /// <summary>
        /// Prepare paged content record list model
        /// </summary>
        /// <param name="searchModel">Content record search model</param>
        /// <returns>Content record list model</returns>
        public virtual async Task<ContentRecordListModel> PrepareContentRecordListModelAsync(ContentRecordSearchModel searchModel)
        {
            // The same null check guards the list path, which reads Page and PageSize from the
            // model.
            if (searchModel == null)
                throw new ArgumentNullException(nameof(searchModel));

            // Grid pages count from one while the service takes a zero-based index, for example
            // Page 3 with PageSize 15 asks for index 2, which is records 31 to 45 in the service's
            // order of customer role descending, then name.
            var contentRecords = await _contentmanagerService.GetContentRecordsAsync(pageIndex: searchModel.Page - 1, pageSize: searchModel.PageSize);
            //contentrecords mapping

            return new ContentRecordListModel().PrepareToGrid(searchModel, contentRecords, () =>
            {
                // PrepareToGrid takes the paged list for its paging figures and calls this
                // delegate to produce the rows for the current page only.
                return contentRecords.Select(record =>
                {
                    // ToModel depends on a mapping from ContentRecord to ContentRecordModel being
                    // registered, and no fields are set after mapping.
                    var model = record.ToModel<ContentRecordModel>();

                    return model;
                });
            });
        }

        #endregion
    }
}
