/*
 * Links one content record, through ContentId, to one category, with a ForSubCategory flag stored
 * alongside the link.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.ContentManager.Domain
{
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming,string encryption")]
    public class ContentCategory : BaseEntity
    {
        public int ContentId { get; set; }
        public int CategoryId { get; set; }
        public bool ForSubCategory { get; set; }
    }
}
