/*
 * Extension lookups over in-memory lists of content links to a product, category, manufacturer or
 * page slug. Each does a linear scan and returns the first entry whose linked item and content ID
 * both match, or null when none does. Duplicate links after the first are never returned.
 */
using MelveVo.Plugin.Misc.ContentManager.Domain;
using System;
using System.Collections.Generic;

namespace MelveVo.Plugin.Misc.ContentManager.Services
{
    /// <summary>
    /// Extensions
    /// </summary>
    public static class ContentManagerExtensions
    {
        /// <summary>
        /// Find content products
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="productId">Product ID</param>
        /// <param name="contentId">Content ID</param>
        /// <returns>Result</returns>
        public static ContentProduct? FindProductContent(this IList<ContentProduct> source, int productId, int contentId)
        {
            // Both IDs must match. A link for the same product that belongs to another content
            // record is skipped.
            foreach (var content in source)
                if ((content.ProductId == productId) && (content.ContentId == contentId))
                    return content;

            return null;
        }

        /// <summary>
        /// Find content category
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="categoryId">Category ID</param>
        /// <param name="contentId">Content ID</param>
        /// <returns>Result</returns>
        public static ContentCategory? FindCategoryContent(this IList<ContentCategory> source, int categoryId, int contentId)
        {
            // Same rule as the product lookup, applied to category ID and content ID.
            foreach (var content in source)
                if ((content.CategoryId == categoryId) && (content.ContentId == contentId))
                    return content;

            return null;
        }

        /// <summary>
        /// Find content manufacturer
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="manufacturerId">Manufacturer ID</param>
        /// <param name="contentId">Content ID</param>
        /// <returns>Result</returns>
        public static ContentManufacturer? FindManufacturerContent(this IList<ContentManufacturer> source, int manufacturerId, int contentId)
        {
            // Same rule again, applied to manufacturer ID and content ID.
            foreach (var content in source)
                if ((content.ManufacturerId == manufacturerId) && (content.ContentId == contentId))
                    return content;

            return null;
        }

        /// <summary>
        /// Find content SE name
        /// </summary>
        /// <param name="source">Source</param>
        /// <param name="slug">SE name</param>
        /// <param name="contentId">Content ID</param>
        /// <returns>Result</returns>
        public static ContentSlug? FindContentSlug(this IList<ContentSlug> source, string slug, int contentId)
        {
            // A null, empty or whitespace slug returns null at once and never matches a stored
            // entry.
            if (string.IsNullOrWhiteSpace(slug))
                return null;

            // The slug is compared without regard to case, using the invariant culture, so "Shoes"
            // matches "shoes". The content ID must still match exactly.
            foreach (var currentslug in source)
                if (currentslug.Slug.Equals(slug, StringComparison.InvariantCultureIgnoreCase) && (currentslug.ContentId == contentId))
                    return currentslug;

            return null;
        }
    }
}
