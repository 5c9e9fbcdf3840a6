/*
 * Finds the file for a view name by checking four places in a fixed order, then caches the chosen
 * path per theme and file. The order is the site theme's Views folder, the site Views folder, the
 * plugin's theme folder and finally the plugin's Views folder.
 */
using MelveVo.Plugin.Misc.ContentManager.Infrastructure.Cache;
using Nop.Core.Caching;
using Nop.Core.Infrastructure;
using Nop.Web.Framework.Themes;

namespace MelveVo.Plugin.Misc.ContentManager.Helpers
{
    public class ResolveViewPathHelper
    {
        public async static System.Threading.Tasks.Task<string> GetViewPathAsync(string viewname)
        {
            // Adds the .cshtml extension when it is missing, so "Content" and "Content.cshtml"
            // share one cache entry.
            if (!viewname.EndsWith(".cshtml", System.StringComparison.InvariantCultureIgnoreCase))
                viewname += ".cshtml";
            return await GetThemesPathAsync(viewname);
        }

        public async static System.Threading.Tasks.Task<string> GetThemesPathAsync(string file)
        {
            // The working theme is part of the key, so switching themes resolves the path again
            // instead of reusing a cached one.
            var currentThemeName = await EngineContext.Current.Resolve<IThemeContext>().GetWorkingThemeNameAsync();
            var staticCacheManager = EngineContext.Current.Resolve<IStaticCacheManager>();
            var cacheKey = staticCacheManager.PrepareKeyForDefaultCache(ModelCacheEventConsumer.THEMES_PATH_CacheKey, currentThemeName, file);
            // The file system is only checked on a cache miss; after that the chosen path is
            // reused.
            return await staticCacheManager.GetAsync(cacheKey, () =>
            {
                var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
                //try current view theme

                //for theme
                var directoryPath = "~/Themes/" + currentThemeName + "/Views/" + file;
                if (!fileProvider.FileExists(fileProvider.MapPath(directoryPath)))
                {
                    //for view
                    directoryPath = "~/Views/" + file;
                    if (!fileProvider.FileExists(fileProvider.MapPath(directoryPath)))
                    {
                        //for plugin theme
                        directoryPath = $"{PluginLog.Folder}Themes/" + currentThemeName + "/" + file;
                        if (!fileProvider.FileExists(fileProvider.MapPath(directoryPath)))
                            directoryPath = $"{PluginLog.Folder}Views/" + file;
                    }
                }
                return directoryPath;
            });


        }


    }
}
