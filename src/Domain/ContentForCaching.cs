/*
 * Holds a subset of ContentRecord's fields, namely text, widget zone, order and home-page flag,
 * marked Serializable so it can be cached.
 */
using System;

namespace MelveVo.Plugin.Misc.ContentManager.Domain
{
    [Serializable]
    public class ContentForCaching
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public bool OnlyForHomePage { get; set; }
        public string Widget { get; set; }
        public int DisplayOrder { get; set; }
    }
}
