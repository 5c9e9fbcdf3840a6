/*
 * Reads content records from the repository table as a paged list. The deleted flag can optionally
 * filter the results, and the records are sorted by customer role descending, then by name. The
 * admin grid calls it with paging, and the processing service calls it with its defaults to get
 * the whole set.
 */
using System;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Data;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.ContentManager.Services
{
    /// <summary>
    /// Content service
    /// </summary>
    public partial class ContentManagerService : IContentManagerService
    {
        #region Fields

        private readonly IWorkContext _workContext;
        private readonly IRepository<ContentRecord> _contentRecordRepository;
        #endregion

        #region Ctor

        public ContentManagerService(IWorkContext workContext, IRepository<ContentRecord> contentRecordRepository)
        {
            _workContext = workContext;
            _contentRecordRepository = contentRecordRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets content records
        /// </summary>
        /// <returns>Content records</returns>
        public virtual async Task<IPagedList<ContentRecord>> GetContentRecordsAsync(
            int pageIndex = 0,
            int pageSize = int.MaxValue,
            bool? includeDeleted = null
            )
        {
            var query = _contentRecordRepository.Table;

            // A null includeDeleted applies no filter, so live and deleted records both come back,
            // while true returns only deleted records and false only live ones.
            if (includeDeleted != null)
            {
                query = query.Where(d => d.Deleted == (bool)includeDeleted);
            }

            // Ordering comes before paging, so each page is a slice of one fixed ordering, and
            // records that share a role are ordered by name.
            query = query.OrderByDescending(r => r.CustomerRoleID).ThenBy(r => r.Name);
            // With the default pageSize of int.MaxValue, all matching records arrive as a single
            // page.
            var contentitems = await query.ToPagedListAsync(pageIndex, pageSize);
            return contentitems;
        }
        #endregion
    }
}
