/*
 * Clears every cached content lookup when a ContentSlug entity event reaches this consumer, so
 * cached content never keeps a stale page-address link.
 */
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Services.Caching;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.ContentManager.Services.Caching
{
    public class ContentSlugEventConsumer : CacheEventConsumer<ContentSlug>
    {
        protected override async Task ClearCacheAsync(ContentSlug entity)
        {
            await RemoveByPrefixAsync(Infrastructure.Cache.ModelCacheEventConsumer.ContentRecord_Pattern_PrefixCacheKey);
        }
    }
}
