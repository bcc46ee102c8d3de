using System;

namespace lorrevia.com.Bridge.Common {
    /// <summary>
    /// An error whose message is meant for the user.
    /// </summary>
    public class UserException : Exception {
        public UserException(string inMessage) : base(inMessage) {
        }

        /// <summary>
        /// The exception's message, then each inner exception's message, one a line.
        /// </summary>
        public static string GetExceptionMessage(Exception inException) {
            var aMessage = new System.Text.StringBuilder(inException.Message);
            for (Exception aInner = inException.InnerException; aInner != null; aInner = aInner.InnerException) {
                aMessage.Append(Environment.NewLine).Append(aInner.Message);
            }
            return aMessage.ToString();
        }
    }
}
