/*
 * Defines an exception type for rejected input, which can be built with or without a message and
 * an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace MileBex.Infrastructure
{
    [Serializable]
    public class InputValidationException : Exception
    {
        public InputValidationException()
            : base()
        {
        }

        public InputValidationException(string message)
            : base(message)
        {
        }

        public InputValidationException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; together with [Serializable], this lets the
        /// exception cross serialization boundaries.
        /// </summary>
        protected InputValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }
}
