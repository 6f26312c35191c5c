/*
 * Exception type deriving from EGQLException; each constructor only forwards its arguments to the
 * matching base constructor.
 */
using System;

namespace Braletor.BRITETIX.GQL.GQLException
{
    public class GQLTransferException : EGQLException
    {
        public GQLTransferException()
            : base()
        {
        }

        /// <summary>
        /// When no position is given, errorPostion defaults to 1.
        /// </summary>
        public GQLTransferException(String message, int errorPostion = 1) : base(message, errorPostion)
        {
        }

        /// <summary>
        /// Keeps the causing exception as the inner exception while reporting this transfer
        /// failure.
        /// </summary>
        public GQLTransferException(String message, Exception exception, int errorPostion = 1) : base(message, exception, errorPostion)
        {
        }
    }
}
