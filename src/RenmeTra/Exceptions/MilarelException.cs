namespace RenmeTra.Exceptions
{
	using System;

	/// <summary>
	/// An error the game knows, with the code the error dialog shows.
	/// </summary>
	public class MilarelException : Exception
	{
		public MilarelException(int errorCode, string message) : base(message)
		{
			ErrorCode = errorCode;
		}

		public int ErrorCode { get; }
	}
}
