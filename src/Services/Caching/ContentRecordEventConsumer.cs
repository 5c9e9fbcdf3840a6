/*
 * Clears all cached content lookups when a ContentRecord entity event arrives, and also
 * nopCommerce's cached widget models, since a record's Widget value decides which zones show
 * content.
 */
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Services.Caching;
using Nop.Web.Infrastructure.Cache;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.ContentManager.Services.Caching
{
    public class ContentRecordEventConsumer : CacheEventConsumer<ContentRecord>
    {
        protected override async Task ClearCacheAsync(ContentRecord entity)
        {
            await RemoveByPrefixAsync(Infrastructure.Cache.ModelCacheEventConsumer.ContentRecord_Pattern_PrefixCacheKey);
            await RemoveByPrefixAsync(NopModelCacheDefaults.WidgetPrefixCacheKey);
        }
    }
}
