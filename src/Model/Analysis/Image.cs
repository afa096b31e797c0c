/*
 * Mutable pair of an image's content type and its location as a Uri.
 */
using System;

namespace WeldaTix.Model.Analysis
{
    public class Image
    {
        public string ContentType { get; set; }
        public Uri Url { get; set; }
    }
}
