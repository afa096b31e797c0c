/*
 * Builds tooltip data: a fixed phone-number example titled with the localized Example resource,
 * and tag tooltips passed straight to the constructor.
 */
using WeldaTix.Languages;

namespace WeldaTix.Model.Tooltip
{
    public static class TooltipFactory
    {
        /// <summary>
        /// Three bullet lines, each a sample number layout.
        /// </summary>
        public static ExampleTooltipData CreatePhoneExample()
            => new(" •  +3312345678\n •  0612345678\n •  06 12 34 56 78", Resources.Example);

        public static TagTooltipData CreateTagTooltip(string description, bool isModified, bool isRejected)
        {
            return new TagTooltipData(description, isModified, isRejected);
        }
    }
}
