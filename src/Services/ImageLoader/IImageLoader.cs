/*
 * Contract for loading a named image from a URL, with cancellation support.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace WeldaTix.Services.ImageLoader;

public interface IImageLoader
{
    Task<DisplayImage> LoadAsync(Uri url, string name, CancellationToken token);
}
