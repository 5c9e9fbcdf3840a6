/*
 * The processing service's interface is one partial interface; IContentManagerProcessingService.2.cs
 * declares its calls, among them the one that returns the records whose zones are gathered.
 */
namespace MelveVo.Plugin.Misc.ContentManager.Services
{
    public partial interface IContentManagerProcessingService
    {
    }
}
