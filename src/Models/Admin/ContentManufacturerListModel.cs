/*
 * Paged grid result that holds one page of content-to-manufacturer link rows.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin;

public record ContentManufacturerListModel : BasePagedListModel<ContentManufacturerModel>
{
}
