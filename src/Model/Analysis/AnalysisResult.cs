/*
 * Read-only result of one analysis: identity, UTC time, label, assessment, credit counters and
 * optional feedback, all fixed by the constructor. Several getters read through to Assessment, and
 * CreditInfo holds three credit counters stored without checks.
 */
using WeldaTix.Model.Rapport;
using WeldaTix.Model.AnalysisFeedback;
using WeldaTix.Model.Card;
using WeldaTix.Model.Utilities;
using System;

namespace WeldaTix.Model.Analysis
{
    public class AnalysisResult
    {
        public Guid Id { get; private set; }
        public DateTime AnalyzedAtUTC { get; private set; }
        public string Label { get; private set; }
        public Assessment Assessment { get; private set; }
        public CreditInfo Credit { get; private set; }
        public Feedback? Feedback { get; private set; }
        /// <summary>
        /// Computed on every read from the UTC value through DateTimeHelper with the "G" pattern,
        /// the general date and long time format in .NET.
        /// </summary>
        public string AnalyzedAtLocal => DateTimeHelper.FormatDateTime(AnalyzedAtUTC, "G");
        /// <summary>
        /// These four getters need a non-null Assessment; with null they throw.
        /// </summary>
        public string Observations => Assessment.Observations;
        public string Recommendations => Assessment.Recommendations;
        public Priorite RepairPriority => Assessment.RepairPriority;
        public string Culture => Assessment.Culture;


        public AnalysisResult(Guid id, DateTime analyzedAtUTC, string label, Assessment assessment, CreditInfo credit, Feedback? feedback)
        {
            Id = id;
            AnalyzedAtUTC = analyzedAtUTC;
            Label = label;
            Assessment = assessment;
            Credit = credit;
            Feedback = feedback;
        }
    }

    /// <summary>
    /// The three counts are stored as passed, with no check that Remaining or LastCharge stays
    /// within Total.
    /// </summary>
    public class CreditInfo
    {
        public int LastCharge { get; private set; }
        public int Remaining { get; private set; }
        public int Total { get; private set; }

        public CreditInfo(int lastCharge, int remaining, int total)
        {
            LastCharge = lastCharge;
            Remaining = remaining;
            Total = total;
        }
    }
}
