namespace VGRATSDK
{
    /// <summary>
    /// The result of a call to ExecCommand.
    /// </summary>
    /// <remarks>
    /// If ErrorCode is 0, Response contains a string with details of the operation; otherwise, Response
    /// will be empty.
    /// If ErrorCode is not 0, ErrorMessage contains an explanation of the error that occurred.  Otherwise, ErrorMessage
    /// will be empty.
    /// </remarks>
    public struct ExecCommandResult
    {
        /// <summary>
        /// The response string
        /// </summary>
        public string Response;
        /// <summary>
        /// The error string
        /// </summary>
        public string ErrorMessage;
        /// <summary>
        /// The error code
        /// </summary>
        /// <remarks>
        /// If ErrorCode is not 0, ErrorMessage and ErrorCode will be valid.
        /// </remarks>
        public int ErrorCode;

        /// <summary>
        /// Creates a result; the message becomes the response on success and the error message otherwise.
        /// </summary>
        /// <param name="ErrorCode">The error code, 0 for success</param>
        /// <param name="Message">The response or error message</param>
        public ExecCommandResult(int ErrorCode, string Message = "")
        {
            this.ErrorCode = ErrorCode;
            // A result carries either a response or an error message, never both; the other field
            // is always the empty string, not null.
            if (ErrorCode == 0)
            {
                Response = Message;
                ErrorMessage = string.Empty;
            }
            else
            {
                Response = string.Empty;
                ErrorMessage = Message;
            }
        }

        /// <summary>
        /// Gets a successful result
        /// </summary>
        public static ExecCommandResult Success
        {
            get { return new ExecCommandResult(0, "Success"); }
        }

        /// <summary>
        /// Gets a result for an unsupported command
        /// </summary>
        public static ExecCommandResult NotSupported
        {
            // Every access builds a new value with code -12 and no message, so ErrorMessage is
            // empty even though ErrorCode is nonzero.
            get { return new ExecCommandResult(-12, string.Empty); }
        }

        /// <summary>
        /// Gets a result for wrong parameters
        /// </summary>
        public static ExecCommandResult WrongParameters
        {
            // Like NotSupported, code -13 with an empty message; callers must go by ErrorCode, not
            // ErrorMessage.
            get { return new ExecCommandResult(-13, string.Empty); }
        }
    }
}
