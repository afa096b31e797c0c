namespace Fusion;

/// <summary>
/// Structure representing some statistics from a radiometric matrix.
/// </summary>
public struct StatsMatrice<T>
    {
        /// <summary>
        /// All four statistics share the type parameter T.
        /// </summary>
        public T Moyenne;
        public T Maximal;
        public T Minimal;
        public T Valeur75;
    }
