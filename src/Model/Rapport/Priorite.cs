/*
 * Defines five priority levels valued 1 through 5; no member is 0, so a default Priorite matches
 * none of them.
 */
using System;
using System.ComponentModel;

namespace WeldaTix.Model.Rapport
{
    [Serializable]
    public enum Priorite
    {
        /// <summary>
        /// Each Description string ends with its member's numeric value.
        /// </summary>
        [Description("PrioritédeRéparationUrgente-1")]
        Urgente = 1,

        [Description("PrioritédeRéparationHaute-2")]
        Haute = 2,

        [Description("PrioritédeRéparationMoyenne-3")]
        Moyenne = 3,

        [Description("PrioritédeRéparationFaible-4")]
        Faible = 4,

        [Description("PrioritédeRéparationMineure-5")]
        Mineure = 5
    }
}
