/*
 * Registers the admin content form validator with the service container at startup; Configure adds
 * nothing to the request pipeline. Order places this startup after those with lower values.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MelveVo.Plugin.Misc.ContentManager.Models.Admin;
using MelveVo.Plugin.Misc.ContentManager.Validators.Admin;
using Nop.Core.Infrastructure;
using FluentValidation;

namespace MelveVo.Plugin.Misc.ContentManager.Infrastructure
{
    public class PluginDbStartup : INopStartup
    {
        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddTransient<IValidator<ContentRecordModel>, ContentValidator>();
        }

        public void Configure(IApplicationBuilder application)
        {
        }

        public int Order => 11;
    }
}
