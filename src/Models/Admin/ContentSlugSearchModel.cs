/*
 * Search filter for the slug grid, narrowing rows to one ContentId.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin
{
    public record ContentSlugSearchModel : BaseSearchModel
    {
        /// <summary>
        /// Get or set ContentId
        /// </summary>
        public int ContentId { get; set; }
    }
}
