/*
 * Argument-failure exception with a message plus optional Context and ErrorCode strings, which
 * stay null unless a constructor that takes them is used. The serialization pair stores and
 * restores both strings by property name alongside the base exception data, so a deserialized copy
 * keeps the same context and code as the thrown one.
 */
using System;
using System.Runtime.Serialization;

namespace WeldaTix.Exceptions
{
    [Serializable]
    public class InvalideArgumentException : Exception
    {
        public string Context { get; }
        public string ErrorCode { get; }

        public InvalideArgumentException() { }

        public InvalideArgumentException(string message) : base(message) { }

        public InvalideArgumentException(string message, Exception innerException)
            : base(message, innerException) { }

        public InvalideArgumentException(string message, string context)
            : this(message)
        {
            Context = context;
        }

        public InvalideArgumentException(string message, string context, string errorCode)
            : this(message)
        {
            Context = context;
            ErrorCode = errorCode;
        }

        public InvalideArgumentException(string message, string context, string errorCode, Exception innerException)
            : base(message, innerException)
        {
            Context = context;
            ErrorCode = errorCode;
        }

        protected InvalideArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads each value back under the same key GetObjectData wrote; a value stored as null
            // comes back as null.
            Context = info.GetString(nameof(Context));
            ErrorCode = info.GetString(nameof(ErrorCode));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A null info is rejected before any value is added to it.
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            info.AddValue(nameof(Context), Context);
            info.AddValue(nameof(ErrorCode), ErrorCode);
            base.GetObjectData(info, context);
        }
    }
}
