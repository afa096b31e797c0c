/*
 * Tooltip payloads: a base description, an example variant that adds a title, and a tag variant
 * that adds adjusted and rejected flags.
 */
namespace WeldaTix.Model.Tooltip
{
    public class TooltipData
    {
        public string Description { get; set; } = string.Empty;
        public TooltipData(string description)
        {
            Description = description;
        }
    }

    public class ExampleTooltipData : TooltipData
    {
        public string Title { get; set; } = string.Empty;
        public ExampleTooltipData(string description, string title) : base(description)
        {
            Title = title;
        }
    }

    public class TagTooltipData : TooltipData
    {
        /// <summary>
        /// The isModified argument sets IsAdjusted.
        /// </summary>
        public TagTooltipData(string description, bool isModified, bool isRejected) : base(description)
        {
            IsAdjusted = isModified;
            IsRejected = isRejected;
        }

        public bool IsAdjusted { get; set; }
        public bool IsRejected { get; set; }
    }
}
