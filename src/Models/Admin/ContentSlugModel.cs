/*
 * One URL slug row for the admin slug grid.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin
{
    public record ContentSlugModel:BaseNopEntityModel
    {
        #region Properties

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.ContentSlug.Fields.Slug")]
        public string Slug { get; set; }

        /// <summary>
        /// Links the slug to a content record; ContentSlugSearchModel filters on the same field.
        /// </summary>
        public int ContentId { get; set; }

        #endregion
    }
}
