/*
 * One admin grid row that links a content record, by ContentId, to a product, by ProductId, with a
 * publish flag set per link.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin;

public record ContentProductModel : BaseNopEntityModel
{
    public int ContentId { get; set; }

    public int ProductId { get; set; }

    /// <summary>
    /// Display name of the product, shown in place of the bare ProductId.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.ContentProduct.Fields.ProductName")]
    public string ProductName { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Published")]
    public bool Published { get; set; }
}
