/*
 * Query for manufacturer links, where ContentId picks the content record whose links are listed.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin;

public record ContentManufacturerSearchModel : BaseSearchModel
{
    public int ContentId { get; set; }
}
