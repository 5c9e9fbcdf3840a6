/*
 * The content service is one partial class; ContentManagerService.2.cs holds its constructor and
 * every member: the paged, filtered listing of content records (GetAllContentsAsync) and the
 * storage of records and their link rows.
 */
namespace MelveVo.Plugin.Misc.ContentManager.Services
{
    /// <summary>
    /// Content service
    /// </summary>
    public partial class ContentManagerService : IContentManagerService
    {
    }
}
