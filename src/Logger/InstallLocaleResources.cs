/*
 * Loads translated text resources from XML files in the plugin's Resources folder into
 * nopCommerce's locale string table for every language, or removes them. Each Resources.xx-XX.xml
 * file is streamed with XmlReader and its LocaleResource texts gathered by name; existing rows are
 * then read in one query, and inserts and updates are sent as two batches. InstallAsync overwrites
 * existing values, UpdateAsync only adds missing ones, and UnInstallAsync deletes every resource
 * whose name contains a mask.
 */
using Nop.Core.Domain.Localization;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Data.Migrations;
using Nop.Services.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace MelveVo.Plugin.Misc.ContentManager.Logger
{
    public class InstallLocaleResources
    {
        private static async Task InstallLanguageResourceAsync(bool isUpdateIfFound)
        {
            var path = PluginLog.Folder + "Resources/";
            ILanguageService _languageService = EngineContext.Current.Resolve<ILanguageService>();
            IRepository<LocaleStringResource> _lsrRepository = EngineContext.Current.Resolve<IRepository<LocaleStringResource>>();
            var fileProvider = EngineContext.Current.Resolve<INopFileProvider>();

            //get all languages
            var languages = await _languageService.GetAllLanguagesAsync(true);
            // With no languages there is nowhere to store text, so no file is read.
            if (!languages.Any()) return;

            // Names compare without case, so the same name in several files merges into one list
            // holding one entry per file.
            var localizedValues = new Dictionary<string, List<LocalizedValue>>(StringComparer.OrdinalIgnoreCase);
            // The final true limits the search to the top folder of Resources.
            foreach (var file in fileProvider.EnumerateFiles(fileProvider.MapPath(path), "*.xml", true))
            {
                var filename = Path.GetFileName(file);
                if (!filename.StartsWith("Resources.", StringComparison.InvariantCultureIgnoreCase))
                    continue;
                // Names shorter than Resources.en-US.xml are skipped, so Resources.fr.xml is
                // ignored; otherwise the code is the five characters after "Resources.", so
                // Resources.de-DE.xml gives de-DE.
                if (filename.Length < "Resources.en-US.xml".Length)
                    continue;
                var languageCode = filename.Substring("Resources.".Length, "en-US".Length);
                // Holds the name of the LocaleResource being read; text is only kept while it is
                // non-empty.
                var resourceName = "";
                using (var reader = XmlReader.Create(file))
                {
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    // Other elements, such as a nested Value element, leave the
                                    // current name as it is, so their text still belongs to it.
                                    if (reader.Name == "LocaleResource")
                                    {
                                        var keyAttribute = reader.GetAttribute("Name");
                                        if (!string.IsNullOrWhiteSpace(keyAttribute))
                                            resourceName = keyAttribute.Trim();
                                    }

                                    break;
                                }
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                {
                                    if (!string.IsNullOrWhiteSpace(reader.Value) && !string.IsNullOrWhiteSpace(resourceName))
                                    {
                                        var localizedValue = new LocalizedValue { LanguageCode = languageCode, ResourceValue = reader.Value.Trim() };
                                        if (localizedValues.TryGetValue(resourceName, out var value))
                                            value.Add(localizedValue);
                                        else
                                            localizedValues[resourceName] = new List<LocalizedValue> { localizedValue };
                                    }
                                    // Cleared after the first text node, so only the first text
                                    // under a resource is kept and later ones are ignored.
                                    resourceName = "";
                                }
                                break;
                            case XmlNodeType.EndElement:
                                {
                                    // Any closing tag also clears the name, so a LocaleResource
                                    // with no text adds nothing.
                                    resourceName = "";
                                    //and xml element
                                }

                                break;
                        }
                    }
                }
            }
            // No parsed resources means no database work.
            if (localizedValues.Count == 0) return;

            //Efficiently compute all upserts
            var resourceNames = localizedValues.Keys.ToList();
            // One query fetches the stored rows for all parsed names; the lookup key lower-cases
            // the name so it matches the case-insensitive dictionary keys.
            var existingResources = _lsrRepository.Table
                .Where(r => resourceNames.Contains(r.ResourceName))
                .ToList()
                .ToLookup(r => (resName: r.ResourceName.ToLowerInvariant(), r.LanguageId));

            //List of new values 
            var toInsert = new List<LocaleStringResource>();
            //List of values need update
            var toUpdate = new List<LocaleStringResource>();

            foreach (var (resName, lvList) in localizedValues)
            {
                // Every language is visited, so a name that only Resources.en-US.xml defines still
                // gives a de-DE language the English text.
                foreach (var lang in languages)
                {
                    // Prefer the file matching the language tag; otherwise fall back to the first available value
                    var resourceValue = lvList.FirstOrDefault(l => l.LanguageCode.Equals(lang.LanguageCulture, StringComparison.InvariantCultureIgnoreCase))?.ResourceValue
                                        ?? lvList.FirstOrDefault()?.ResourceValue;

                    if (string.IsNullOrWhiteSpace(resourceValue))
                        continue;

                    // A lookup returns an empty sequence for an unknown key, so a missing row
                    // shows up here as null.
                    var existing = existingResources[(resName.ToLowerInvariant(), lang.Id)].FirstOrDefault();

                    if (existing is null)
                    {
                        // New rows keep the name's casing as first met in the files.
                        toInsert.Add(new LocaleStringResource
                        {
                            LanguageId = lang.Id,
                            ResourceName = resName,
                            ResourceValue = resourceValue
                        });
                    }
                    else if (isUpdateIfFound)
                    {
                        // Only InstallAsync reaches this branch; UpdateAsync leaves existing
                        // values unchanged.
                        existing.ResourceValue = resourceValue;
                        toUpdate.Add(existing);
                    }
                }
            }
            // Inserts and updates are each sent as one batch, with entity events published.
            if (toInsert.Any()) await _lsrRepository.InsertAsync(toInsert, true);
            if (toUpdate.Any()) await _lsrRepository.UpdateAsync(toUpdate, true);
        }

        public static async Task InstallAsync()
        {
            await InstallLanguageResourceAsync(true);
        }

        public static async Task UpdateAsync()
        {
            await InstallLanguageResourceAsync(false);
        }

        public static async Task UnInstallAsync(string languageResourceMask)
        {
            // A blank mask would be contained in every name and match all resources, so the method
            // returns first.
            if (string.IsNullOrWhiteSpace(languageResourceMask))
                return;
            var _lsrRepository = EngineContext.Current.Resolve<IRepository<LocaleStringResource>>();
            var query = _lsrRepository.Table.Where(l => l.ResourceName.Contains(languageResourceMask)).ToList();
            foreach (var lsr in query)
            {
                // Rows are deleted one at a time, each publishing its own entity event.
                await _lsrRepository.DeleteAsync(lsr, true);
            }
        }

        /// <summary>
        /// One parsed text, with the language code taken from its file's name.
        /// </summary>
        private class LocalizedValue
        {
            public string LanguageCode { get; set; }
            public string ResourceValue { get; set; }
        }
    }
}
