/*
 * The processing service is one partial class; ContentManagerProcessingService.2.cs holds its
 * constructor and members: the cached, filtered list of content records (also used when widget
 * zones are gathered) and the choice of blocks for one widget zone.
 */
namespace MelveVo.Plugin.Misc.ContentManager.Services
{
    public partial class ContentManagerProcessingService : IContentManagerProcessingService
    {
    }
}
