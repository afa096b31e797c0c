/*
 * Downloads an image over HTTP into a frozen bitmap and wraps it as a named DisplayImage. A null
 * URL, a non-success status, cancellation or any other exception gives null, and the last two
 * first write a message to the console.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using WeldaTix.ViewModel;

namespace WeldaTix.Services.ImageLoader;

public sealed class AnalysisImageLoader : IImageLoader
{
    private readonly HttpClient http;

    public AnalysisImageLoader(HttpClient http)
    {
        this.http = http ?? throw new ArgumentNullException(nameof(http));
    }

    public async Task<DisplayImage> LoadAsync(Uri url, string name, CancellationToken token)
    {
        if (url == null) return null;
        
        try
        {
            // Reading the headers first lets the status check run before the body is fetched; the
            // using declaration disposes the response on every path.
            using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
            if (!response.IsSuccessStatusCode) return null;

            var bytes = await response.Content.ReadAsByteArrayAsync();
            // The body read takes no token, so cancellation is checked again here before decoding.
            token.ThrowIfCancellationRequested();

            var bitmap = CreateBitmap(bytes);
            return CreateDisplayImage(name, bitmap);
        }
        catch (OperationCanceledException)
        {
            Console.WriteLine("LoadAsync was canceled!");
            return null;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            Console.WriteLine(ex.StackTrace);
            return null;
        }
    }
    
    private static BitmapImage CreateBitmap(byte[] bytes)
    {
        var image = new BitmapImage();
        image.BeginInit();
        // OnLoad decodes the whole stream during EndInit, so the bitmap no longer needs the stream
        // afterwards.
        image.CacheOption = BitmapCacheOption.OnLoad; 
        image.StreamSource = new MemoryStream(bytes);
        image.EndInit();
        // Freezing makes the bitmap read-only, so threads other than the one that created it can
        // use it.
        image.Freeze();
        return image;
    }
    
    private static DisplayImage CreateDisplayImage(string name, BitmapImage bitmap)
    {
        return new DisplayImage(name, bitmap);
    }
}
