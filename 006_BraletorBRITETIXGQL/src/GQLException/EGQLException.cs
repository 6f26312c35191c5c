/*
 * Exception for GQL errors that also carries an error position; the message constructors default
 * the position to 1, while the parameterless one leaves it at 0.
 */
using System;

namespace Braletor.BRITETIX.GQL.GQLException
{
    public class EGQLException : Exception
    {
        public int ErrorPostion { get; private set; }

        public EGQLException()
        {
        }

        public EGQLException(string message, int errorPostion = 1)
            : base(message)
        {
            ErrorPostion = errorPostion;
        }

        public EGQLException(string message, Exception exception, int errorPostion = 1)
            : base(message, exception)
        {
            ErrorPostion = errorPostion;
        }
    }
}
