/*
 * Holds an error reply's fields, with optional nested exception details, for Newtonsoft
 * deserialization. Only Code names its JSON key; the others rely on Newtonsoft's case-insensitive
 * property matching.
 */
using Newtonsoft.Json;
using System;

namespace WeldaTix.Model.Utilities
{
    public class ErrorResponse
    {
        public string? Type { get; set; }
        public string? Title { get; set; }

        [JsonProperty("code")]
        public string? Code { get; set; }

        public int Status { get; set; }
        public string? Detail { get; set; }
        public string? Instance { get; set; }
        public ErrorException? Exception { get; set; }
        public string? TraceId { get; set; }
        public bool RanCustomProblemDetails { get; set; }
    }

    public class ErrorException
    {
        public string? Type { get; set; }
        public string? InnerMostType { get; set; }
        public string? StackTrace { get; set; }
    }
}
