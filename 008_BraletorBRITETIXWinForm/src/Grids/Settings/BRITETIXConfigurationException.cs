/*
 * Defines the exceptions for configuration errors. Each constructor only forwards its message,
 * error code or inner exception to the base exception, and the rule exception reuses these
 * constructors.
 */
using System;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    public class BRITETIXConfigurationException : BRITETIXException
    {
        /// <summary>
        /// With no argument, the message passed on is an empty string.
        /// </summary>
        public BRITETIXConfigurationException(string message = "")
            : base(message)
        {
        }

        public BRITETIXConfigurationException(string message, int errorCode)
            : base(message, errorCode)
        {
        }

        /// <summary>
        /// The error code is fixed at -1 when wrapping an inner exception, so every wrapped
        /// configuration error reports -1.
        /// </summary>
        public BRITETIXConfigurationException(string message, Exception innerex)
            : base(message, -1, innerex)
        {
        }
    }

    /// <summary>
    /// Derives from the configuration error, so handlers catching BRITETIXConfigurationException also
    /// catch rule failures.
    /// </summary>
    public class GSPDBGridRuleInternalException : BRITETIXConfigurationException
    {
        public GSPDBGridRuleInternalException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// This goes through the parent constructor that takes an inner exception, so the error
        /// code here is also -1.
        /// </summary>
        public GSPDBGridRuleInternalException(string message, Exception innerex)
            : base(message, innerex)
        {
        }
    }
}
