/*
 * Search filter for tab content lists, keyed by an entity group name, an entity id and a form id,
 * on top of the base paging fields.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin
{
    public record TabContentSearchModel: BaseSearchModel
    {
        /// <summary>
        /// Get or set EntityGroup
        /// </summary>
        public string EntityGroup { get; set; }

        /// <summary>
        /// Get or set EntityId
        /// </summary>
        public int EntityId { get; set; }

        /// <summary>
        /// Get or set FormId
        /// </summary>
        public string FormId { get; set; }
    }
}
