/*
 * Declares the call that returns every content record at once, which is used when widget zones are
 * gathered.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Domain;

namespace MelveVo.Plugin.Misc.ContentManager.Services
{
    public partial interface IContentManagerProcessingService
    {
        Task<IList<ContentRecord>> GetContentRecordsForCachingAsync();
    }
}
