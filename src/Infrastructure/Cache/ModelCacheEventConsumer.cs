/*
 * Holds the cache key templates for content lookups and for resolved theme view paths. Every
 * content key carries one shared prefix, which the event consumers remove in one call, so any
 * change to content or its links clears all cached content at once.
 */
using Nop.Core.Caching;

namespace MelveVo.Plugin.Misc.ContentManager.Infrastructure.Cache
{
    public class ModelCacheEventConsumer
    {
        public const string ContentRecord_Pattern_PrefixCacheKey = "MelveVo.ContentManager.";
        /// <summary>
        /// Has no prefix, so content changes never clear it; it is filled with the theme name and
        /// the view file name.
        /// </summary>
        public static CacheKey THEMES_PATH_CacheKey => new CacheKey("MelveVo.Themes_Path-{0}-{1}");

        /// <summary>
        /// The seven placeholders are filled when the key is prepared, so each combination of
        /// values gets its own cache entry.
        /// </summary>
        public static CacheKey Content_AllContents_CacheKey => new CacheKey("MelveVo.ContentManager.ContentRead.AllContentsByProductid.id-{0}-{1}-{2}-{3}-{4}-{5}-{6}", ContentRecord_Pattern_PrefixCacheKey);
        public static CacheKey Content_AllWidgets_CacheKey => new CacheKey("MelveVo.ContentManager.AllWidget-{0}", ContentRecord_Pattern_PrefixCacheKey);

        public static CacheKey ContentRecords_All_CacheKey => new CacheKey("MelveVo.ContentManager.WidgetZone-{0}-{1}", ContentRecord_Pattern_PrefixCacheKey);
        public static CacheKey ContentSlugs_ContentRecordId_CacheKey => new CacheKey("MelveVo.ContentManager.ContentSlugs-{0}", ContentRecord_Pattern_PrefixCacheKey);
        public static CacheKey ContentProducts_ContentRecordId_CacheKey => new CacheKey("MelveVo.ContentManager.ContentProducts-{0}", ContentRecord_Pattern_PrefixCacheKey);
        public static CacheKey ContentCategories_ContentRecordId_CacheKey => new CacheKey("MelveVo.ContentManager.ContentCategories-{0}", ContentRecord_Pattern_PrefixCacheKey);
        public static CacheKey ContentManufacturers_ContentRecordId_CacheKey => new CacheKey("MelveVo.ContentManager.ContentManufacturer-{0}", ContentRecord_Pattern_PrefixCacheKey);

    }
}
