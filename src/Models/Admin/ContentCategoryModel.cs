/*
 * One admin grid row that links a content record, by ContentId, to a product category, by
 * CategoryId, with subcategory and publish flags set per link.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin;

public record ContentCategoryModel : BaseNopEntityModel
{
    public int CategoryId { get; set; }

    /// <summary>
    /// Display name of the category, shown in place of the bare CategoryId.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.ContentCategory.Fields.CategoryName")]
    public string Category { get; set; }

    public int ContentId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.ForSubCategory")]
    public bool ForSubCategory { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Published")]
    public bool Published { get; set; }
}
