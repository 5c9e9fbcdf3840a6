// Part of the stand-in shop host: loads plug-ins as the shop does (plugin.json, assembly, start-up
// types), records which are installed, installs, uninstalls and updates them with their migrations,
// builds the admin menu and finds the widget components of a zone.
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Initialization;
using Nop.Core.Domain.Cms;
using Nop.Core.Infrastructure;
using Nop.Data.Migrations;
using Nop.Services.Cms;
using Nop.Services.Plugins;
using Nop.Web.Framework.Menu;

namespace Nop.Web.Infrastructure
{
    public class LoadedPlugin
    {
        public PluginDescriptor Descriptor { get; init; }
        public Assembly Assembly { get; init; }
        public Type PluginType { get; init; }
    }

    public class PluginManager
    {
        /// <summary>
        /// This file maps each installed plug-in's system name to its version. Unlike the shop's
        /// plugins file, it keeps no lists of plug-ins waiting to be installed, uninstalled or
        /// deleted.
        /// </summary>
        private readonly string _installedPluginsPath;

        public PluginManager(string contentRoot, string installedPluginsPath)
        {
            _installedPluginsPath = installedPluginsPath;
            var pluginsDirectory = Path.Combine(contentRoot, "Plugins");
            foreach (var file in Directory.Exists(pluginsDirectory) ? Directory.GetFiles(pluginsDirectory, "plugin.json", SearchOption.AllDirectories) : [])
            {
                var descriptor = JsonSerializer.Deserialize<PluginDescriptor>(File.ReadAllText(file), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                var directory = Path.GetDirectoryName(file);
                AssemblyLoadContext.Default.Resolving += (context, name) =>
                    File.Exists(Path.Combine(directory, name.Name + ".dll")) ? context.LoadFromAssemblyPath(Path.Combine(directory, name.Name + ".dll")) : null;
                var assemblyName = Path.GetFileNameWithoutExtension(descriptor.FileName);
                var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                    ?? AssemblyLoadContext.Default.LoadFromAssemblyPath(Path.Combine(directory, descriptor.FileName));
                Plugins.Add(new LoadedPlugin
                {
                    Descriptor = descriptor,
                    Assembly = assembly,
                    PluginType = assembly.GetTypes().First(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract)
                });
            }
        }

        public List<LoadedPlugin> Plugins { get; } = new();

        /// <summary>The installed plug-ins' system names with their recorded versions.</summary>
        public Dictionary<string, string> Installed() => File.Exists(_installedPluginsPath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_installedPluginsPath))
            : new Dictionary<string, string>();

        private void Record(string systemName, string version)
        {
            var installed = Installed();
            if (version == null)
                installed.Remove(systemName);
            else
                installed[systemName] = version;
            File.WriteAllText(_installedPluginsPath, JsonSerializer.Serialize(installed));
        }

        public IPlugin Resolve(IServiceProvider services, LoadedPlugin plugin)
        {
            var instance = (IPlugin)services.GetRequiredService(plugin.PluginType);
            instance.PluginDescriptor = plugin.Descriptor;
            return instance;
        }

        /// <summary>
        /// Installed plug-ins are not filtered by store or customer role, as the shop's plug-in
        /// service does for descriptors limited to some stores or roles.
        /// </summary>
        public IEnumerable<IPlugin> InstalledPlugins(IServiceProvider services) =>
            Plugins.Where(p => Installed().ContainsKey(p.Descriptor.SystemName)).Select(p => Resolve(services, p));

        /// <summary>Applies the assembly's migrations that have not run; at an update, not those marked to skip.</summary>
        public static void MigrateUp(IServiceProvider services, Assembly assembly, bool isUpdate = false)
        {
            var runner = (MigrationRunner)services.GetRequiredService<IMigrationRunner>();
            foreach (var migration in services.GetRequiredService<IMigrationInformationLoader>().LoadMigrations().Values
                         .Where(m => m.Migration.GetType().Assembly == assembly && !runner.VersionLoader.VersionInfo.HasAppliedMigration(m.Version)))
                if (!isUpdate || migration.Migration.GetType().GetCustomAttribute<SkipMigrationOnUpdateAttribute>() == null)
                    runner.ApplyMigrationUp(migration, true);
        }

        public async Task InstallAsync(IServiceProvider services, LoadedPlugin plugin)
        {
            MigrateUp(services, plugin.Assembly);
            await Resolve(services, plugin).InstallAsync();
            Record(plugin.Descriptor.SystemName, plugin.Descriptor.Version);
        }

        public async Task UninstallAsync(IServiceProvider services, LoadedPlugin plugin)
        {
            await Resolve(services, plugin).UninstallAsync();
            var runner = (MigrationRunner)services.GetRequiredService<IMigrationRunner>();
            foreach (var migration in services.GetRequiredService<IMigrationInformationLoader>().LoadMigrations().Values.Reverse()
                         .Where(m => m.Migration.GetType().Assembly == plugin.Assembly && runner.VersionLoader.VersionInfo.HasAppliedMigration(m.Version)))
                runner.ApplyMigrationDown(migration, true);
            Record(plugin.Descriptor.SystemName, null);
        }

        /// <summary>At start: each installed plug-in whose recorded version is below plugin.json's is updated.</summary>
        public async Task UpdateAsync(IServiceProvider services)
        {
            foreach (var plugin in Plugins)
            {
                if (!Installed().TryGetValue(plugin.Descriptor.SystemName, out var recorded)
                    || Version.Parse(recorded) >= Version.Parse(plugin.Descriptor.Version))
                    continue;
                MigrateUp(services, plugin.Assembly, true);
                await Resolve(services, plugin).UpdateAsync(recorded, plugin.Descriptor.Version);
                Record(plugin.Descriptor.SystemName, plugin.Descriptor.Version);
            }
        }

        public async Task<SiteMapNode> BuildMenuAsync(IServiceProvider services)
        {
            // This menu holds only the root and two entries before the admin-menu plug-ins add
            // theirs, while the shop builds its whole menu from its site map file.
            var root = new SiteMapNode { SystemName = "Home", Title = "Administration", Url = "~/Admin", Visible = true };
            root.ChildNodes.Add(new SiteMapNode { SystemName = "Plugins", Title = "Plugins", Url = "~/Admin/Plugin/List", Visible = true });
            root.ChildNodes.Add(new SiteMapNode { SystemName = "Warnings", Title = "System warnings", Url = "~/Admin/Common/Warnings", Visible = true });
            foreach (var plugin in InstalledPlugins(services).OfType<IAdminMenuPlugin>())
                await plugin.ManageSiteMapAsync(root);
            return root;
        }

        /// <summary>The view components of the active widget plug-ins that list the zone.</summary>
        public async Task<IList<string>> GetWidgetComponentsAsync(IServiceProvider services, string widgetZone)
        {
            var active = services.GetRequiredService<WidgetSettings>().ActiveWidgetSystemNames;
            var names = new List<string>();
            foreach (var plugin in InstalledPlugins(services).OfType<IWidgetPlugin>().Where(p => active.Contains(p.PluginDescriptor.SystemName)))
                if ((await plugin.GetWidgetZonesAsync()).Contains(widgetZone, StringComparer.InvariantCultureIgnoreCase))
                    names.Add(plugin.GetWidgetViewComponentName(widgetZone));
            return names;
        }
    }
}
