/*
 * Sets an analysis result's original assessment, read from the result itself, beside an adjusted
 * one read from its Feedback.Assessment, and flags which fields match. Assigning AnalysisResult
 * drives everything: originals are copied, then adjusted values, then the three fields are
 * compared. The view binds to both sets of values and to the IsSame flags. The two fill commands
 * raise events and leave the action to whoever subscribes. The button labels come from the
 * Resources class.
 */
using System;
using WeldaTix.Languages;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Rapport;
using WeldaTix.ViewModel;

namespace WeldaTix.ViewModel.UserControls
{
    public class DiffViewModel : ViewModelBase
    {
        private AnalysisResult analysisResult;
        private string observations;
        private string recommendations;

        private string originalRecommendations;
        private string originalObservations;

        private string populateWithAdjusted;
        private string populateWithOriginal;

        private Priorite repairPriority;

        private Priorite originalRepairPriority;
        private bool isSameRecommendations;
        private bool isSameObservations;
        private bool isSameRepairPriority;
        private bool shouldShowFillReportButton;
        private System.Windows.Input.ICommand fillWithAdjustedAssessmentCommand;
        private System.Windows.Input.ICommand fillWithOriginalAssessmentCommand;

        public event Action FillWithAdjustedAssessmentRequest;
        public event Action FillWithOriginalAssessmentRequest;

        /// <summary>
        /// Each assignment re-runs the extraction, so the value and its Feedback must not be null
        /// or the setter throws a NullReferenceException.
        /// </summary>
        public AnalysisResult AnalysisResult
        {
            get { return analysisResult; }
            set
            {
                analysisResult = value;
                OnPropertyChanged(nameof(AnalysisResult));
                ExtractAssessment();
            }
        }

        public string Recommendations
        {
            get { return recommendations; }
            set { recommendations = value; OnPropertyChanged(nameof(Recommendations)); }
        }

        public string PopulateWithAdjusted
        {
            get { return populateWithAdjusted; }
            set { populateWithAdjusted = value; OnPropertyChanged(nameof(PopulateWithAdjusted)); }
        }

        public string PopulateWithOriginal
        {
            get { return populateWithOriginal; }
            set { populateWithOriginal = value; OnPropertyChanged(nameof(PopulateWithOriginal)); }
        }

        public string Observations
        {
            get { return observations; }
            set { observations = value; OnPropertyChanged(nameof(Observations)); }
        }

        public Priorite RepairPriority
        {
            get { return repairPriority; }
            set { repairPriority = value; OnPropertyChanged(nameof(RepairPriority)); }
        }

        public string OriginalRecommendations
        {
            get { return originalRecommendations; }
            set { originalRecommendations = value; OnPropertyChanged(nameof(OriginalRecommendations)); }
        }

        public string OriginalObservations
        {
            get { return originalObservations; }
            set { originalObservations = value; OnPropertyChanged(nameof(OriginalObservations)); }
        }

        public Priorite OriginalRepairPriority
        {
            get { return originalRepairPriority; }
            set { originalRepairPriority = value; OnPropertyChanged(nameof(OriginalRepairPriority)); }
        }

        public bool IsSameObservations
        {
            get { return isSameObservations; }
            set { isSameObservations = value; OnPropertyChanged(nameof(IsSameObservations)); }
        }

        public bool IsSameRecommendations
        {
            get { return isSameRecommendations; }
            set { isSameRecommendations = value; OnPropertyChanged(nameof(IsSameRecommendations)); }
        }

        public bool IsSameRepairPriority
        {
            get { return isSameRepairPriority; }
            set { isSameRepairPriority = value; OnPropertyChanged(nameof(IsSameRepairPriority)); }
        }

        public bool ShouldShowFillReportButton
        {
            get { return shouldShowFillReportButton; }
            set { shouldShowFillReportButton = value; OnPropertyChanged(nameof(ShouldShowFillReportButton)); }
        }

        /// <summary>
        /// Created on first read, then the same instance is returned each time, so bindings share
        /// one command.
        /// </summary>
        public System.Windows.Input.ICommand FillWithAdjustedAssessmentCommand
        {
            get
            {
                if (fillWithAdjustedAssessmentCommand == null)
                {
                    fillWithAdjustedAssessmentCommand = new WeldaTix.ViewModel.RelayCommand(FillWithAdjustedAssessment);
                }
                return fillWithAdjustedAssessmentCommand;
            }
        }

        /// <summary>
        /// Lazily created in the same way as the adjusted-assessment command.
        /// </summary>
        public System.Windows.Input.ICommand FillWithOriginalAssessmentCommand
        {
            get
            {
                if (fillWithOriginalAssessmentCommand == null)
                {
                    fillWithOriginalAssessmentCommand = new WeldaTix.ViewModel.RelayCommand(FillWithOriginalAssessment);
                }
                return fillWithOriginalAssessmentCommand;
            }
        }

        /// <summary>
        /// AnalysisResult is assigned first, so extraction and comparison already run inside the
        /// constructor, before the labels are set.
        /// </summary>
        public DiffViewModel(AnalysisResult analysisResult, bool shouldShowFillReportButton)
        {
            this.AnalysisResult = analysisResult;
            this.ShouldShowFillReportButton = shouldShowFillReportButton;                      

            PopulateWithAdjusted = Resources.PopulateWithAdjusted;
            PopulateWithOriginal = Resources.PopulateWithOriginal;
        }
        /// <summary>
        /// Comparing needs both sets in place, so both extractions have to run before
        /// CheckForModifiedFields.
        /// </summary>
        private void ExtractAssessment()
        {
            ExtractOriginalAssessment();
            ExtractAdjustedAssessment(AnalysisResult.Feedback.Assessment);            
            CheckForModifiedFields();
        }

        /// <summary>
        /// The adjusted values are passed in as the feedback's assessment, while the originals are
        /// read from the result's own properties.
        /// </summary>
        private void ExtractAdjustedAssessment(Model.Utilities.Assessment assessment)
        {
            this.Recommendations = assessment.Recommendations;
            this.Observations = assessment.Observations;
            this.RepairPriority = assessment.RepairPriority;
        }

        private void ExtractOriginalAssessment()
        {
            OriginalRecommendations = this.AnalysisResult.Recommendations;
            OriginalObservations = this.AnalysisResult.Observations;
            OriginalRepairPriority = this.AnalysisResult.RepairPriority;
        }

        /// <summary>
        /// Each check only ever sets its flag to true; nothing in this class sets a flag back to
        /// false.
        /// </summary>
        private void CheckForModifiedFields()
        {                    
            CheckObservations();
            CheckRecommendations();
            CheckRepairPriority();
        }

        private void CheckObservations()
        {
            // String == compares content, so "Crack at toe" against "Crack at toe" gives true; two
            // null values also count as equal.
            if (Observations == OriginalObservations)
            {
                IsSameObservations = true;
            }
        }

        private void CheckRecommendations()
        {
            if (Recommendations == OriginalRecommendations)
            {
                IsSameRecommendations = true;
            }
        }

        private void CheckRepairPriority()
        {
            // Uses the == operator of Priorite to compare the adjusted and original values.
            if (RepairPriority == OriginalRepairPriority)
            {
                IsSameRepairPriority = true;
            }
        }

        /// <summary>
        /// With no subscriber attached, the null-conditional Invoke does nothing and the command
        /// has no effect.
        /// </summary>
        private void FillWithAdjustedAssessment()
        {
            FillWithAdjustedAssessmentRequest?.Invoke();
        }

        private void FillWithOriginalAssessment()
        {
            FillWithOriginalAssessmentRequest?.Invoke();
        }
    }
} 
