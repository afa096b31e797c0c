/*
 * Newtonsoft converter that maps Priorite to and from the API's English string names through
 * PriorityExtensions.
 */
using System;
using Newtonsoft.Json;
using WeldaTix.Model.Rapport;

namespace WeldaTix.Model.Analysis
{
    public class PrioriteConverter : JsonConverter<Priorite>
    {
        public override Priorite ReadJson(JsonReader reader, Type objectType, Priorite existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var value = reader.Value?.ToString();
            // A null, empty or whitespace token keeps existingValue instead of failing; an unknown
            // non-blank string still throws from FromApiValue.
            if (!string.IsNullOrWhiteSpace(value))
                return PriorityExtensions.FromApiValue(value);

            return existingValue;
        }

        public override void WriteJson(JsonWriter writer, Priorite value, JsonSerializer serializer)
        {
            writer.WriteValue(PriorityExtensions.ToApiValue(value));
        }
    }
}
