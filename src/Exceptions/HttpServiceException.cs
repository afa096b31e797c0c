/*
 * Exception for HTTP service failures that can carry two optional strings besides the message: a
 * Context and an ErrorCode. Constructors that take them set them, and the rest leave both null.
 * GetObjectData writes both values and the protected serialization constructor reads them back
 * under their property names, so they travel with the exception when it is serialized.
 */
using System;
using System.Runtime.Serialization;

namespace WeldaTix.Exceptions {
    [Serializable]
    public class HttpServiceException : Exception
    {
        public string Context { get; }
        public string ErrorCode { get; }

        public HttpServiceException() { }

        public HttpServiceException(string message) : base(message) { }

        public HttpServiceException(string message, Exception innerException)
            : base(message, innerException) { }

        public HttpServiceException(string message, string context)
            : this(message)
        {
            Context = context;
        }

        /// <summary>
        /// Chains to the message-only constructor, so no inner exception is attached; the
        /// four-argument overload is the one that keeps a cause.
        /// </summary>
        public HttpServiceException(string message, string context, string errorCode)
            : this(message)
        {
            Context = context;
            ErrorCode = errorCode;
        }

        public HttpServiceException(string message, string context, string errorCode, Exception innerException)
            : base(message, innerException)
        {
            Context = context;
            ErrorCode = errorCode;
        }

        protected HttpServiceException(SerializationInfo info, StreamingContext context)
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
            base.GetObjectData(info, context);
        }
    }
}
