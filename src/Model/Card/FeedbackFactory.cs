/*
 * Turns a kind name into the matching feedback object; the match is exact and case-sensitive.
 * "Contested" also rejects empty or whitespace reasons, which the ContestedFeedback constructor
 * alone would accept. A missing assessment or an unknown name throws.
 */
using WeldaTix.Model.Utilities;
using System;

namespace WeldaTix.Model.Card
{
    public static class FeedbackFactory
    {
        public static FeedbackBase CreateFeedback(string kind, string? reason = null, Assessment? assessment = null)
        {
            return kind switch
            {
                "Contested" => !string.IsNullOrWhiteSpace(reason) ? new ContestedFeedback(reason!) : throw new ArgumentNullException(nameof(reason)),
                "Adjusted" => assessment is not null ? new AdjustedFeedback(assessment) : throw new ArgumentNullException(nameof(assessment)),
                "Retained" => new RetainedFeedback(),
                _ => throw new ArgumentException($"Unknown feedback kind: {kind}")
            };
        }
    }
}
