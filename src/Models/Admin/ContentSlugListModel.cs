/*
 * Paged list of slug models sent to the admin grid.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin
{
    public record ContentSlugListModel:BasePagedListModel<ContentSlugModel>
    {
    }
}
