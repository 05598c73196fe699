/*
 * Lists font choices, DEFAULT first at 0, with no END member.
 */
namespace LootGrinder.Graphics.UI
{
    public enum FontType
    {
        DEFAULT = 0,
        FONT_18,
        FONT_20,
        FONT_48,
    }
}
