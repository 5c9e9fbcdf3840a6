/*
 * Paged grid result that holds one page of content-to-product link rows.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin;

public record ContentProductListModel : BasePagedListModel<ContentProductModel>
{
}
