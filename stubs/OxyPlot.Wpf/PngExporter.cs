// Stand-in for the OxyPlot.Wpf library, written from the program's calls (ApercuViewModel): exports a
// plot model to a WPF bitmap. The drawing itself is done by OxyPlot.SkiaSharp.
using System.IO;
using System.Windows.Media.Imaging;

namespace OxyPlot.Wpf
{
    /// <summary>
    /// Exports a plot model to a Width x Height bitmap at 96 dpi (transparent where the model has no
    /// background). The bitmap is fully loaded, so it can be frozen and handed to another thread.
    /// </summary>
    public class PngExporter
    {
        public int Width { get; set; } = 600;

        public int Height { get; set; } = 400;

        public BitmapSource ExportToBitmap(IPlotModel model)
        {
            return Rendu(model, Width, Height);
        }

        /// <summary>Draws the model with OxyPlot.SkiaSharp into a PNG, then decodes it.</summary>
        internal static BitmapSource Rendu(IPlotModel model, int width, int height)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                lock ((model as Model)?.SyncRoot ?? model)
                {
                    new OxyPlot.SkiaSharp.PngExporter { Width = width, Height = height }.Export(model, stream);
                }
                stream.Position = 0;
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}
