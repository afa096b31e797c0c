/*
 * Request body for an analysis: the card id, the images as base64 strings with their content
 * types, a label, a culture name and the measurement influences. The six flat getters read through
 * to the nested InfluenceParameters.
 */
using WeldaTix.Model.Rapport;
using System.Xml.Serialization;
using Newtonsoft.Json;
using WeldaTix.Model.AnalysisFeedback;
using WeldaTix.Model.Card;
using WeldaTix.Model.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;


namespace WeldaTix.Model.Analysis
{
    public class AnalysisRequest
    {
        public Guid CardId { get; set; }
        public List<AnalysisImage> Images { get; set; }

        [JsonProperty("influences")]
        public InfluenceParameters Influences { get; set; }

        /// <summary>
        /// These getters need Influences to be set; with null they throw. If the request is
        /// serialized with Newtonsoft, these getter-only values are written as well, next to the
        /// nested influences object.
        /// </summary>
        public float Emissivity => Influences.Emissivity;
        /// <summary>
        /// The int humidity from InfluenceParameters widens to float here, so 55 reads as 55.0.
        /// </summary>
        public float HumidityInPercent => Influences.HumidityInPercent;
        public float AmbientTemperatureInCelsius => Influences.AmbientTemperatureInCelsius;
        public float EffectiveDistanceInMeters => Influences.EffectiveDistanceInMeters;
        public float MinTemperatureInCelsius => Influences.MinTemperatureInCelsius;
        public float MaxTemperatureInCelsius => Influences.MaxTemperatureInCelsius;

        public string Label { get; set; } = string.Empty;
        /// <summary>
        /// Used when no culture is assigned.
        /// </summary>
        public string Culture { get; set; } = "en-US";
    }

    /// <summary>
    /// One image as JSON, with an empty-string default for both fields rather than null.
    /// </summary>
    public class AnalysisImage
    {
        [JsonProperty("contentType")]
        public string ContentType { get; set; } = string.Empty;

        [JsonProperty("contentInBase64")]
        public string ContentInBase64 { get; set; } = string.Empty;
    }

    public class InfluenceParameters
    {
        public float Emissivity { get; set; }
        public int HumidityInPercent { get; set; }
        public float AmbientTemperatureInCelsius { get; set; }
        public float EffectiveDistanceInMeters { get; set; }
        public float MinTemperatureInCelsius { get; set; }
        public float MaxTemperatureInCelsius { get; set; }
    }
}
