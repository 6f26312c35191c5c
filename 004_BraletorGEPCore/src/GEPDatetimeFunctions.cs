/*
 * Implements date and time functions that take argument nodes and write one value into an IGEPData
 * result, as one subclass of TGEPDatetimeCustomFunc per function. In each class MatchParam reports
 * how well the argument count and types fit, and DoExecute runs the base DoExecute first, then
 * reads the arguments and sets the result. Datetimes travel as floats in OLE Automation form:
 * DateTime.FromOADate turns them into DateTime values for calendar work, and ToOADate turns
 * results back into floats. Three abstract bases share argument checks for the Inc, Between and
 * WholeMonth families, and the Between base also holds the whole-month count used by MonthsBetween
 * and YearsBetween. The extractor and converter functions set the result null when the first
 * argument is null; the EncodeDate, Inc, Between and DaysBeforeWholeMonth functions read their
 * arguments directly.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;

namespace Braletor.GEP.Core
{
	/// <summary>
	/// Return datetime by float datetime let parameter
	/// </summary>
	public class TGEPDatetimeOfFunc : TGEPDatetimeCustomFunc
	{
		/// <summary>
		/// Copies the float argument into the result unchanged, so any fractional time part
		/// survives; the float is only relabelled as a datetime, with no calendar conversion.
		/// </summary>
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			// The base step runs before any argument is read, and every DoExecute in this file
			// keeps that order.
			base.DoExecute(AParamCount, AParams, AResult);
			// The null-list test comes first so that indexing AParams[0] is never tried on a null
			// list; either case gives a null result instead of a value.
			if ((AParams == null) || (AParams[0].IsNull))
			{
				AResult.IsNull = true;
				return;
			}
			AResult.AsFloat = AParams[0].AsFloat;
		}
		
		/// <summary>
		/// Accepts exactly one argument and compares its type with float rather than datetime, so a
		/// plain number can be passed in; any other argument count gives dmtNone without looking at
		/// types.
		/// </summary>
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtFloat);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "DatetimeOf"; }
		}
	}
	
	/// <summary>
	/// Return datetime by float datetime let parameter with select datetime value range day
	/// </summary>
	public class TGEPDateOfFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if ((AParams == null) || (AParams[0].IsNull))
			{
				AResult.IsNull = true;
				return;
			}
			// The int cast truncates toward zero, dropping the time of day: 45000.75 becomes
			// 45000, which is midnight of the same day. The result is still stored as a float.
			AResult.AsFloat = (int)AParams[0].AsFloat;
		}
		
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtDateTime);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "DateOf"; }
		}

		/// <summary>
		/// Declaring the result as a datetime lets the truncated float be used wherever a datetime
		/// is expected.
		/// </summary>
		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtDateTime; }
		}
	}
	
	/// <summary>
	/// Returns the calendar year of a datetime argument as an integer.
	/// </summary>
	public class TGEPYearOfFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Only the first argument is tested for null here; unlike DatetimeOf, the list itself
			// is indexed without a null test.
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}

			// FromOADate throws ArgumentException for floats outside the range it can convert, and
			// that exception leaves this method with no result set.
			AResult.AsInteger = DateTime.FromOADate(AParams[0].AsFloat).Year;
		}

		/// <summary>
		/// One datetime argument is required; any other count gives dmtNone, otherwise
		/// DataTypeCenter decides how well the argument's type matches datetime. The same pattern
		/// repeats in the other one-argument functions with their own wanted type.
		/// </summary>
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtDateTime);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "YearOf"; }
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	/// <summary>
	/// Returns the month number of a datetime argument, 1 for January through 12 for December.
	/// </summary>
	public class TGEPMonthOfFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}

			AResult.AsInteger = DateTime.FromOADate(AParams[0].AsFloat).Month;
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtDateTime);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "MonthOf"; }
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	/// <summary>
	/// Returns the day of the month, 1 to 31, and computes exactly the same value as DayOfTheMonth.
	/// </summary>
	public class TGEPDayOfFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}

			AResult.AsInteger = DateTime.FromOADate(AParams[0].AsFloat).Day;
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtDateTime);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "DayOf"; }
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	/// <summary>
	/// Returns the day number within the year, 1 to 366; the last day of a leap year gives 366.
	/// </summary>
	public class TGEPDayOfTheYearFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}

			// DayOfYear counts from the first of January as 1, so the time of day has no effect.
			AResult.AsInteger = DateTime.FromOADate(AParams[0].AsFloat).DayOfYear;
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtDateTime);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "DayOfTheYear"; }
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	/// <summary>
	/// Same computation as DayOf, exposed under a second name.
	/// </summary>
	public class TGEPDayOfTheMonthFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}

			AResult.AsInteger = DateTime.FromOADate(AParams[0].AsFloat).Day;
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtDateTime);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "DayOfTheMonth"; }
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	public class TGEPDayOfTheWeekFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}
			// Casting the DayOfWeek enum gives Sunday as 0 through Saturday as 6.
			AResult.AsInteger = (int)DateTime.FromOADate(AParams[0].AsFloat).DayOfWeek;
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtDateTime);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "DayOfTheWeek"; }
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	/// <summary>
	/// Returns a week number for the date, computed entirely by GrandSysUtils.WeekofYear.
	/// </summary>
	public class TGEPWeekOfFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}
			AResult.AsInteger = GrandSysUtils.WeekofYear(DateTime.FromOADate(AParams[0].AsFloat));
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtDateTime);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "WeekOf"; }
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	/// <summary>
	/// Same computation as DayOfTheWeek, with Sunday 0 through Saturday 6.
	/// </summary>
	public class TGEPDayOfWeekFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}
			AResult.AsInteger = (int)DateTime.FromOADate(AParams[0].AsFloat).DayOfWeek;
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtDateTime);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "DayOfWeek"; }
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	public class TGEPEncodeDateFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The DateTime constructor throws ArgumentOutOfRangeException for an impossible
			// combination such as month 13 or day 31 in April; a valid triple gives midnight of
			// that day as an OA float.
			AResult.AsFloat = new DateTime(AParams[0].AsInteger,AParams[1].AsInteger,AParams[2].AsInteger).ToOADate();
		}
		
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			var vResultMatch = DoMatchParams(new byte[]{
				(byte)TGEPDataType.dtInteger,
				(byte)TGEPDataType.dtInteger,
				(byte)TGEPDataType.dtInteger
			}, AParamCount, AParams);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "EncodeDate"; }
		}

		/// <summary>
		/// Returns hint text naming the arguments; "Word" is only label text, while MatchParam
		/// itself checks for integers.
		/// </summary>
		public override string ParamProposal()
		{
			return "AYear: Word, AMonth: Word, ADay: Word" ;
		}
	}

	/// <summary>
	/// Shared argument check for the Inc functions: a datetime followed by an integer count, with
	/// the expected types passed in order to DoMatchParams.
	/// </summary>
	public abstract class TGEPIncDateCustomFunc : TGEPDatetimeCustomFunc
	{
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			var vResultMatch = DoMatchParams(new byte[]{
				(byte)TGEPDataType.dtDateTime,
				(byte)TGEPDataType.dtInteger
			}, AParamCount, AParams);
			return vResultMatch;
		}
	}

	public class TGEPIncYearFunc : TGEPIncDateCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// AddYears keeps month, day and time; the twenty-ninth of February plus one year
			// becomes the twenty-eighth, and a negative count moves back.
			AResult.AsFloat = DateTime.FromOADate(AParams[0].AsFloat).AddYears(AParams[1].AsInteger).ToOADate();
		}

		public override string Name
		{
			get { return "IncYear"; }
		}

		public override string ParamProposal()
		{
			return "ADatetime: Datetime, ANumberOfYears: Integer";
		}
	}

	public class TGEPIncMonthFunc : TGEPIncDateCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// AddMonths clamps the day to the end of the target month: the thirty-first of January
			// plus 1 gives the last day of February, 28 or 29, with the time of day kept.
			AResult.AsFloat = DateTime.FromOADate(AParams[0].AsFloat).AddMonths(AParams[1].AsInteger).ToOADate();
		}

		public override string Name
		{
			get { return "IncMonth"; }
		}

		public override string ParamProposal()
		{
			return "ADatetime: Datetime, ANumberOfMonths: Integer";
		}
	}

	public class TGEPIncDayFunc : TGEPIncDateCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Adds whole days, keeping the time of day; FromOADate rounds to the nearest
			// millisecond, so the round trip may drop finer fractions of the float.
			AResult.AsFloat = DateTime.FromOADate(AParams[0].AsFloat).AddDays(AParams[1].AsInteger).ToOADate();
		}

		public override string Name
		{
			get { return "IncDay"; }
		}

		public override string ParamProposal()
		{
			return "ADatetime: Datetime, ANumberOfDays: Integer";
		}
	}

	public class TGEPIncHourFunc : TGEPIncDateCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The integer count is added as whole hours; crossing midnight moves the date as well.
			AResult.AsFloat = DateTime.FromOADate(AParams[0].AsFloat).AddHours(AParams[1].AsInteger).ToOADate();
		}

		public override string Name
		{
			get { return "IncHour"; }
		}

		public override string ParamProposal()
		{
			return "ADatetime: Datetime, ANumberOfHour: Integer";
		}
	}

	public class TGEPIncMinuteFunc : TGEPIncDateCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Same pattern as IncHour, in whole minutes; a negative count subtracts.
			AResult.AsFloat = DateTime.FromOADate(AParams[0].AsFloat).AddMinutes(AParams[1].AsInteger).ToOADate();
		}

		public override string Name
		{
			get { return "IncMinute"; }
		}

		public override string ParamProposal()
		{
			return "ADatetime: Datetime, ANumberOfMinutes: Integer";
		}
	}

	public class TGEPIncSecondFunc : TGEPIncDateCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Same pattern as IncHour, in whole seconds.
			AResult.AsFloat = DateTime.FromOADate(AParams[0].AsFloat).AddSeconds(AParams[1].AsInteger).ToOADate();
		}

		public override string Name
		{
			get { return "IncSecond"; }
		}

		public override string ParamProposal()
		{
			return "ADatetime: Datetime, ANumberOfSecond: Integer";
		}
	}

	/// <summary>
	/// Parses text into a datetime float.
	/// </summary>
	public class TGEPStrToDatetimeFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}
			// DateTime.Parse follows the current culture's date formats and throws FormatException
			// when the text can't be read, so accepted input depends on the culture of the running
			// thread.
			AResult.AsFloat = DateTime.Parse(AParams[0].AsString).ToOADate();
		}
		
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtString);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "StrToDatetime"; }
		}

		public override string ParamProposal()
		{
			return "s: string";
		}
	}

	/// <summary>
	/// Turns a datetime float into text.
	/// </summary>
	public class TGEPDatetimeToStrFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}
			// ToString with no format uses the current culture's general date and time pattern, so
			// the same float yields different text under different cultures.
			AResult.AsString = DateTime.FromOADate(AParams[0].AsFloat).ToString();
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtDateTime);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "DatetimeToStr"; }
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtString; }
		}	
	}

	/// <summary>
	/// Returns the number of days in a year given as a year number, not as a datetime.
	/// </summary>
	public class TGEPDaysInAYearFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}
			int vYear = AParams[0].AsInteger;
			// Gregorian leap-year rule: divisible by 4 but not by 100, or divisible by 400. So
			// 2024 gives 366, 1900 gives 365 and 2000 gives 366.
			AResult.AsInteger = ((vYear % 4 == 0) && (vYear % 100 != 0)) || (vYear % 400 == 0) ? 366 : 365;
		}
		
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType vResultMatch;
			if (AParamCount != 1)
				vResultMatch = TGEPDataMatchType.dmtNone;
			else
				vResultMatch = DataTypeCenter.MatchDataType(AParams[0].DataType, (byte)TGEPDataType.dtInteger);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "DaysInAYear"; }
		}

		public override string ParamProposal()
		{
			return "AYear: Word";
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	/// <summary>
	/// Takes a year and a month number and returns how many days that month has.
	/// </summary>
	public class TGEPDaysInAMonthFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}

			// DaysInMonth throws ArgumentOutOfRangeException for a month outside 1 to 12 or a year
			// outside 1 to 9999; year 2000 with month 2 gives 29.
			AResult.AsInteger = DateTime.DaysInMonth(AParams[0].AsInteger, AParams[1].AsInteger);
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			var vResultMatch = DoMatchParams(new byte[]{
				(byte)TGEPDataType.dtInteger,
				(byte)TGEPDataType.dtInteger
			}, AParamCount, AParams);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "DaysInAMonth"; }
		}

		public override string ParamProposal()
		{
			return "AYear: Word, AMonth: Word";
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	/// <summary>
	/// Builds the datetime for the first day of a month from year and month numbers.
	/// </summary>
	public class TGEPStartOfAMonthFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}
			// The result is midnight of day 1, since the constructor sets no time.
			AResult.AsFloat = new DateTime(AParams[0].AsInteger,AParams[1].AsInteger,1).ToOADate();
		}
		
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			var vResultMatch = DoMatchParams(new byte[]{
				(byte)TGEPDataType.dtInteger,
				(byte)TGEPDataType.dtInteger
			}, AParamCount, AParams);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "StartOfAMonth"; }
		}

		public override string ParamProposal()
		{
			return "AYear: Word, AMonth: Word";
		}
	}

	/// <summary>
	/// Builds the datetime for the last day of a month from year and month numbers.
	/// </summary>
	public class TGEPEndOfAMonthFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}
			// DaysInMonth picks the last day, so year 2023 with month 2 gives the twenty-eighth of
			// February; the time part is zero, so the value marks the start of that day.
			AResult.AsFloat = new DateTime(AParams[0].AsInteger,AParams[1].AsInteger,DateTime.DaysInMonth(AParams[0].AsInteger,AParams[1].AsInteger)).ToOADate();
		}
		
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			var vResultMatch = DoMatchParams(new byte[]{
				(byte)TGEPDataType.dtInteger,
				(byte)TGEPDataType.dtInteger
			}, AParamCount, AParams);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "EndOfAMonth"; }
		}

		public override string ParamProposal()
		{
			return "AYear: Word, AMonth: Word";
		}
	}

	/// <summary>
	/// Formats a datetime with a format string given first and the datetime second.
	/// </summary>
	public class TGEPFormatDatetimeFunc : TGEPDatetimeCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			if (AParams[0].IsNull)
			{
				AResult.IsNull = true;
				return;
			}

			// Splitting on single spaces means two spaces in a row yield an empty token, which
			// string.Join puts back, so the original spacing is kept.
			var vFormats = AParams[0].AsString.Split(' ');
			// With two or more tokens, all are rejoined with one space. The first token, and each
			// following token before the first one holding 'h', 'H' or ':', has "mm" turned into
			// "MM" (month), so "yyyy-mm-dd hh:mm" becomes "yyyy-MM-dd hh:mm" and the time part
			// keeps mm as minutes.
			if (vFormats.Length > 1)
            {
				vFormats[0] = vFormats[0].Replace("mm", "MM");
				for (int i = 1; i < vFormats.Length && vFormats[i].IndexOfAny(new[] { 'h', 'H', ':' }) < 0; i++)
					vFormats[i] = vFormats[i].Replace("mm", "MM");
				AResult.AsString = DateTime.FromOADate(AParams[1].AsFloat).ToString(string.Join(" ", vFormats));
            }
			else
			{
				// With a single token every "mm" becomes "MM": "dd/mm/yyyy" becomes "dd/MM/yyyy".
				// In .NET custom format strings "MM" is the month and "mm" the minute.
				AResult.AsString = DateTime.FromOADate(AParams[1].AsFloat).ToString(AParams[0].AsString.Replace("mm", "MM"));
			}
		}
		
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			var vResultMatch = DoMatchParams(new byte[]{
				(byte)TGEPDataType.dtString,
				(byte)TGEPDataType.dtDateTime
			}, AParamCount, AParams);
			return vResultMatch;
		}

		public override string Name
		{
			get { return "FormatDatetime"; }
		}

		public override string ParamProposal()
		{
			return "AFormat: string, ADatetime: Datetime" ;
		}
	
		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtString; }
		}	
	}

	/// <summary>
	/// Base for the Between functions: two datetime arguments, an integer result, and a shared
	/// whole-month count. Every subclass measures from the first argument to the second.
	/// </summary>
	public abstract class TGEPDateBetweenCustomFunc : TGEPDatetimeCustomFunc
	{
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			var vResultMatch = DoMatchParams(new byte[]{
				(byte)TGEPDataType.dtDateTime,
				(byte)TGEPDataType.dtDateTime
			}, AParamCount, AParams);
			return vResultMatch;
		}

		public override string ParamProposal()
		{
			return "ANow: Datetime, AThen: Datetime" ;
		}

		/// <summary>
		/// Whole calendar months from the first date to the second, negative when the second is
		/// earlier; 2010-01-15 to 2010-02-14 is 0 months.
		/// </summary>
		protected static int WholeMonthsBetween(List<IGEPNode> AParams)
		{
			DateTime vFrom = DateTime.FromOADate(AParams[0].AsFloat);
			DateTime vTo = DateTime.FromOADate(AParams[1].AsFloat);
			// Raw difference in month numbers, ignoring days: from the thirty-first of January to
			// the twenty-eighth of February gives 1.
			int vMonths = (vTo.Year - vFrom.Year) * 12 + vTo.Month - vFrom.Month;
			// Steps back one month when the day-of-month and time have not been reached yet. In
			// the January-to-February example, AddMonths(1) clamps to the twenty-eighth of
			// February, which is not later than the end date, so 1 stands. From the fifteenth of
			// March back to the twentieth of January gives -2, but AddMonths(-2) gives the
			// fifteenth of January, which is earlier than the twentieth, so the result becomes -1.
			if (vMonths > 0 && vFrom.AddMonths(vMonths) > vTo)
				vMonths--;
			else if (vMonths < 0 && vFrom.AddMonths(vMonths) < vTo)
				vMonths++;
			return vMonths;
		}
	
		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	/// <summary>
	/// Counts milliseconds from the first datetime to the second.
	/// </summary>
	public class TGEPMilliSecondsBetweenFunc : TGEPDateBetweenCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			TimeSpan vSpan = DateTime.FromOADate(AParams[1].AsFloat) - DateTime.FromOADate(AParams[0].AsFloat);
			// The cast truncates toward zero; int holds only about 24.8 days' worth of
			// milliseconds, and a longer span throws OverflowException.
			AResult.AsInteger = checked((int)vSpan.TotalMilliseconds);
		}

		public override string Name
		{
			get { return "MilliSecondsBetween"; }
		}

	}

	public class TGEPSecondsBetweenFunc : TGEPDateBetweenCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			TimeSpan vSpan = DateTime.FromOADate(AParams[1].AsFloat) - DateTime.FromOADate(AParams[0].AsFloat);
			// The cast truncates toward zero: 90.9 seconds gives 90, and -90.9 gives -90 when the
			// second date is earlier.
			AResult.AsInteger = (int)vSpan.TotalSeconds;
		}

		public override string Name
		{
			get { return "SecondsBetween"; }
		}

	}

	public class TGEPMinutesBetweenFunc : TGEPDateBetweenCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			TimeSpan vSpan = DateTime.FromOADate(AParams[1].AsFloat) - DateTime.FromOADate(AParams[0].AsFloat);
			// Same subtraction, truncated to whole minutes toward zero.
			AResult.AsInteger = (int)vSpan.TotalMinutes;
		}

		public override string Name
		{
			get { return "MinutesBetween"; }
		}

	}

	public class TGEPHoursBetweenFunc : TGEPDateBetweenCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			TimeSpan vSpan = DateTime.FromOADate(AParams[1].AsFloat) - DateTime.FromOADate(AParams[0].AsFloat);
			// Same subtraction, truncated to whole hours toward zero.
			AResult.AsInteger = (int)vSpan.TotalHours;
		}

		public override string Name
		{
			get { return "HoursBetween"; }
		}

	}

	public class TGEPWeeksBetweenFunc : TGEPDateBetweenCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			TimeSpan vSpan = DateTime.FromOADate(AParams[1].AsFloat) - DateTime.FromOADate(AParams[0].AsFloat);
			// Whole weeks as days divided by 7 and truncated toward zero: 13 days gives 1.857, so
			// 1, and 14 days gives 2.
			AResult.AsInteger = (int)(vSpan.TotalDays / 7);
		}

		public override string Name
		{
			get { return "WeeksBetween"; }
		}

	}

	public class TGEPDaysBetweenFunc : TGEPDateBetweenCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			TimeSpan vSpan = DateTime.FromOADate(AParams[1].AsFloat) - DateTime.FromOADate(AParams[0].AsFloat);
			// Elapsed time, not calendar dates: 1.9 days gives 1, even when the two values fall on
			// dates two apart.
			AResult.AsInteger = (int)vSpan.TotalDays;
		}

		public override string Name
		{
			get { return "DaysBetween"; }
		}

	}

	public class TGEPMonthsBetweenFunc : TGEPDateBetweenCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Whole calendar months, using the day-and-time adjustment in WholeMonthsBetween
			// rather than elapsed time.
			AResult.AsInteger = WholeMonthsBetween(AParams);
		}

		public override string Name
		{
			get { return "MonthsBetween"; }
		}

	}

	public class TGEPYearsBetweenFunc : TGEPDateBetweenCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// Whole years, in the same direction as the other Between functions.
			AResult.AsInteger = WholeMonthsBetween(AParams) / 12;
		}

		public override string Name
		{
			get { return "YearsBetween"; }
		}

	}

	/// <summary>
	/// Shared argument check for functions taking a start datetime, an end datetime and an integer
	/// day, in that order.
	/// </summary>
	public abstract class TGEPWholeMonthCustomFunc : TGEPDatetimeCustomFunc
	{
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			var vResultMatch = DoMatchParams(new byte[]{
				(byte)TGEPDataType.dtDateTime,
				(byte)TGEPDataType.dtDateTime,
				(byte)TGEPDataType.dtInteger
			}, AParamCount, AParams);
			return vResultMatch;
		}

		public override string ParamProposal()
		{
			return "AStartDate: Datetime, AEndDate: Datetime, AStatDay: Integer" ;
		}

		public override byte ResultDataType
		{
			get { return (byte)TGEPDataType.dtInteger; }
		}	
	}

	public class TGEPDaysBeforeWholeMonthFunc : TGEPWholeMonthCustomFunc
	{
		protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
		{
			base.DoExecute(AParamCount, AParams, AResult);
			// The two datetimes are passed on as raw OA floats with the integer third argument,
			// and GEPDatetimeFunctions.DaysBeforeWholeMonth computes the integer result.
			AResult.AsInteger = GEPDatetimeFunctions.DaysBeforeWholeMonth(AParams[0].AsFloat, AParams[1].AsFloat, AParams[2].AsInteger);
		}

		public override string Name
		{
			get { return "DaysBeforeWholeMonth"; }
		}

	}
}
