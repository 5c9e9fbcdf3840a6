/*
 * Declares the content record query, which takes a zero-based page index, a page size that
 * defaults to all records, and an optional deleted filter that is skipped when null.
 */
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
        Task<IPagedList<ContentRecord>> GetContentRecordsAsync(int pageIndex = 0,
            int pageSize = int.MaxValue,
            bool? includeDeleted = null
        );
    }
}
