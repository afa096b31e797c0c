/*
 * Optional-value wrapper: a Maybe either holds a non-null value or is the shared Nothing instance.
 * From and the implicit conversion map null to Nothing, so null only reaches the private
 * constructor by direct use, and there it throws. Read it through Value, which throws when empty,
 * through GetValueOrDefault, or through Match.
 */
using System;

namespace WeldaTix.Services
{
    public sealed class Maybe<T> 
    {
        /// <summary>
        /// One shared empty instance per T, returned by From for every null.
        /// </summary>
        public static readonly Maybe<T> Nothing = new Maybe<T>();

        private readonly T _value;

        public bool HasValue { get; }


        private Maybe()
        {
            HasValue = false;
            _value = default(T);
        }

        private Maybe(T value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            _value = value;
            HasValue = true;
        }

        public T Value
        {
            get
            {
                if (!HasValue)
                    throw new InvalidOperationException("No value present.");
                return _value;
            }
        }

        public static Maybe<T> From(T value)
        {
            if (value == null)
                return Nothing;

            return new Maybe<T>(value);
        }

        // Implicit Conversion: Allows implicit assignment without Maybe<T>.From()
        public static implicit operator Maybe<T>(T value) => From(value);

        public T GetValueOrDefault(T defaultValue) => HasValue ? _value : defaultValue;

        /// <summary>
        /// Exactly one of the two functions runs, and its result is returned.
        /// </summary>
        public TResult Match<TResult>(Func<T, TResult> some, Func<TResult> none)
            => HasValue ? some(_value) : none();
    }




}
