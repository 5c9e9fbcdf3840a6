/*
 * Registers the plugin's content services, admin model factory, TestDataPlugin and ZENDATRALogger
 * in the container with scoped lifetime, so each request gets one shared instance of each.
 */
using MelveVo.Plugin.Misc.ContentManager.Factories.Admin;
using MelveVo.Plugin.Misc.ContentManager.Logger;
using MelveVo.Plugin.Misc.ContentManager.Services;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;

namespace MelveVo.Plugin.Misc.ContentManager
{
    public class ContentsDependencyRegistrar : IDependencyRegistrar
    {
        public virtual void Register(IServiceCollection services, ITypeFinder typeFinder, AppSettings appSettings)
        {
            services.AddScoped<IContentManagerService, ContentManagerService>();
            services.AddScoped<IContentManagerProcessingService, ContentManagerProcessingService>();
            services.AddScoped<IContentManagerModelFactory, ContentManagerModelFactory>();
            services.AddScoped<TestDataPlugin>(); 
            // The logger is created by a factory delegate that passes true to its constructor,
            // instead of being built by the container from its constructor parameters.
            services.AddScoped(_ => new ZENDATRALogger(true));
        }

        /// <summary>
        /// Order places this registrar among the other registrars when registrations are applied.
        /// </summary>
        public int Order => 10;
    }
}
