/*
 * Clears every cached content lookup when a ContentManufacturer entity event reaches this
 * consumer, so cached content never keeps a stale manufacturer link.
 */
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Services.Caching;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.ContentManager.Services.Caching
{
    public class ContentManufacturerEventConsumer : CacheEventConsumer<ContentManufacturer>
    {
        protected override async Task ClearCacheAsync(ContentManufacturer entity)
        {
            await RemoveByPrefixAsync(Infrastructure.Cache.ModelCacheEventConsumer.ContentRecord_Pattern_PrefixCacheKey);
        }
    }
}
