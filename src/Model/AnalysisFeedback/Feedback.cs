/*
 * Mutable feedback record pairing a kind with an optional assessment and an optional reason text.
 */
using WeldaTix.Model.Card;
using WeldaTix.Model.Utilities;

namespace WeldaTix.Model.AnalysisFeedback
{
    public class Feedback
    {
        public FeedbackKind Kind { get; set; }
        public Assessment? Assessment { get; set; }
        public string? Reason { get; set; }
    }
}
