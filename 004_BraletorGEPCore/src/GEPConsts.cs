/*
 * Constants shared by the expression engine: the quote and bracket characters around string,
 * datetime and list literals, integer codes for data types, and operator precedence levels.
 */
namespace Braletor.GEP.Core
{
	public class GEPConsts
	{
		public const char cStringQuote = '\'';

		public const char cDatetimeQuote = '"';

		public const char cListConstPrefix = '[';

		public const char cListConstPostfix = ']';

		/// <summary>
		/// Data type codes; the function classes return and match these by their bare numbers, such
		/// as 10 for integer and 14 for datetime.
		/// </summary>
		public const int edtUnknown = 0;

		public const int edtNull = 1;

		public const int edtNullList = 2;

		public const int edtInteger = 10;

		public const int edtFloat = 11;

		public const int edtString = 12;

		public const int edtBoolean = 13;

		public const int edtDatetime = 14;

		public const int edtInterface = 15;

		public const int edtWideString = 12;

		public const int edtInt64 = 17;

		public const int edtBlob = 18;

		/// <summary>
		/// Each list code is its scalar code plus 10, so edtInt64 17 pairs with edtInt64List 27;
		/// edtBlob has no list code.
		/// </summary>
		public const int edtIntegerList = 20;

		public const int edtFloatList = 21;

		public const int edtStringList = 22;

		public const int edtBooleanList = 23;

		public const int edtDatetimeList = 24;

		public const int edtInterfaceList = 25;

		public const int edtInt64List = 27;

		/// <summary>
		/// Precedence levels: a higher number binds tighter, from comparison at 10 up to function
		/// calls at 255.
		/// </summary>
		public const int fpCompare = 10;

		public const int fpOr = 20;

		/// <summary>
		/// The range operator To binds tighter than In and weaker than +, so x In 1+1 To 3 reads
		/// as x In ((1+1) To 3).
		/// </summary>
		public const int fpTo = 25;

		public const int fpAdd = 30;

		public const int fpAnd = 40;

		public const int fpMultiply = 50;

		public const int fpPower = 60;

		public const int fpLeftParamUnaryOperator = 70;

		public const int fpRightParamUnaryOperator = 80;

		public const int fpFunction = 255;
	}
}
