/*
 * Part of the admin model factory (the rest, with its constructor, is in
 * ContentManagerModelFactory.cs): a second name for setting the grid page size on a content
 * record search model; callers use PrepareContentRecordSearchModelAsync.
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
using Nop.Web.Areas.Admin.Factories;
using Nop.Web.Framework.Models.Extensions;

namespace MelveVo.Plugin.Misc.ContentManager.Factories.Admin
{
    /// <summary>
    /// Represents the content manager admin model factory
    /// </summary>
    public partial class ContentManagerModelFactory : IContentManagerModelFactory
    {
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

        #endregion
    }
}
