/*
 * Two-way mapping between the API's English priority names and the Priorite enum, covering the
 * same five pairs in both directions.
 */
using System;
using WeldaTix.Model.Rapport;

namespace WeldaTix.Model.Analysis
{
    public static class PriorityExtensions
    {
        public static Priorite FromApiValue(string apiValue)
        {
            // Matching is exact and case-sensitive: "High" gives Haute, while "high" or " High"
            // reach the default branch and throw.
            switch (apiValue)
            {
                case "Minor":
                    return Priorite.Mineure;
                case "Low":
                    return Priorite.Faible;
                case "Medium":
                    return Priorite.Moyenne;
                case "High":
                    return Priorite.Haute;
                case "Critical":
                    return Priorite.Urgente;
                default:
                    throw new ArgumentOutOfRangeException(nameof(apiValue), "Unknown repair priority: " + apiValue);
            }
        }

        /// <summary>
        /// Inverse of FromApiValue, so a round trip returns the original value, for example Urgente
        /// gives "Critical", which reads back as Urgente.
        /// </summary>
        public static string ToApiValue(this Priorite value)
        {
            switch (value)
            {
                case Priorite.Mineure:
                    return "Minor";
                case Priorite.Faible:
                    return "Low";
                case Priorite.Moyenne:
                    return "Medium";
                case Priorite.Haute:
                    return "High";
                case Priorite.Urgente:
                    return "Critical";
                default:
                    // A Priorite value outside the five named members, such as a cast integer,
                    // throws here.
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
