using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Misc.ContentManager.Models.Admin
{
    public partial record ContentRecordListModel : BasePagedListModel<ContentRecordModel>
    {
    }
}
