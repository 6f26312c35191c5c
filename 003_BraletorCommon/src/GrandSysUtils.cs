/*
 * Static helpers for null-tolerant unboxing, releasing COM or disposable objects, tolerance-based
 * comparison of doubles and dates, decimal rounding, week numbering, base-type name checks and
 * picking the first non-null argument. Comparison goes through one shared path: CompareValue and
 * SameValue call IsZero on the difference, which tests it against DefDoubleEpsilon (10^-12).
 * DoubleAdd hands its sum to Round. Nothing is cached, so the methods can be called in any order.
 */
using System;

namespace Braletor.Common {
    /// <summary>
    /// 应用工具模块，常见工具类的集合管理
    /// </summary>
    public class GrandSysUtils {
        ///<summary>convert tag property to int, return 0 if null</summary>
        public static int ChangeTagToInt(object tag) {
            if (tag == null)
                return 0;
            // This is an unboxing cast, so the tag must be a boxed int exactly; a boxed long,
            // short or string throws InvalidCastException.
            return (int)tag;
        }

        ///<summary>free a object from memory; isFinal - is call COM object's Marshal.FinalReleaseComObject</summary>
        public static int DisposeObject(object obj, bool isFinal = true) {
            // Return codes: -1 for null, the remaining COM reference count from the Marshal
            // release call, -100 after Dispose, and 0 for any other object.
            if (obj == null)
                return -1;
            if (System.Runtime.InteropServices.Marshal.IsComObject(obj)) {
                if (isFinal)
                    return System.Runtime.InteropServices.Marshal.FinalReleaseComObject(obj);
                else
                    return System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
            } else if (obj is IDisposable) {
                (obj as IDisposable).Dispose();
                return -100;
            } else {
                // This assigns only the local parameter; the caller's variable still holds its
                // reference.
                obj = null;
                return 0;
            }
        }

        /// <summary>定义精确度 -12为默认值</summary>
        public static double DefDoubleEpsilon = Math.Pow(10, -12);

        //精确度，与结果相关
        private const int CMAX_PRECISION = 12;

        /// <summary>检查实数是否为0
        /// 有12位小数，请务必作为"等于0"时业务检查的参考，其余别用
        /// </summary>
        public static bool IsZero(double value) {
            // Because DefDoubleEpsilon is a public static field, changing it also changes
            // SameValue, CompareValue and SameDateTime.
            return Math.Abs(value) < DefDoubleEpsilon;
        }
        
        /// <summary>判断两个值间的差是否小于0.01，不用相对误差，请慎用</summary>
        public static bool IsZero(double value1, double value2) {
            // The tolerance is absolute, so 1000.005 and 1000.0 count as equal, and so do 0.001
            // and 0.009.
            return Math.Abs(value1 - value2) < 0.01;
        }

        /// <summary>判断对象是否继承了指定的基类 - 按基类的FullName比较，不限制大小写
        /// </summary>
        /// <param name="AObject">带继承关系的类对象</param>
        public static bool IsInheritsFrom(object AObject, Type ABaseClass) {
            bool vResult = (ABaseClass != null) && IsInheritsFrom(AObject, ABaseClass.FullName);
            return vResult;
        }

        /// <summary>判断对象是否继承了指定的基类 - 按FullName比较，不限制大小写
        /// </summary>
        /// <param name="AObject">带继承关系的类对象</param>
        /// <param name="ABaseClassName">eg, System.Windows.Forms.Form</param>
        public static bool IsInheritsFrom(object AObject, string ABaseClassName) {
            bool vResult = false;
            if ((AObject == null) || (string.IsNullOrEmpty(ABaseClassName))) return vResult;

            // The walk starts at the object's own type, so an exact type match also returns true.
            // Only the BaseType chain is followed, so interface names never match.
            Type vBase = AObject.GetType();
            do {
                vResult = string.Equals(vBase.FullName, ABaseClassName, StringComparison.CurrentCultureIgnoreCase);
                if (vResult) return true;
                vBase = vBase.BaseType; //child class -> parent class
            } while (vBase != null);
            return vResult;
        }

        ///<summary>获取数字的小数部分</summary>
        public static double Frac(double p) {
            // The int cast truncates toward zero, so Frac(-2.75) is -0.75, not 0.25.
            return p - (int)p;
        }

        ///<summary>提供比较大小的物理公式，送入的参数可作为物理比较的值 </summary>
        public static int CompareValue(double A, int B) {
            // B is widened to double, so CompareValue(3.0000000000001, 3) returns 0 because the
            // difference is under 10^-12.
            if (SameValue(A, B)) return 0;
            return A < B ? -1 : 1;
        }
        
        ///<summary>提供比较大小的物理公式 0 = A, -1 = LessThanValue, 1 = GreaterThanValue</summary>
        public static int CompareValue(double A, double B) {
            if (SameValue(A, B)) return 0;
            return A < B ? -1 : 1;
        }

        ///<summary>提供判断是否相同的物理公式</summary>
        public static bool SameValue(double p, double p_2) {
            return IsZero(p_2-p);
        }

        ///<summary> returns true if the datetime components of A and B are the same
        ///存在精度问题，慎用  
        ///</summary>
        public static bool SameDateTime(DateTime dateTime, DateTime dateTime_2) {
            // ToOADate expresses each time in days, so the tolerance is 10^-12 of a day.
            return IsZero(dateTime_2.ToOADate() - dateTime.ToOADate());
        }

        ///<summary> returns -1/0/1 if A is less than/equal to/more than B
        /// 比较DateTime类型的数值大小，做毫秒级的精度数值比较
        /// </summary>
        public static int CompareValue(DateTime dateTime, DateTime dateTime_2) {
            TimeSpan dSpan = dateTime - dateTime_2;
            double dValue = dSpan.TotalMilliseconds;
            // A single tick is 0.0001 ms, far above the epsilon, so any nonzero difference gives
            // -1 or 1.
            if (IsZero(dValue)) return 0;
            return dValue < 0 ? -1 : 1;
        }

        //■ 浮点数加法计算的精度处理
        public static double DoubleAdd(double d1, double d2) {
            double vResult = 0;
            string vT1 = d1.ToString("0.####################");
            string vT2 = d2.ToString("0.####################");
            // This counts the digits after the last dot in each formatted value and keeps the
            // larger count. For 0.1 + 0.2 both counts are 1, so the raw sum 0.30000000000000004 is
            // rounded to 0.3.
            int i = Math.Max(vT1.Length - vT1.LastIndexOf('.') - 1, vT2.Length - vT2.LastIndexOf('.') - 1);
            vResult = Round(d1 + d2, i);
            return vResult;
        }

        //■ .NET的实现
        public static double Round(double value) {
            return Math.Round(value);
        }
        /// =====华丽的分割线，以下用来解决浮点数的精度问题===== 
        
        ///<summary>按精度舍入； ADecimal=0 取整(Math.Round)；=1表示保留一位小数，=2保留两位小数，以此类推；负数表示舍入到十位、百位... </summary>
        public static double Round(double value, int ADecimal) {
            double tempValue;
            if (ADecimal > 0) { // Fomat Value‘s Decimal
                //提取12位精度数值
                tempValue = Math.Round(value, CMAX_PRECISION, MidpointRounding.AwayFromZero);
                if (ADecimal > CMAX_PRECISION) return tempValue; //小数位超过12位，精度为12
                return Math.Round(tempValue, ADecimal, MidpointRounding.AwayFromZero);
            }
            //else...
            if (ADecimal == 0) { //format value,取整
                // Math.Round without a mode rounds midpoints to even, so 2.5 gives 2, unlike the
                // away-from-zero rule used for positive ADecimal.
                return Round(value);
            }
            // Negative input is mirrored so that the +0.5 truncation rounds away from zero on both
            // sides. For -1250 with ADecimal -2: 1250 * 0.01 + 0.5 = 13, giving 1300, then -1300.
            bool isNagative = false;
            if (value < 0) {
                isNagative = true;
                value = -value;
            }
            double tempRound = 1;
            var AFormSize = Math.Abs(ADecimal);
            for (int i = 1; i <= AFormSize; i++)
                tempRound = tempRound / 10;
            // The int cast truncates the shifted value, so the +0.5 makes this round half up on
            // the magnitude.
            var vI = (int)(value * tempRound + 0.5f);//四舍五入，多出的部分为舍入部分
            value = vI / tempRound;
            if (isNagative) {
                value = -value;
            }
            return value;
        }

        ///<summary>返回当前指定时间是自然年当中的第几个星期，年初不满一周的天数算作第0周</summary>
        public static int WeekofYear(DateTime dtime) {
            var weekCount = 0;
            var yearfirstDay = DateTime.Parse(dtime.Year.ToString() + "-1-1");
            var firstDay = yearfirstDay.DayOfWeek;
            // The count grows at the first Sunday and every 7 days after. If January 1 is
            // Wednesday (3), days 1 to 4 return 0, day 5 returns 1 and day 12 returns 2.
            for (int i = (7 - (int)firstDay) % 7 + 1; i <= dtime.DayOfYear; i += 7) {
                weekCount++;
            }
            return weekCount;
        }

        /// <summary>获取第一个不为null的变量, T:可以是结构/类/指针/数组...</summary>
        public static T Coalesce<T>(params T[] args) {
            // The last argument is returned without a check, so it acts as the fallback even when
            // it is null. For example, Coalesce(null, "a", "b") returns "a", and Coalesce(null,
            // null) returns null.
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] != null) return args[i];
            return args[args.Length - 1];
        }
    }
}
