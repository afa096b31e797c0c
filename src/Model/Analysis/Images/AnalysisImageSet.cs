/*
 * Holds an analysis's two optional display images, infrared and numeric; HasNumericImage is true
 * only when the numeric one is present.
 */
using WeldaTix.Services.ImageLoader;


namespace WeldaTix.Model.Analysis.Images
{
    public sealed class AnalysisImageSet
    {
        public DisplayImage? Ir { get; }
        public DisplayImage? Numeric { get; }

        public bool HasNumericImage => Numeric != null;

        public AnalysisImageSet(DisplayImage? ir, DisplayImage? numeric)
        {
            Ir = ir;
            Numeric = numeric;
        }
    }
}
