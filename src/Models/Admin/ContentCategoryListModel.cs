/*
 * Paged grid result that holds one page of content-to-category link rows.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin;

public record ContentCategoryListModel : BasePagedListModel<ContentCategoryModel>
{
}
