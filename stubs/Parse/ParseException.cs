// Stand-in for Parse.ParseException (Parse Unity SDK): the error a failed Parse task carries.
using System;

namespace Parse
{
	public class ParseException : Exception
	{
		/// <summary>Parse server error codes (the ones this stand-in produces).</summary>
		public enum ErrorCode
		{
			OtherCause = -1,
			ConnectionFailed = 100,
			ObjectNotFound = 101,
			UsernameMissing = 200,
			PasswordMissing = 201,
			UsernameTaken = 202
		}

		public ParseException(ErrorCode code, string message, Exception cause = null) : base(message, cause) {
			Code = code;
		}

		public ErrorCode Code { get; private set; }
	}
}
