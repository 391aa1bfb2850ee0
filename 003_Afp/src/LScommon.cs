/*
 * Holds shared integer constants: three seek origins numbered 0 to 2, and status codes. Ok is 0
 * and every failure code is negative, running from Error at -1 down to InvalidVersion at -15, with
 * the two I/O codes set apart at -100 and -101.
 */
namespace Quabenor.DesktopSDK.AFP
{
	public class LScommon
	{
		public const int SeekBeg = 0;
		public const int SeekCur = 1;
		public const int SeekEnd = 2;
		//ErrorCodes
		
		public const int Ok = 0;
		public const int Error= -1;
		public const int OutOfMemory = -2;
		public const int ParseError = -3;
		public const int NotOpen = -4;
		public const int AlreadyOpen = -5;
		public const int IllegalMode = -6;
		public const int IllegalArgument = -7;
		public const int Eof = -8;
		public const int OutOfSequence = -9;
		public const int WrongType = -10;
		public const int UnexpectedError = -11;
		public const int AlreadyExist = -12;
		public const int NotFound = -13;
		public const int PreconditionFailed = -14;
		public const int InvalidVersion = -15;
		public const int IoError= -100;
		public const int EofError= -101;
		public LScommon()
		{ }
	}
}
