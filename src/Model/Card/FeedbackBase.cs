/*
 * Feedback variants on an analysis, each fixing its Kind through the base constructor so the kind
 * always matches the subclass. Contested carries a reason and Adjusted a replacement assessment,
 * and each throws when given null at construction. Retained carries no data.
 */
using System;
using WeldaTix.Model.Utilities;

namespace WeldaTix.Model.Card
{
    public abstract class FeedbackBase
    {
        public FeedbackKind Kind { get; }
        protected FeedbackBase(FeedbackKind kind)
        {
            Kind = kind;
        }
    }

    public class ContestedFeedback : FeedbackBase
    {
        public string Reason { get; set; }

        public ContestedFeedback(string reason) : base(FeedbackKind.Contested)
        {
            Reason = reason ?? throw new ArgumentNullException(nameof(reason));
        }
    }

    public class AdjustedFeedback : FeedbackBase
    {
        public Assessment Assessment { get; set; }

        public AdjustedFeedback(Assessment assessment) : base(FeedbackKind.Adjusted)
        {
            Assessment = assessment ?? throw new ArgumentNullException(nameof(assessment));
        }
    }

    public class RetainedFeedback : FeedbackBase
    {
        public RetainedFeedback() : base(FeedbackKind.Retained)
        {
        }
    }
}
