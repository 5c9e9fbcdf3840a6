/*
 * Clears every cached content lookup when a ContentProduct entity event reaches this consumer, so
 * cached content never keeps a stale product link.
 */
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Services.Caching;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.ContentManager.Services.Caching
{
    public class ContentProductEventConsumer : CacheEventConsumer<ContentProduct>
    {
        protected override async Task ClearCacheAsync(ContentProduct entity)
        {
            await RemoveByPrefixAsync(Infrastructure.Cache.ModelCacheEventConsumer.ContentRecord_Pattern_PrefixCacheKey);
        }
    }
}
