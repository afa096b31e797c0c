/*
 * Value object for an analysis assessment. Observations and recommendations are trimmed, with null
 * becoming empty, and the priority is serialized through PrioriteConverter. Culture remains
 * settable. Equality compares all four fields ordinally, so texts that differ only in casing, or a
 * different culture, make a different assessment.
 */
using Newtonsoft.Json;
using WeldaTix.Languages;
using WeldaTix.Model.Analysis;
using WeldaTix.Model.Rapport;
using System;

namespace WeldaTix.Model.Utilities
{
    public sealed class Assessment : IEquatable<Assessment>
    {
        public string Observations { get; }
        public string Recommendations { get; }

        [Newtonsoft.Json.JsonConverter(typeof(PrioriteConverter))]
        public Priorite RepairPriority { get; }
        public string? Culture { get; set; }


        public Assessment(string observations, string recommendations, Priorite repairPriority, string? culture)
        {
            Observations = observations?.Trim() ?? string.Empty;
            Recommendations = recommendations?.Trim() ?? string.Empty;
            RepairPriority = repairPriority;
            Culture = culture;
        }

        public bool Equals(Assessment? other)
        {
            // On vérifie d'abord si l'autre objet est Nul
            if (other is null) return false;
            // Test de la référence mémoire pour optimiser les comparaisons d'objets mêmes
            if (ReferenceEquals(this, other)) return true;

            // Ordinal comparison, so "Rust" and "rust" differ. Culture takes part too, and null
            // differs from any set value.
            return string.Equals(Observations, other.Observations, StringComparison.Ordinal) &&
                   string.Equals(Recommendations, other.Recommendations, StringComparison.Ordinal) &&
                   RepairPriority == other.RepairPriority &&
                   string.Equals(Culture, other.Culture, StringComparison.Ordinal);
        }

        // La signature doit accepter un type objet général pour un comportement standard
        public override bool Equals(object? obj) => Equals(obj as Assessment);

        /// <summary>
        /// Culture is left out of the hash, which keeps equal objects sharing a hash. Changing
        /// Culture on an instance already in a hash set alters its equality but not its hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Starts at 17, then for each field multiplies by 23 and adds that field's hash;
                // unchecked lets the arithmetic wrap on overflow instead of throwing.
                int hash = 17;
                hash = (hash * 23) + Observations.GetHashCode();
                hash = (hash * 23) + Recommendations.GetHashCode();
                hash = (hash * 23) + RepairPriority.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// object.Equals returns true for two nulls and false when one side is null; otherwise it
        /// calls the Equals override.
        /// </summary>
        public static bool operator ==(Assessment? left, Assessment? right) => object.Equals(left, right);

        // Les opérateurs doivent aussi renvoyer un BOOLÉEN
        public static bool operator !=(Assessment? left, Assessment? right) => !object.Equals(left, right);
    }

}
