/*
 * One admin grid row that links a content record, by ContentId, to a manufacturer, by
 * ManufacturerId, with a publish flag set per link.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin;

public record ContentManufacturerModel : BaseNopEntityModel
{
    public int ManufacturerId { get; set; }

    /// <summary>
    /// Display name of the manufacturer, shown in place of the bare ManufacturerId.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.ContentManufacturer.Fields.ManufacturerName")]
    public string Manufacturer { get; set; }

    public int ContentId { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.Published")]
    public bool Published { get; set; }
}
