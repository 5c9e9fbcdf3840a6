using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using MelveVo.Plugin.Misc.ContentManager.Models.Admin;

namespace MelveVo.Plugin.Misc.ContentManager.Factories.Admin
{
    /// <summary>
    /// Represents the content manager admin model factory
    /// </summary>
    public interface IContentManagerModelFactory
    {
        /// <summary>
        /// Prepare content record search model
        /// </summary>
        /// <param name="searchModel">Content record search model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the content record search model
        /// </returns>
        Task<ContentRecordSearchModel> PrepareContentRecordSearchModelAsync(ContentRecordSearchModel searchModel);

        /// <summary>
        /// Prepare paged content record list model
        /// </summary>
        /// <param name="searchModel">Content record search model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the content record list model
        /// </returns>
        Task<ContentRecordListModel> PrepareContentRecordListModelAsync(ContentRecordSearchModel searchModel);

        /// <summary>
        /// Prepare content record model
        /// </summary>
        /// <param name="model">Content record model</param>
        /// <param name="contentRecord">Content record</param>
        /// <param name="excludeProperties">Whether to exclude populating of some properties of model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the content record model
        /// </returns>
        Task<ContentRecordModel> PrepareContentRecordModelAsync(ContentRecordModel model,
            ContentRecord contentRecord, bool excludeProperties);

        /// <summary>
        /// Prepare paged content product list model
        /// </summary>
        /// <param name="searchModel">Content product search model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the content product list model
        /// </returns>
        Task<ContentProductListModel> PrepareContentProductListModelAsync(ContentProductSearchModel searchModel);

        /// <summary>
        /// Prepare paged content category list model
        /// </summary>
        /// <param name="searchModel">Content category search model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the content category list model
        /// </returns>
        Task<ContentCategoryListModel> PrepareContentCategoryListModelAsync(ContentCategorySearchModel searchModel);

        /// <summary>
        /// Prepare paged content manufacturer list model
        /// </summary>
        /// <param name="searchModel">Content manufacturer search model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the content manufacturer list model
        /// </returns>
        Task<ContentManufacturerListModel> PrepareContentManufacturerListModelAsync(ContentManufacturerSearchModel searchModel);

        /// <summary>
        /// Prepare paged content slug list model
        /// </summary>
        /// <param name="searchModel">Content slug search model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the content slug list model
        /// </returns>
        Task<ContentSlugListModel> PrepareContentSlugListModelAsync(ContentSlugSearchModel searchModel);

        /// <summary>
        /// Prepare content tab search model
        /// </summary>
        /// <param name="searchModel">Content tab search model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the content tab search model
        /// </returns>
        Task<TabContentSearchModel> PrepareTabContentSearchModelAsync(TabContentSearchModel searchModel);

        /// <summary>
        /// Prepare paged content record list model for a content tab
        /// </summary>
        /// <param name="searchModel">Content tab search model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the content record list model
        /// </returns>
        Task<ContentRecordListModel> PrepareContentRecordListModelAsync(TabContentSearchModel searchModel);

    }
}
