/*
 * Filter for the paged content list: a title text and a content id, with paging fields inherited
 * from BaseSearchModel.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin
{
    public partial record ContentRecordSearchModel : BaseSearchModel
    {
        #region Properties

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Misc.ContentManager.List.SearchContentTitle")]
        public string SearchContentTitle { get; set; }
        public int ContentId { get; set; }

        #endregion
    }

}
