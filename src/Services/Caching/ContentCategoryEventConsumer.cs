/*
 * Clears every cached content lookup when a ContentCategory entity event reaches this consumer, so
 * cached content never keeps a stale category link.
 */
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Services.Caching;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.ContentManager.Services.Caching
{
    public class ContentCategoryEventConsumer : CacheEventConsumer<ContentCategory>
    {
        protected override async Task ClearCacheAsync(ContentCategory entity)
        {
            await RemoveByPrefixAsync(Infrastructure.Cache.ModelCacheEventConsumer.ContentRecord_Pattern_PrefixCacheKey);
        }
    }
}
