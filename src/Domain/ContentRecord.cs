/*
 * A content block for the widget zone named in Widget, with an optional UTC start and end, a
 * publish flag, a display order and a home-page flag. Its interfaces let nopCommerce's
 * localization, store mapping and access control services work with it.
 */
using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Stores;
using System;

namespace MelveVo.Plugin.Misc.ContentManager.Domain
{
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming,string encryption")]
    public class ContentRecord : BaseEntity, ILocalizedEntity, IStoreMappingSupported, IAclSupported
    {
        public DateTime? DatenStartUtc { get; set; }
        public DateTime? DatenEndUtc { get; set; }
        public string Title { get; set; }
        public string Widget { get; set; }
        public string Body { get; set; }
        public bool Published { get; set; }
        public int DisplayOrder { get; set; }
        public bool SubjectToAcl { get; set; }
        public bool LimitedToStores { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public bool OnlyForHomePage { get; set; }
    }
}
