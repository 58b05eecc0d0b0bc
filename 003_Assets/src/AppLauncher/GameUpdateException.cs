/*
 * Exception type carrying an integer ErrorCode beside the usual message, inner exception and
 * serialization data. Each constructor takes the code as its first argument and stores it.
 */
using System;

namespace AppLaunch.Updater
{
    public class GameUpdateException : Exception
    {
        public GameUpdateException(int errorCode) : base()
        {
            this.ErrorCode = errorCode;
        }

        public GameUpdateException(int errorCode, string message) : base(message)
        {
            this.ErrorCode = errorCode;
        }


        protected GameUpdateException(int errorCode,
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            this.ErrorCode = errorCode;
        }

        public GameUpdateException(int errorCode, string message, System.Exception innerException)
            : base(message, innerException)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// The private setter fixes the code at construction; callers can only read it.
        /// </summary>
        public int ErrorCode { get; private set; }
    }
}
