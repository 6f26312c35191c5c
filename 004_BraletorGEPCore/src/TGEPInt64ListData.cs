/*
 * List of long values, with null entries for null items. Add converts input with Convert.ToInt64,
 * and text is parsed the same way and written with long.ToString. The list can be read back as a
 * long array or summed as a long or a double. Null items read as 0 from the numeric getters and
 * are left out of sums.
 */
using Braletor.Common;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
	public class TGEPInt64ListData : TGEPCustomListData
	{
		protected override string NullString
		{
			get
			{
				return "NullInt64";
			}
		}

		public override long GetInt64Values(int AIndex)
		{
			long result;
			if (AIndex < 0 || AIndex >= base.Count)
			{
				GEPUtils.GEPErrorFmt("下标[{0}]越界", new object[]
				{
					AIndex
				});
			}
			if (base.GetNullValues(AIndex))
			{
				result = 0L;
			}
			else
			{
				// Add converts every non-null value to long, so entries are boxed longs and this
				// unboxing cast matches.
				result = (long)this.FValues[AIndex];
			}
			return result;
		}

		public override double GetFloatValues(int AIndex)
		{
			double result;
			if (AIndex < 0 || AIndex >= base.Count)
			{
				GEPUtils.GEPErrorFmt("下标[{0}]越界", new object[]
				{
					AIndex
				});
			}
			if (base.GetNullValues(AIndex))
			{
				result = 0.0;
			}
			else
			{
				// Values beyond 2^53 in magnitude can lose precision when converted to double.
				result = (double)((long)this.FValues[AIndex]);
			}
			return result;
		}

		public override string GetStringValues(int AIndex)
		{
			string result;
			if (AIndex < 0 || AIndex >= base.Count)
			{
				GEPUtils.GEPErrorFmt("下标[{0}]越界", new object[]
				{
					AIndex
				});
			}
			if (base.GetNullValues(AIndex))
			{
				result = "";
			}
			else
			{
				long int64Values = this.GetInt64Values(AIndex);
				result = int64Values.ToString();
			}
			return result;
		}

		public override object GetValues(int AIndex)
		{
            object result = this.GetInt64Values(AIndex);
			return result;
		}

		public override string AsString
		{
			get
			{
				return base.ValuesToString();
			}
			set
			{
				base.Clear();
				// Parsing starts at position 0 and runs while the position is below the text
				// length. Only surrounding whitespace is trimmed, and a null string throws.
				string text = value.Trim();
				int num = 0;
				while (num < text.Length)
				{
					int num2;
					string text2 = GEPUtils.ReadListConstItem(text, num, out num2, 1);
					num = num2 + 1;
					if (text2 == "" || GEPListData.IsNullConstListItem(text2))
					{
						this.Add(null);
					}
					else
					{
						this.Add(Convert.ToInt64(text2));
					}
				}
			}
		}

		/// <summary>
		/// Each item is added as a double, while AsInt64 keeps its total in a long. For items above
		/// 2^53 the two results can differ.
		/// </summary>
		public override double AsFloat
		{
			get
			{
                double num = 0.0;
				for (int i = 0; i < base.Count; i++)
				{
					if (!base.GetNullValues(i))
					{
						num += this.GetFloatValues(i);
					}
				}
				return num;
			}
		}

		public override long AsInt64
		{
			get
			{
                long num = 0L;
				for (int i = 0; i < base.Count; i++)
				{
					if (!base.GetNullValues(i))
					{
						num += this.GetInt64Values(i);
					}
				}
				return num;
			}
		}

		/// <summary>
		/// Null slots stay 0 in the returned long array.
		/// </summary>
		public override object AsVariant
		{
			get
			{
				long[] array = new long[base.Count];
				for (int i = 0; i < base.Count; i++)
				{
					if (!base.GetNullValues(i))
					{
						array[i] = this.GetInt64Values(i);
					}
				}
				return array;
			}
			set
			{
				base.Clear();
				if (value != null)
				{
					IEnumerator enumerator = ((IEnumerable)value).GetEnumerator();
					while (enumerator.MoveNext())
					{
						this.Add(enumerator.Current);
					}
				}
			}
		}

		public override byte DataType
		{
			get
			{
				byte result = 27;
				return result;
			}
		}

		/// <summary>
		/// Convert.ToInt64 accepts an int, a numeric string or a double. A double is rounded to the
		/// nearest integer with ties going to even, so 2.5 is stored as 2.
		/// </summary>
		public override void Add(object AValue)
		{
			if (AValue == null)
			{
				this.DoAdd(null);
			}
			else
			{
				long value = Convert.ToInt64(AValue);
				this.DoAdd(value);
			}
		}

		/// <summary>
		/// The source must override GetInt64Values. The integer and Int64 lists do; the float list
		/// falls back to the base getter, which reports SMethodNotImpl.
		/// </summary>
		protected override void DoCopyFrom(IGEPListData ASource, int AIndex)
		{
			if (ASource.GetNullValues(AIndex))
			{
				this.Add(null);
				return;
			}
			this.Add(ASource.GetInt64Values(AIndex));
		}

		/// <summary>
		/// Null items sort first, and non-null pairs go to GEPUtils.CompareValue.
		/// </summary>
		protected override TCompareResult DoSortCompare(object AItem1, object AItem2)
		{
			TCompareResult result;
			if (AItem1 == null)
			{
				if (AItem2 == null)
				{
					result = TCompareResult.crEqual;
				}
				else
				{
					result = TCompareResult.crLessThan;
				}
			}
			else if (AItem2 == null)
			{
				result = TCompareResult.crGreaterThan;
			}
			else
			{
				result = GEPUtils.CompareValue(AItem1, AItem2);
			}
			return result;
		}

		public override bool ValueExisted(object AValue)
		{
			bool result = true;
            int num;
			if (AValue == null)
			{
				for (num = 0; num < base.Count; num++)
				{
					if (this.FValues[num] == null)
					{
						return result;
					}
				}
			}
			else
			{
				// Unlike Add, this unboxing cast needs a boxed long, and a boxed int throws
				// InvalidCastException. When a value is given, null entries are skipped.
				long value = (long)AValue;
				for (num = 0; num < base.Count; num++)
				{
					if (!base.GetNullValues(num) && (int)GEPUtils.CompareValue((long)this.FValues[num], value) == 0)
					{
						return result;
					}
				}
			}
			result = false;
			return result;
		}
	}
}
