/*
 * Links one content record, through ContentId, to one page address, which is stored as text in
 * Slug.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.ContentManager.Domain
{
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming,string encryption")]
    public class ContentSlug : BaseEntity
    {
        public int ContentId { get; set; }
        public string Slug { get; set; }
    }
}
