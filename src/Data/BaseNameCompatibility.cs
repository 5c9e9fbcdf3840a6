/*
 * Maps each plugin entity type to a fixed table name, which nopCommerce uses instead of a name
 * taken from the class. SchemaMigration drops tables by these same names, so the two must agree.
 */
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Data.Mapping;
using System;
using System.Collections.Generic;

namespace MelveVo.Plugin.Misc.ContentManager.Data
{
    public class BaseNameCompatibility : INameCompatibility
    {
        public Dictionary<Type, string> TableNames => new Dictionary<Type, string>
        {
            { typeof(ContentRecord), "ZENDATRA_Content" },
            { typeof(ContentProduct), "ZENDATRA_ContentProduct" },
            { typeof(ContentCategory), "ZENDATRA_ContentCategory" },
            { typeof(ContentManufacturer), "ZENDATRA_ContentManufacturer" },
            { typeof(ContentSlug), "ZENDATRA_ContentSlug" }
        };
        /// <summary>
        /// Left empty, so every column keeps its property name.
        /// </summary>
        public Dictionary<(Type, string), string> ColumnName => new Dictionary<(Type, string), string>
        {
        };
    }
}
