/*
 * Links one content record, through ContentId, to one manufacturer; each row holds one such
 * pairing.
 */
using Nop.Core;

namespace MelveVo.Plugin.Misc.ContentManager.Domain
{
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming,string encryption")]
    public class ContentManufacturer : BaseEntity
    {
        public int ContentId { get; set; }
        public int ManufacturerId { get; set; }
    }
}
