/*
 * One row of analysis history: the constructor packs its arguments into an AnalysisResult, and
 * most properties read straight through to it. Images keeps the raw image references, while
 * ImageSet and Order are not set by the constructor and stay at their defaults until assigned from
 * outside.
 */
using Microsoft.Extensions.DependencyInjection;
using WeldaTix.Model.AnalysisFeedback;
using WeldaTix.Model.Utilities;
using WeldaTix.Services.ImageLoader;
using WeldaTix.Services;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using WeldaTix.Model.Analysis.Images;
namespace WeldaTix.Model.Analysis
{
    public sealed class AnalysisHistoryItem
    {
        public AnalysisResult AnalysisResult { get; private set; }

        public Guid Id => AnalysisResult.Id;
        public DateTime AnalyzedAtUtc => AnalysisResult.AnalyzedAtUTC;
        public string Label => AnalysisResult.Label;
        public Assessment Assessment => AnalysisResult.Assessment;
        public CreditInfo Credit => AnalysisResult.Credit;
        public Feedback? Feedback => AnalysisResult.Feedback;
        public string AnalyzedAtLocal => AnalysisResult.AnalyzedAtLocal;
        /// <summary>
        /// With a null Credit, LastCharge and Remaining read 0 instead of throwing; Credit itself
        /// still returns null.
        /// </summary>
        public int LastCharge => AnalysisResult.Credit?.LastCharge ?? 0;
        public int Remaining => AnalysisResult.Credit?.Remaining ?? 0;
        public IReadOnlyList<Image> Images { get; private set; }
        /// <summary>
        /// Null until assigned; nothing here loads or fills it.
        /// </summary>
        public AnalysisImageSet ImageSet { get; set; }
        public int Order { get; internal set; }

        public AnalysisHistoryItem(Guid id, DateTime analyzedAtUtc, string label, Assessment assessment, CreditInfo credit, Feedback? feedback, IReadOnlyList<Image> images)
        {
            AnalysisResult = new AnalysisResult(id, analyzedAtUtc, label, assessment, credit, feedback);
            // A null list becomes empty, so index checks on Images can rely on Count.
            Images = images ?? new List<Image>();
        }
    }
}
