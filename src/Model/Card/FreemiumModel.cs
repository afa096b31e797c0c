/*
 * Records read from JSON by Newtonsoft. Each JsonConstructor parameter matches a JSON key by name
 * and fills a get-only property, so only Claimer stays settable after construction.
 */
using Newtonsoft.Json;
using WeldaTix.Model.Utilities;
using System;

namespace WeldaTix.Model.Card
{
    public class FreemiumModel
    {
        [JsonProperty("cameraIdentifier")]
        public string CameraIdentifier { get; }
        [JsonProperty("cardId")]
        public string CardId { get; }

        [JsonProperty("createdAt")]
        public DateTime? CreatedAt { get; }

        /// <summary>
        /// Formats CreatedAt as stored with the current culture's "G" pattern, without time-zone
        /// conversion; empty when null.
        /// </summary>
        public string? CreatedAtLocal => DateTimeHelper.FormatDateTime(CreatedAt);

        [JsonProperty("claimer")]
        public Claimer Claimer { get; set; }


        [JsonConstructor]
        public FreemiumModel(string cameraIdentifier, string cardId, DateTime? createdAt, Claimer claimer)
        {
            CameraIdentifier = cameraIdentifier;
            CardId = cardId;
            CreatedAt = createdAt;
            Claimer = claimer;
        }
    }


    public class Claimer
    {
        [JsonProperty("email")]
        public string Email { get; }

        [JsonConstructor]
        public Claimer(string email)
        {
            Email = email;
        }
    }
}
