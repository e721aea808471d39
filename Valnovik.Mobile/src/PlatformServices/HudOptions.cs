/*
 * Holds a style and mask type; Default returns a new dark, unmasked instance on each read.
 */
namespace Valnovik.Mobile.PlatformServices
{
    public class HudOptions
    {
        public static HudOptions Default =>
            new HudOptions { Style = HudStyle.Dark, MaskType = HudMaskType.None };

        public HudStyle Style { get; set; }
        public HudMaskType MaskType { get; set; }
    }
}
