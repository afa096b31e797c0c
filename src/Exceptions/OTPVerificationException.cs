/*
 * Exception raised by OTPVerificationUseCase when a code is blank, badly formatted or refused by
 * the verification service. Its Context is set to "OTP verification" and its ErrorCode names the
 * failing step, such as "Code_empty". Both strings are null when unset, and they are saved and
 * restored with the base data during serialization.
 */
using System;
using System.Runtime.Serialization;

namespace WeldaTix.Exceptions
{
    [Serializable]
    public class OTPVerificationException : Exception
    {
        public string Context { get; }
        public string ErrorCode { get; }

        public OTPVerificationException() { }

        public OTPVerificationException(string message) : base(message) { }

        public OTPVerificationException(string message, Exception innerException)
            : base(message, innerException) { }

        public OTPVerificationException(string message, string context)
            : this(message)
        {
            Context = context;
        }

        /// <summary>
        /// The use case throws through this overload every time; its message comes from the service
        /// response or a localized resource.
        /// </summary>
        public OTPVerificationException(string message, string context, string errorCode)
            : this(message)
        {
            Context = context;
            ErrorCode = errorCode;
        }

        public OTPVerificationException(string message, string context, string errorCode, Exception innerException)
            : base(message, innerException)
        {
            Context = context;
            ErrorCode = errorCode;
        }

        protected OTPVerificationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Context = info.GetString(nameof(Context));
            ErrorCode = info.GetString(nameof(ErrorCode));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            info.AddValue(nameof(Context), Context);
            info.AddValue(nameof(ErrorCode), ErrorCode);
            // Order relative to the custom values does not matter, since values are retrieved by
            // name.
            base.GetObjectData(info, context);
        }
    }
}
