/*
 * List of int values, with null entries for null items. Add stores its argument without
 * conversion, so the int casts in the getters depend on callers passing boxed ints. Text parsing
 * trims stray commas and spaces. The list can be summed as an int, a long or a double, or read
 * back as an int array.
 */
using Braletor.Common;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
	public class TGEPIntegerListData : TGEPCustomListData
	{
		public override int GetIntegerValues(int AIndex)
		{
			int result;
			if (AIndex < 0 || AIndex >= base.Count)
			{
				GEPUtils.GEPErrorFmt("下标[{0}]越界", new object[]
				{
					AIndex
				});
			}
			if (base.GetNullValues(AIndex))
			{
				result = 0;
			}
			else
			{
				result = (int)this.FValues[AIndex];
			}
			return result;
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
				// Entries are expected as boxed ints, so this unboxes to int and then widens to
				// long.
				result = (int)this.FValues[AIndex];
			}
			return result;
		}

		public override double GetFloatValues(int AIndex)
		{
			return (double)this.GetIntegerValues(AIndex);
		}

		public override string GetStringValues(int AIndex)
		{
			if (AIndex < 0 || AIndex >= base.Count)
			{
				GEPUtils.GEPErrorFmt("下标[{0}]越界", new object[]
				{
					AIndex
				});
			}
			if (base.GetNullValues(AIndex))
			{
				return string.Empty;
			}
			int integerValues = this.GetIntegerValues(AIndex);
			return integerValues.ToString();
		}

		public override object GetValues(int AIndex)
		{
            object result = this.GetIntegerValues(AIndex);
			return result;
		}

		protected override string NullString
		{
			get
			{
				return "NullInteger";
			}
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
				// A null or empty string leaves the list empty. Outer commas and spaces are
				// trimmed, so ", 1, 2," is parsed as "1, 2".
				if (string.IsNullOrEmpty(value))
				{
					return;
				}
				string text = value.Trim(new char[]
				{
					',',
					' '
				});
                int num = 0;
				while (num < text.Length)
				{
					int num2;
					string text2 = GEPUtils.ReadListConstItem(text, num, out num2, 1);
					num = num2 + 1;
					if (string.IsNullOrEmpty(text2) || GEPListData.IsNullConstListItem(text2))
					{
						this.Add(null);
					}
					else
					{
						this.Add(Convert.ToInt32(text2));
					}
				}
			}
		}

		/// <summary>
		/// This converts the int total from AsInteger, so items are summed in int before becoming a
		/// double. AsInt64 accumulates in long instead and can hold totals that do not fit an int.
		/// </summary>
		public override double AsFloat
		{
			get
			{
				double num = (double)this.AsInteger;
				return num;
			}
		}

		public override int AsInteger
		{
			get
			{
                int num = 0;
				for (int i = 0; i < base.Count; i++)
				{
					if (!base.GetNullValues(i))
					{
						num += this.GetIntegerValues(i);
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

		public override object AsVariant
		{
			get
			{
				// Null slots stay 0 in the returned int array.
				int[] array = new int[base.Count];
				for (int i = 0; i < base.Count; i++)
				{
					if (!base.GetNullValues(i))
					{
						array[i] = this.GetIntegerValues(i);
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
				return 20;
			}
		}

		/// <summary>
		/// Stores AValue unchanged, so callers must pass a boxed int or null. The getters,
		/// ValueExisted and AsVariant all unbox entries as int.
		/// </summary>
		public override void Add(object AValue)
		{
			this.DoAdd(AValue);
		}

		/// <summary>
		/// The source must override GetIntegerValues. Among these lists only the integer list does,
		/// so copying from an Int64 or float list reports SMethodNotImpl.
		/// </summary>
		protected override void DoCopyFrom(IGEPListData ASource, int AIndex)
		{
			if (ASource.GetNullValues(AIndex))
			{
				this.Add(null);
				return;
			}
			this.Add(ASource.GetIntegerValues(AIndex));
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
				// Needs a boxed int and compares with == rather than CompareValue. Null entries
				// are skipped.
				int value = (int)AValue;
				for (num = 0; num < base.Count; num++)
				{
					if (!base.GetNullValues(num) && (int)this.FValues[num] == value)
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
