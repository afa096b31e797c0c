/*
 * Starts both image downloads for a history item at once and waits for both to finish. Images[0]
 * is treated as the infrared image and Images[1] as the numeric one, and the result is an
 * AnalysisImageSet holding whichever of the two loaded.
 */
using Microsoft.Extensions.DependencyInjection;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Analysis.Images;
using WeldaTix.Services;
using WeldaTix.Services.ImageLoader;
using System.Threading;
using System.Threading.Tasks;

namespace WeldaTix.Model.Extensions
{
    public static class AnalysisHistoryItemImageMapper
    {
        public static async Task<AnalysisImageSet> LoadImagesAsync(
       this AnalysisHistoryItem item,
       IImageLoader loader,
       CancellationToken token)
        {
            // Both tasks start as completed nulls, so a missing slot yields a null image without
            // calling the loader.
            Task<DisplayImage?> irTask =
                Task.FromResult<DisplayImage?>(null);

            Task<DisplayImage?> numericTask =
                Task.FromResult<DisplayImage?>(null);

            if (item.Images.Count > 0 && item.Images[0] is not null)
            {
                // The infrared image gets the label plus "_IR" as its second argument, so with
                // label "A1" the calls pass "A1_IR" and "A1".
                irTask = loader.LoadAsync(item.Images[0].Url, item.Label+"_IR", token);
            }

            if (item.Images.Count > 1 && item.Images[1] is not null)
            {
                numericTask = loader.LoadAsync(item.Images[1].Url, item.Label, token);
            }

            // Both loads run concurrently; a failure or cancellation of either one surfaces here
            // as an exception, and no set is returned.
            await Task.WhenAll(irTask, numericTask);

            // After WhenAll both tasks have completed, so reading Result does not block.
            return new AnalysisImageSet(
                irTask.Result,
                numericTask.Result);
        }
    }
}
