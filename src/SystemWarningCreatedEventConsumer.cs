/*
 * Adds a warning-level entry to the admin system warnings whenever that list is raised as an
 * event. The text comes from the injected plugin object's licence message and is prefixed with the
 * system name. Nothing is added when that message is null or empty.
 */
using System.Threading.Tasks;
using Nop.Services.Events;
using Nop.Web.Areas.Admin.Models.Common;

namespace MelveVo.Plugin.Misc.ContentManager
{
    /// <summary>
    /// System warning consumer
    /// </summary>
    public class SystemWarningCreatedEventConsumer : IConsumer<SystemWarningCreatedEvent>
    {
        private readonly TestDataPlugin _vsn;

        public SystemWarningCreatedEventConsumer(TestDataPlugin vsn)
        {
            _vsn = vsn;
        }

        public async Task HandleEventAsync(SystemWarningCreatedEvent eventMessage)
        {
            string warning = await _vsn.GetMessageAboutLicenceAsync();

            if (string.IsNullOrEmpty(warning))
                return;
            // DontEncode is true, so the combined text is used without HTML encoding.
            eventMessage.SystemWarnings.Add(new SystemWarningModel
            {
                Level = SystemWarningLevel.Warning,
                Text = $"{PluginLog.SystemName}. {warning}",
                DontEncode = true
            });
        }
    }
}
