/*
 * Keeps shop content records and their link rows to products, categories, manufacturers and slugs,
 * working straight against five nopCommerce repositories and holding no other state. The paged
 * listing builds a single LINQ query. It applies an optional title match, then one existence check
 * per nonzero link id, orders the result by DisplayOrder and Id, and fetches one page. The other
 * methods are thin pass-throughs. Getters treat id 0 as nothing and return null or an empty list
 * without querying, and writers throw ArgumentNullException on null before delegating. Deleting a
 * record removes its link rows through the tables' cascading foreign keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Data;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Stores;
using Nop.Core.Caching;
using Nop.Services;

namespace MelveVo.Plugin.Misc.ContentManager.Services
{
    /// <summary>
    /// ContentRecord Custom service
    /// </summary>
    public partial class ContentManagerService : IContentManagerService
    {
        #region Fields
        /// <summary>
        /// Repository for the content records themselves; each link table below points back to a
        /// record through its ContentId column.
        /// </summary>
        private readonly IRepository<ContentRecord> _contentRecordRepository;
        /// <summary>
        /// Link-row repositories, one per target kind; every by-content lookup in this service
        /// filters one of these on ContentId.
        /// </summary>
        private readonly IRepository<ContentProduct> _contentProductRepository;
        private readonly IRepository<ContentCategory> _contentCategoryRepository;
        private readonly IRepository<ContentManufacturer> _contentManufacturerRepository;
        private readonly IRepository<ContentSlug> _contentSlugRepository;

        #endregion


        #region Ctor
        /// <summary>
        /// All five repositories come from the container, and the constructor only stores them.
        /// </summary>
        public ContentManagerService(
            IRepository<ContentRecord> contentRecordRepository,
            IRepository<ContentProduct> contentProductRepository,
            IRepository<ContentCategory> contentCategoryRepository,
            IRepository<ContentManufacturer> contentManufacturerRepository,
            IRepository<ContentSlug> contentSlugRepository
            )
        {
            _contentRecordRepository = contentRecordRepository;
            _contentProductRepository = contentProductRepository;
            _contentCategoryRepository = contentCategoryRepository;
            _contentManufacturerRepository = contentManufacturerRepository;
            _contentSlugRepository = contentSlugRepository;
        }

        #endregion

        /// <summary>
        /// Gets all contentrecords
        /// </summary>
        /// <param name="contentTitle">content title</param>
        /// <param name="productId">product Id to filter by</param>
        /// <param name="categoryId">category Id to filter by</param>
        /// <param name="manufacturerId">Manufacturer Id to filter by</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <returns>ContentRecords</returns>
        public virtual async Task<IPagedList<ContentRecord>> GetAllContentsAsync(string contentTitle = "", int productId = 0, int categoryId = 0, int manufacturerId = 0, int pageIndex = 0, int pageSize = int.MaxValue - 1)
        {
            // A caller passing int.MaxValue to mean everything is brought down to the same value
            // as the default, so both spellings page identically.
            if (pageSize == int.MaxValue)
            {
                pageSize = int.MaxValue - 1;
            }

            // Table is a query that has not run yet, so each filter below adds to the SQL, and
            // nothing reaches the database until the paging call.
            var contents = _contentRecordRepository.Table;
            // Null, empty or whitespace-only titles skip the filter. Otherwise Contains keeps
            // records whose Title holds the text anywhere, e.g. "sale" matches "Summer sale".
            if (!string.IsNullOrWhiteSpace(contentTitle))
                contents = contents.Where(c => c.Title.Contains(contentTitle));

            // Link filters apply only for ids above zero, so 0 or a negative id means no filter of
            // that kind. Set filters combine with AND, e.g. productId 5 and categoryId 3 keep only
            // records linked to both.
            if (productId > 0)
            {
                var contentProductQuery = _contentProductRepository.Table.Where(pm => pm.ProductId == productId);
                // Any becomes an existence check rather than a join, so a record linked twice to
                // the same product still appears once in the list.
                contents = contents.Where(p =>contentProductQuery.Any(pm => pm.ContentId == p.Id));
            }

            if (categoryId > 0)
            {
                var contentCategoryQuery = _contentCategoryRepository.Table.Where(pm => pm.CategoryId == categoryId);
                // Same existence pattern against the category link rows, added on top of any
                // product condition already in the query.
                contents = contents.Where(p => contentCategoryQuery.Any(pm => pm.ContentId == p.Id));
            }

            if (manufacturerId > 0)
            {
                var contentManufacturerQuery = _contentManufacturerRepository.Table.Where(pm => pm.ManufacturerId == manufacturerId);
                // Manufacturer condition, built the same way, so it also never multiplies rows.
                contents = contents.Where(p => contentManufacturerQuery.Any(pm => pm.ContentId == p.Id));
            }
           

            // A fixed order is needed for paging to be repeatable. Id breaks ties between equal
            // DisplayOrder values, so consecutive pages neither overlap nor skip records that
            // share a display order.
            contents = contents.OrderBy(c => c.DisplayOrder).ThenBy(pm=> pm.Id); 


            // Counting and slicing run here on the filtered, ordered query, e.g. pageIndex 2 with
            // pageSize 10 yields the 21st to 30th matching records.
            return await contents.ToPagedListAsync(pageIndex, pageSize);
        }


        /// <summary>
        /// Inserts a content record
        /// </summary>
        /// <param name="content">Content</param>
        public virtual async Task InsertContentAsync(ContentRecord content)
        {
            // Null is rejected before the repository is touched, so nothing is written for it.
            if (content == null)
                throw new ArgumentNullException(nameof(content));

            await _contentRecordRepository.InsertAsync(content);
        }


        /// <summary>
        /// Gets a content record by identifier
        /// </summary>
        /// <param name="contentId">Content identifier</param>
        /// <returns>Content</returns>
        public virtual async Task<ContentRecord> GetContentByIdAsync(int contentId)
        {
            // Id 0 returns null without a database call, while negative ids still go to the
            // repository lookup.
            if (contentId == 0)
                return null;

            // Unlike the link-row getters below, this lookup passes a cache-key function, and that
            // function returns default rather than building a key of its own.
            return await _contentRecordRepository.GetByIdAsync(contentId, cache => default);
        }


        /// <summary>
        /// Updates the content 
        /// </summary>
        /// <param name="content">Content record</param>
        public virtual async Task UpdateContentAsync(ContentRecord content)
        {
            if (content == null)
                throw new ArgumentNullException(nameof(content));

            // The whole entity is written back, so every field the caller holds, changed or not,
            // replaces the stored values.
            await _contentRecordRepository.UpdateAsync(content);
        }


        /// <summary>
        /// Deletes a content record
        /// </summary>
        /// <param name="content">Content record</param>
        public virtual async Task DeleteContentAsync(ContentRecord content)
        {
            if (content == null)
                throw new ArgumentNullException(nameof(content));

            // Only the record row is deleted here; the database's cascading foreign keys remove
            // the product, category, manufacturer and slug rows with its ContentId.
            await _contentRecordRepository.DeleteAsync(content);
        }

        #region Content products

        /// <summary>
        /// Gets content product mapping collection
        /// </summary>
        /// <param name="contentId">Content identifier</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <returns>Content product mapping collection</returns>
        public virtual async Task<IPagedList<ContentProduct>> GetContentProductsByContentIdAsync(int contentId,int pageIndex = 0, int pageSize = int.MaxValue - 1)
        {
            // This getter does not short-circuit contentId 0; that value is sent to the database
            // like any other. No ordering is added, so rows arrive in the order the database
            // returns them, and page boundaries follow that order.
            return await _contentProductRepository.GetAllPagedAsync(query =>{
                query = query.Where(p => p.ContentId == contentId);
                return query;
            }, pageIndex, pageSize);
        }


        /// <summary>
        /// Gets a content product mapping 
        /// </summary>
        /// <param name="productContentId">Content product mapping identifier</param>
        /// <returns>Content product mapping</returns>
        public virtual async Task<ContentProduct> GetContentProductByIdAsync(int productContentId)
        {
            // Same id-0 rule as the record getter, returning null without a lookup.
            if (productContentId == 0)
                return null;

            return await _contentProductRepository.GetByIdAsync(productContentId);
        }


        /// <summary>
        /// Deletes a content product mapping
        /// </summary>
        /// <param name="contentproduct">Content product mapping</param>
        public virtual async Task DeleteContentProductAsync(ContentProduct contentproduct)
        {
            if (contentproduct == null)
                throw new ArgumentNullException(nameof(contentproduct));

            // Removes just this one link, and the content record and the product stay in place.
            await _contentProductRepository.DeleteAsync(contentproduct);
        }


        /// <summary>
        /// Inserts a content product mapping
        /// </summary>
        /// <param name="contentproduct">>Content product mapping</param>
        public virtual async Task InsertContentProductAsync(ContentProduct contentproduct)
        {
            if (contentproduct == null)
                throw new ArgumentNullException(nameof(contentproduct));

            // The link row is stored as given, and this method does not check whether the same
            // ContentId and ProductId pair already exists.
            await _contentProductRepository.InsertAsync(contentproduct);
        }


        /// <summary>
        /// Updates the content product mapping 
        /// </summary>
        /// <param name="contentproduct">Content product mapping</param>
        public virtual async Task UpdateContentProductAsync(ContentProduct contentproduct)
        {
            if (contentproduct == null)
                throw new ArgumentNullException(nameof(contentproduct));

            // Rejects null like the other writers, then saves the entire link row.
            await _contentProductRepository.UpdateAsync(contentproduct);
        }


        #endregion

        #region Content category mapping


        /// <summary>
        /// Gets contentcategory mapping collection
        /// </summary>
        /// <param name="contentId">Content identifier</param>
        /// <returns>Content category mapping collection</returns>
        public virtual async Task<IList<ContentCategory>> GetContentCategoriesByContentIdAsync(int contentId)
        {
            // Id 0 yields a new empty list instead of null, so callers can iterate the result
            // without a null check.
            if (contentId == 0)
                return new List<ContentCategory>();

            // All category links for the record are loaded at once, unpaged and unordered, unlike
            // the product links, which come a page at a time.
            var query = from pc in _contentCategoryRepository.Table
                        where pc.ContentId == contentId 
                        select pc; 
                        

            return await query.ToListAsync();
        }


        /// <summary>
        /// Gets a content category mapping 
        /// </summary>
        /// <param name="contentcategoryId">Content category mapping identifier</param>
        /// <returns>Content catgory mapping</returns>
        public virtual async Task<ContentCategory> GetContentCategoryByIdAsync(int contentcategoryId)
        {
            // Id 0 is treated as no link and returns null.
            if (contentcategoryId == 0)
                return null;

            return await _contentCategoryRepository.GetByIdAsync(contentcategoryId);
        }


        /// <summary>
        /// Deletes a contentcategory mapping
        /// </summary>
        /// <param name="contentcategory">Content category mapping</param>
        public virtual async Task DeleteContentCategoryAsync(ContentCategory contentcategory)
        {
            if (contentcategory == null)
                throw new ArgumentNullException(nameof(contentcategory));

            // Removes only the link, and the category itself is not affected.
            await _contentCategoryRepository.DeleteAsync(contentcategory);
        }


        /// <summary>
        /// Inserts a contentcategory mapping
        /// </summary>
        /// <param name="contentcategory">>Content contentcategory mapping</param>
        public virtual async Task InsertContentCategoryAsync(ContentCategory contentcategory)
        {
            if (contentcategory == null)
                throw new ArgumentNullException(nameof(contentcategory));

            // No duplicate check is made, so inserting the same record and category pair twice
            // stores two rows.
            await _contentCategoryRepository.InsertAsync(contentcategory);
        }


        /// <summary>
        /// Updates the contentcategory mapping 
        /// </summary>
        /// <param name="contentcategory">Content category mapping</param>
        public virtual async Task UpdateContentCategoryAsync(ContentCategory contentcategory)
        {
            if (contentcategory == null)
                throw new ArgumentNullException(nameof(contentcategory));

            // Saves every field of the given link row.
            await _contentCategoryRepository.UpdateAsync(contentcategory);
        }

        #endregion

        #region Content manufacturer mapping

        /// <summary>
        /// Gets content Manufacturer mapping collection
        /// </summary>
        /// <param name="contentId">Content identifier</param>
        /// <returns>Content Manufacturer mapping collection</returns>
        public virtual async Task<IList<ContentManufacturer>> GetContentManufacturersByContentIdAsync(int contentId)
        {
            // Same empty-list rule for id 0 as the category getter.
            if (contentId == 0)
                return new List<ContentManufacturer>();

            // Loads every manufacturer link for the record in one unpaged query, following the
            // category pattern.
            var query = from pc in _contentManufacturerRepository.Table
                        where pc.ContentId == contentId
                        select pc;


            return await query.ToListAsync();
        }


        /// <summary>
        /// Gets a content Manufacturer mapping 
        /// </summary>
        /// <param name="contentManufacturerId">Content Manufacturer mapping identifier</param>
        /// <returns>Content Manufacturer mapping</returns>
        public virtual async Task<ContentManufacturer> GetContentManufacturerByIdAsync(int contentManufacturerId)
        {
            // Id 0 short-circuits to null.
            if (contentManufacturerId == 0)
                return null;

            return await _contentManufacturerRepository.GetByIdAsync(contentManufacturerId);
        }


        /// <summary>
        /// Deletes a content Manufacturer mapping
        /// </summary>
        /// <param name="contentManufacturer">Content Manufacturer mapping</param>
        public virtual async Task DeleteContentManufacturerAsync(ContentManufacturer contentManufacturer)
        {
            if (contentManufacturer == null)
                throw new ArgumentNullException(nameof(contentManufacturer));

            // Deletes the link row only.
            await _contentManufacturerRepository.DeleteAsync(contentManufacturer);
        }


        /// <summary>
        /// Inserts a content Manufacturer mapping
        /// </summary>
        /// <param name="contentManufacturer">>Content Manufacturer mapping</param>
        public virtual async Task InsertContentManufacturerAsync(ContentManufacturer contentManufacturer)
        {
            if (contentManufacturer == null)
                throw new ArgumentNullException(nameof(contentManufacturer));

            // Stored as given, with no duplicate check on the record and manufacturer pair.
            await _contentManufacturerRepository.InsertAsync(contentManufacturer);
        }


        /// <summary>
        /// Updates the content Manufacturer mapping 
        /// </summary>
        /// <param name="contentManufacturer">Content Manufacturer mapping</param>
        public virtual async Task UpdateContentManufacturerAsync(ContentManufacturer contentManufacturer)
        {
            if (contentManufacturer == null)
                throw new ArgumentNullException(nameof(contentManufacturer));

            // Writes back the whole link row.
            await _contentManufacturerRepository.UpdateAsync(contentManufacturer);
        }

        #endregion

        #region Content SlugUrl Mapping

        /// <summary>
        /// Gets contentSlugUrl mapping collection
        /// </summary>
        /// <param name="contentId">Content identifier</param>
        /// <returns>Content SlugUrl mapping collection</returns>
        public virtual async Task<IList<ContentSlug>> GetContentSlugsByContentIdAsync(int contentId)
        {
            // Id 0 gives an empty list, never null.
            if (contentId == 0)
                return new List<ContentSlug>();

            // Every slug row for the record is read in one query with no order, so callers should
            // not rely on which slug comes first.
            var query = from pc in _contentSlugRepository.Table
                        where pc.ContentId == contentId
                        select pc;


            return await query.ToListAsync();
        }


        /// <summary>
        /// Gets a content SlugUrl mapping 
        /// </summary>
        /// <param name="contentSlugId">Content SlugUrl mapping identifier</param>
        /// <returns>Content SlugUrl mapping</returns>
        public virtual async Task<ContentSlug> GetContentSlugByIdAsync(int contentSlugId)
        {
            // Same id-0 rule, returning null without a lookup.
            if (contentSlugId == 0)
                return null;

            return await _contentSlugRepository.GetByIdAsync(contentSlugId);
        }


        /// <summary>
        /// Deletes a content SlugUrl mapping
        /// </summary>
        /// <param name="contentSlug">Content SlugUrl mapping</param>
        public virtual async Task DeleteContentSlugAsync(ContentSlug contentSlug)
        {
            if (contentSlug == null)
                throw new ArgumentNullException(nameof(contentSlug));

            // Removes this one slug row, and the record's other slugs stay in place.
            await _contentSlugRepository.DeleteAsync(contentSlug);
        }


        /// <summary>
        /// Inserts a content SlugUrl mapping
        /// </summary>
        /// <param name="contentSlug">>Content SlugUrl mapping</param>
        public virtual async Task InsertContentSlugAsync(ContentSlug contentSlug)
        {
            if (contentSlug == null)
                throw new ArgumentNullException(nameof(contentSlug));

            // The slug row is inserted as given, and this method checks neither its text nor
            // whether it repeats another row.
            await _contentSlugRepository.InsertAsync(contentSlug);
        }


        /// <summary>
        /// Updates the content SlugUrl mapping 
        /// </summary>
        /// <param name="contentSlug">Content SlugUrl mapping</param>
        public virtual async Task UpdateContentSlugAsync(ContentSlug contentSlug)
        {
            if (contentSlug == null)
                throw new ArgumentNullException(nameof(contentSlug));

            // Saves the full slug row after the null check.
            await _contentSlugRepository.UpdateAsync(contentSlug);
        }

        #endregion
    }

}
