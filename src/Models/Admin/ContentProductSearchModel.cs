/*
 * Query for product links, where ContentId picks the content record whose links are listed.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin;

public record ContentProductSearchModel : BaseSearchModel
{
    public int ContentId { get; set; }
}
