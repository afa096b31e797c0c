/*
 * Holds the infrared and numeric images shown in a preview, with a flag for whether a numeric
 * image exists and the maximum display size. Update copies all three image values from an
 * AnalysisImageSet, and Clear empties them. Each setter raises a change notification only when the
 * new value differs from the stored one.
 */
using WeldaTix.ViewModel;
using WeldaTix.Model.Analysis.Images;
using WeldaTix.Services.ImageLoader;


namespace WeldaTix.ViewModel.UserControls
{
    public class ImagesPreviewViewModel : ViewModelBase
    {
        private DisplayImage imageIR;
        private DisplayImage imageNumerique;
        private bool hasNumericImage; 
        private int maxHeight;
        private int maxWidth;
        public DisplayImage ImageIR
        {
            get => imageIR;
            set
            {
                // Assigning the value already stored raises no notification, so repeated Update
                // calls with the same images do not redraw.
                if (imageIR != value)
                {
                    imageIR = value;
                    OnPropertyChanged(nameof(ImageIR));
                }
            }
        }

        public DisplayImage ImageNumerique
        {
            get => imageNumerique;
            set
            {
                if (imageNumerique != value)
                {
                    imageNumerique = value;
                    OnPropertyChanged(nameof(ImageNumerique));
                }
            }
        }

        public bool HasNumericImage
        {
            get => hasNumericImage;
            set
            {
                if (hasNumericImage != value)
                {
                    hasNumericImage = value;
                    OnPropertyChanged(nameof(HasNumericImage));
                }
            }
        }

        public int MaxWidth
        {
            get { return maxWidth; }
            set { if (maxWidth != value)
                {
                    maxWidth = value;
                    OnPropertyChanged(nameof(MaxWidth));
                } }
        }
        public int MaxHeight
        {
            get { return maxHeight; }
            set
            {
                if (maxHeight != value) {
                    maxHeight = value;
                    OnPropertyChanged(nameof(MaxHeight));
                } }
        }


        /// <summary>
        /// The fields are written directly, so no change notification is raised while the object is
        /// being built.
        /// </summary>
        public ImagesPreviewViewModel(int maxWidth, int maxHeight)
        {
            this.maxHeight = maxHeight;
            this.maxWidth = maxWidth;
        }

        /// <summary>
        /// The set must not be null; its three values replace the current ones together.
        /// </summary>
        public void Update(AnalysisImageSet analysisImages)
        {
            ImageIR = analysisImages.Ir;
            ImageNumerique = analysisImages.Numeric;
            HasNumericImage = analysisImages.HasNumericImage;
        }

        /// <summary>
        /// The size limits are left as they are, so the preview keeps its bounds after being
        /// cleared.
        /// </summary>
        public void Clear()
        {
            ImageIR = null;
            ImageNumerique = null;

            HasNumericImage = false;
        }
    }
}
