/*
 * Declares the content service's members that the admin controller, the admin model factory and
 * the processing service call: the paged listing of content records and the storage of records
 * and of their product, category, manufacturer and slug links.
 */
using System.Collections.Generic;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Core;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.ContentManager.Services
{
    /// <summary>
    /// Content service interface
    /// </summary>
    public partial interface IContentManagerService
    {
        Task<IPagedList<ContentRecord>> GetAllContentsAsync(string contentTitle = "", int productId = 0, int categoryId = 0, int manufacturerId = 0, int pageIndex = 0, int pageSize = int.MaxValue - 1);
        Task InsertContentAsync(ContentRecord content);
        Task<ContentRecord> GetContentByIdAsync(int contentId);
        Task UpdateContentAsync(ContentRecord content);
        Task DeleteContentAsync(ContentRecord content);

        Task<IPagedList<ContentProduct>> GetContentProductsByContentIdAsync(int contentId, int pageIndex = 0, int pageSize = int.MaxValue - 1);
        Task<ContentProduct> GetContentProductByIdAsync(int productContentId);
        Task DeleteContentProductAsync(ContentProduct contentproduct);
        Task InsertContentProductAsync(ContentProduct contentproduct);
        Task UpdateContentProductAsync(ContentProduct contentproduct);

        Task<IList<ContentCategory>> GetContentCategoriesByContentIdAsync(int contentId);
        Task<ContentCategory> GetContentCategoryByIdAsync(int contentcategoryId);
        Task DeleteContentCategoryAsync(ContentCategory contentcategory);
        Task InsertContentCategoryAsync(ContentCategory contentcategory);
        Task UpdateContentCategoryAsync(ContentCategory contentcategory);

        Task<IList<ContentManufacturer>> GetContentManufacturersByContentIdAsync(int contentId);
        Task<ContentManufacturer> GetContentManufacturerByIdAsync(int contentManufacturerId);
        Task DeleteContentManufacturerAsync(ContentManufacturer contentManufacturer);
        Task InsertContentManufacturerAsync(ContentManufacturer contentManufacturer);
        Task UpdateContentManufacturerAsync(ContentManufacturer contentManufacturer);

        Task<IList<ContentSlug>> GetContentSlugsByContentIdAsync(int contentId);
        Task<ContentSlug> GetContentSlugByIdAsync(int contentSlugId);
        Task DeleteContentSlugAsync(ContentSlug contentSlug);
        Task InsertContentSlugAsync(ContentSlug contentSlug);
        Task UpdateContentSlugAsync(ContentSlug contentSlug);
    }
}
