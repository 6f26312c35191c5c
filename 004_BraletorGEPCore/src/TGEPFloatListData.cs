using Braletor.Common;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
	public class TGEPFloatListData : TGEPCustomListData
	{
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
				result = (double)this.FValues[AIndex];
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
				result = Convert.ToString(this.GetFloatValues(AIndex));
			}
			return result;
		}

		public override object GetValues(int AIndex)
		{
            object result = this.GetFloatValues(AIndex);
			return result;
		}

		protected override string NullString
		{
			get
			{
				return "NullFloat";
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
				string text = value.Trim();
				int num = 0;
				while (num < text.Length)
				{
					int num2;
					string text2 = GEPUtils.ReadListConstItem(text, num, out num2, 1);
					num = num2 + 1;
					// An empty item and a null constant both add a null item.
					if (text2 == "" || GEPListData.IsNullConstListItem(text2))
					{
						this.Add(null);
					}
					else
					{
						this.Add(Convert.ToDouble(text2));
					}
				}
			}
		}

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

		/// <summary>
		/// The array has one slot per item and leaves 0.0 in null slots. Items 1.5, null, 2 give
		/// {1.5, 0, 2}, and AsFloat gives 3.5 for them.
		/// </summary>
		public override object AsVariant
		{
			get
			{
				double[] array = new double[base.Count];
				for (int i = 0; i < base.Count; i++)
				{
					if (!base.GetNullValues(i))
					{
						array[i] = this.GetFloatValues(i);
					}
				}
				return array;
			}
			// Each element goes through Add, so the value must be enumerable and its elements must
			// be boxed doubles or null.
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
				byte result = 21;
				return result;
			}
		}

		/// <summary>
		/// The unboxing cast needs a boxed double; a boxed int or float throws
		/// InvalidCastException.
		/// </summary>
		public override void Add(object AValue)
		{
			if (AValue == null)
			{
				this.DoAdd(null);
			}
			else
			{
				double value = (double)AValue;
				this.DoAdd(value);
			}
		}

		/// <summary>
		/// Reads the source through GetFloatValues, which the integer, Int64 and float lists
		/// override.
		/// </summary>
		protected override void DoCopyFrom(IGEPListData ASource, int AIndex)
		{
			if (ASource.GetNullValues(AIndex))
			{
				this.Add(null);
				return;
			}
			this.Add(ASource.GetFloatValues(AIndex));
		}

		/// <summary>
		/// Null items sort before every value, and two values go to GEPUtils.CompareValue.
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

		/// <summary>
		/// A null argument matches the first null entry; for any other argument, null entries are
		/// skipped.
		/// </summary>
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
				// Matching uses CompareValue instead of ==. A number or a date (a datetime list
				// keeps OLE Automation dates) is taken as a double.
				double value = AValue is DateTime ? ((DateTime)AValue).ToOADate() : Convert.ToDouble(AValue);
				for (num = 0; num < base.Count; num++)
				{
					if (!base.GetNullValues(num) && (int)GEPUtils.CompareValue((double)this.FValues[num], value) == 0)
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
