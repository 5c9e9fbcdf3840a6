/*
 * Carries a content block's title and body text, plus the inherited entity Id.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.ContentManager.Models;

public record ContentBlockModel : BaseNopEntityModel
{
    public string Title { get; set; }
    public string Body { get; set; }
}
