/*
 * Supplies every content record in one unpaged list by calling the content manager service with
 * its default arguments, for callers such as widget zone collection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace MelveVo.Plugin.Misc.ContentManager.Services
{
    public partial class ContentManagerProcessingService : IContentManagerProcessingService
    {
        #region Fields

        private readonly IContentManagerService _contentService;

        #endregion

        #region Ctor

        public ContentManagerProcessingService(IContentManagerService contentService)
        {
            _contentService = contentService;
        }

        #endregion

        #region Utilities
        /// <summary>
        /// The defaults ask for index 0 with page size int.MaxValue and no deleted filter, so
        /// records flagged deleted are returned too.
        /// </summary>
        public virtual async Task<IList<ContentRecord>> GetContentRecordsForCachingAsync()
        {
            var list = (await _contentService.GetContentRecordsAsync());
            return list;
        }
        #endregion

    }
}
