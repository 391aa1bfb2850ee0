/*
 * Holds unit names, paper sizes and static conversions between physical units and the integer AU
 * unit. In the A and JIS B series, each width except the smallest size's equals the height of the
 * next smaller size; for example, A5Width 3946 equals A6Height 3946 and JisB4Width 6853 equals
 * JisB5Height 6853. The conversion methods call straight into the native library. Conversions into
 * AU return int, and conversions out of AU return float.
 */
using System.Runtime.InteropServices;

namespace Quabenor.DesktopSDK.AFP
{
	public class Metrics
	{

		public const string Mm = "mm";
		public const string Cm = "cm";
		public const string Inch = "in";
		public const string PostscriptPoints = "pt";
		public const string EvmetixDots = "ad";
		public const string EvmetixUnits = "au";
		public const int A7Width = 1872;
		public const int A7Height = 2800;
		public const int A6Width = 2800;
		public const int A6Height = 3946;
		public const int A5Width = 3946;
		public const int A5Height = 5600;
		public const int A4Width = 5600;
		public const int A4Height = 7920;
		public const int A3Width = 7920;
		public const int A3Height = 11200;
		public const int A2Width = 11200;
		public const int A2Height = 15840;
		public const int A1Width = 15840;
		public const int A1Height = 22426;
		public const int A0Width = 22426;
		public const int A0Height = 31706;
		public const int LetterWidth = 5757;
		public const int LetterHeight = 7450;
		/// <summary>
		/// Ledger is Letter turned sideways and doubled: its height equals LetterHeight 7450 and
		/// its width 11514 is twice LetterWidth 5757.
		/// </summary>
		public const int LedgerWidth = 11514;
		public const int LedgerHeight = 7450;
		/// <summary>
		/// Index card, like Ledger, is wider than tall at 3386 by 2032; every other size listed
		/// here has a height greater than its width.
		/// </summary>
		public const int IndexcardWidth = 3386;
		public const int IndexcardHeight = 2032;
		public const int JisB7Width = 2426;
		public const int JisB7Height = 3413;
		public const int JisB6Width = 3413;
		public const int JisB6Height = 4853;
		public const int JisB5Width = 4853;
		public const int JisB5Height = 6853;
		public const int JisB4Width = 6853;
		public const int JisB4Height = 9706;
		public const int JisB3Width = 9706;
		public const int JisB3Height = 13733;
		public const int JisB2Width = 13733;
		public const int JisB2Height = 19413;
		public const int JisB1Width = 19413;
		public const int JisB1Height = 27466;
		public const int JisB0Width = 27466;
		public const int JisB0Height = 38826;
		#region "dllimports"

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int metMM2AU(float iMM);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int metIN2AU(float iIN);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int metPT2AU(float iPT);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern int metAD2AU(float iAD);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern float metAU2MM(int iAU);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern float metAU2IN(int iAU);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern float metAU2PT(int iAU);

		[DllImport("afpdocument_win32_dyn_2.5.0.0_20.dll",CharSet=CharSet.Ansi,SetLastError=true)]
			static private extern float metAU2AD(int iAU);

		#endregion

		#region static "Functions wrapped"

		/// <summary>
		/// Results into AU are ints, so any fractional part is lost on the way in. A round trip
		/// such as MM2AU followed by AU2MM can therefore give back a value different from the
		/// starting millimetres.
		/// </summary>
		public static int MM2AU(float mm) { return metMM2AU(mm); }
		public static int IN2AU(float inches) { return metIN2AU(inches); }
		public static int PT2AU(float pt) { return metPT2AU(pt); }
		public static int AD2AU(float ad) { return metAD2AU(ad); }
		public static float AU2MM(int au) { return metAU2MM(au); }
		public static float AU2IN(int au) { return metAU2IN(au); }
		public static float AU2PT(int au) { return metAU2PT(au); }
		public static float AU2AD(int au) { return metAU2AD(au); }
		
		#endregion
	}
}
