/*
 * Collects static string helpers that share no state: GB2312-based Base64 and byte conversion,
 * bool and number parsing with fallbacks, tolerant double comparison, zh-cn date parsing and
 * formatting, Chinese numerals and capital currency text, quoting and unquoting, hex conversion,
 * and counting and searching inside strings. A few methods chain: AnsiStrToUniStr and
 * UniStrToAnsiStr wrap Base64Decode and Base64Encode. CurrToChnNum hands the magnitude to ToUpper,
 * which builds the text from Getupper and Getint, and QuoteDatetime goes through DateTimeToChsStr
 * and QuoteDatetimeStr. Wherever no encoding is given, GB2312 is used.
 */
namespace Braletor.Common
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;

    public class GrandStrUtils
    {
        /// <summary>
        /// Base64-decodes S and reads the bytes as GB2312; an empty string returns empty without
        /// decoding. Input that is not valid Base64 raises the FormatException from
        /// Convert.FromBase64String.
        /// </summary>
        public static string AnsiStrToUniStr(string S)
        {
            string str = "";
            if (S != "")
            {
                string str2 = Base64Decode(S, null);
                str = str2;
            }
            return str;
        }

        public static string BoolToStr(bool p, bool defvalue)
        {
            return BoolToStrDef(p, defvalue);
        }

        /// <summary>
        /// defValue is not a fallback but selects the text form: true gives True or False, and
        /// false gives -1 or 0.
        /// </summary>
        public static string BoolToStrDef(bool S, bool defValue)
        {
            string str;
            if (defValue)
            {
                if (S)
                {
                    str = "True";
                    return str;
                }
                str = "False";
                return str;
            }
            if (S)
            {
                str = "-1";
            }
            else
            {
                str = "0";
            }
            return str;
        }

        /// <summary>
        /// Reverses Str2Bytes by decoding GB2312 bytes into a string.
        /// </summary>
        public static string Bytes2Str(byte[] value)
        {
            return Encoding.GetEncoding("GB2312").GetString(value);
        }

        /// <summary>
        /// A null encoding means GB2312. Base64Encode uses the same default, so the two round-trip
        /// when both are called without an encoding.
        /// </summary>
        public static string Base64Decode(string AFieldData, Encoding encoding = null)
        {
            byte[] inArray = Convert.FromBase64String(AFieldData);
            if (encoding == null)
            {
                encoding = Encoding.GetEncoding("GB2312");
            }
            return encoding.GetString(inArray);
        }

        public static string Base64Encode(string AFieldData, Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.GetEncoding("GB2312");
            }
            byte[] bytes = encoding.GetBytes(AFieldData);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Returns -1, 0 or 1. An Epsilon of 0 is replaced by a relative tolerance of 1e-12 times
        /// the smaller magnitude, never below 1e-12. For example, A = 1e6 and B = 1e6 + 1e-7 give
        /// Epsilon 1e-6, so the difference falls within it and 0 is returned; A = 1 and B = 1.1
        /// give Epsilon 1e-12 and return -1.
        /// </summary>
        public static int CompareValue(double A, double B, double Epsilon = 0.0)
        {
            if (Epsilon == 0.0)
            {
                Epsilon = Math.Max((double) (Math.Min(Math.Abs(A), Math.Abs(B)) * 1E-12), (double) 1E-12);
            }
            // The values count as equal when their distance is at most Epsilon; otherwise the sign
            // of A - B decides the result.
            if (!(A > B ? (A - B <= Epsilon) : (B - A <= Epsilon)))
            {
                return A < B ? -1 : 1;
            }
            return 0;
        }

        /// <summary>
        /// Tries the current culture first. On failure it retries with zh-cn formats after turning
        /// backslashes and slashes into dashes, with extra whitespace allowed. If both attempts
        /// fail, it throws a FormatException that quotes the input.
        /// </summary>
        public static DateTime ChsStrToDateTime(string s)
        {
            DateTime time;
            if (!DateTime.TryParse(s, out time))
            {
                DateTimeFormatInfo dtFormat = new CultureInfo("zh-cn", true).DateTimeFormat;
                if (!DateTime.TryParse(s.Replace('\\', '-').Replace('/', '-'), dtFormat, DateTimeStyles.AllowWhiteSpaces, out time))
                {
                    throw new FormatException(string.Format("\"{0}\"不是合法的日期时间", s));
                }
            }
            return time;
        }

        /// <summary>
        /// Magnitudes under GrandSysUtils.DefDoubleEpsilon give the zero-yuan text. A negative
        /// amount gets the negative prefix, and its absolute value is converted by ToUpper.
        /// </summary>
        public static string CurrToChnNum(double Currnum)
        {
            string str = "";
            if (Math.Abs(Currnum) < GrandSysUtils.DefDoubleEpsilon)
            {
                str = "零元整";
                return str;
            }
            if (Currnum < 0.0)
            {
                str = "负";
            }
            return (str + ToUpper(Math.Abs(Currnum)));
        }

        /// <summary>
        /// Formats d to two decimals and left-pads it with '0' to 15 characters. Indexes 0-3, 4-7
        /// and 8-11 are the 亿, 万 and 元 groups of four digits, index 12 is the point and 13-14 are
        /// the fraction; any text longer than 15 characters returns an empty string. For example,
        /// 1234.5 becomes 000000001234.50, the empty upper groups leave 零零壹仟贰佰叁拾肆元, the leading
        /// zeros are trimmed, and 伍角整 is appended.
        /// </summary>
        public static string ToUpper(double d)
        {
            if (d == 0.0)
            {
                return "零元整";
            }
            // The custom format has no required integer digit, so 0.5 gives .50 and all three
            // integer groups come out as zeros after padding.
            string str = d.ToString("####.00");
            if (str.Length > 15)
            {
                return "";
            }
            str = new string('0', 15 - str.Length) + str;
            string yiPart = str.Substring(0, 4);
            string wanPart = str.Substring(4, 4);
            string yuanPart = str.Substring(8, 4);
            string fraction = str.Substring(13, 2);
            string yiUpper = Getupper(yiPart, "亿");
            string wanUpper = Getupper(wanPart, "万");
            string yuanUpper = Getupper(yuanPart, "元");
            string zeroAfterYi = "";
            string zeroAfterWan = "";
            // A 零 is placed between two groups when the higher group ends in 0 or the lower group
            // starts with 0. This also happens when a group is entirely zero.
            if ((str[3] == '0') || (str[4] == '0'))
            {
                zeroAfterYi = "零";
            }
            if ((str[7] == '0') || (str[8] == '0'))
            {
                zeroAfterWan = "零";
            }
            string result = yiUpper + zeroAfterYi + wanUpper + zeroAfterWan + yuanUpper;
            // These two loops strip the leading and trailing runs of 零. A result made only of 零 is
            // left untouched by both loops.
            for (int i = 0; i < result.Length; i++)
            {
                if (result[i].ToString() != "零")
                {
                    result = result.Substring(i);
                    break;
                }
            }
            for (int j = result.Length - 1; j > -1; j--)
            {
                if (result[j].ToString() != "零")
                {
                    result = result.Substring(0, j + 1);
                    break;
                }
            }
            if (result[result.Length - 1].ToString() != "元")
            {
                result = result + "元";
            }
            // This is reached when the integer part is 0: the two separator zeros and the appended
            // 元 are dropped so only the fraction remains. For example, 0.5 ends as 伍角整.
            if (result == "零零元")
            {
                result = "";
            }
            if (fraction == "00")
            {
                result = result + "整";
            }
            else
            {
                // A zero 角 digit is written as a bare 零 so the 分 digit reads correctly, giving 零伍分
                // for .05. A zero 分 digit ends the text with 整.
                string digit = Getint(fraction[0].ToString());
                if (digit == "零")
                {
                    result = result + digit;
                }
                else
                {
                    result = result + digit + "角";
                }
                digit = Getint(fraction[1].ToString());
                if (digit == "零")
                {
                    result = result + "整";
                }
                else
                {
                    result = result + digit + "分";
                }
            }
            // Removes the 零 left at the front when the integer part was empty and only the 分 digit
            // is nonzero, so 0.05 gives 伍分.
            if (result[0].ToString() == "零")
            {
                result = result.Substring(1);
            }
            return result;
        }

        /// <summary>
        /// Spells one four-digit group with 仟, 佰 and 拾 and appends the unit strDW; 0000 returns an
        /// empty string without the unit. Below the thousands place, a zero is written only right
        /// after a nonzero digit, and any leading or trailing 零 is then trimmed. For example, 1005
        /// gives 壹仟零伍, 0230 gives 贰佰叁拾 and 1200 gives 壹仟贰佰.
        /// </summary>
        private static string Getupper(string str, string strDW)
        {
            if (str == "0000")
            {
                return "";
            }
            string result = "";
            string thousands = Getint(str[0].ToString());
            string hundreds = Getint(str[1].ToString());
            string tens = Getint(str[2].ToString());
            string units = Getint(str[3].ToString());
            if (thousands != "零")
            {
                result = result + thousands + "仟";
            }
            else
            {
                result = result + thousands;
            }
            if (hundreds != "零")
            {
                result = result + hundreds + "佰";
            }
            else if (thousands != "零")
            {
                result = result + hundreds;
            }
            if (tens != "零")
            {
                result = result + tens + "拾";
            }
            else if (hundreds != "零")
            {
                result = result + tens;
            }
            if (units != "零")
            {
                result = result + units;
            }
            if (result[0].ToString() == "零")
            {
                result = result.Substring(1);
            }
            if (result[result.Length - 1].ToString() == "零")
            {
                result = result.Substring(0, result.Length - 1);
            }
            return result + strDW;
        }

        /// <summary>
        /// Maps one digit character to its capital numeral; any other string yields an empty
        /// string.
        /// </summary>
        private static string Getint(string c)
        {
            string str = "";
            switch (c)
            {
                case "0":
                    str = "零";
                    break;

                case "1":
                    str = "壹";
                    break;

                case "2":
                    str = "贰";
                    break;

                case "3":
                    str = "叁";
                    break;

                case "4":
                    str = "肆";
                    break;

                case "5":
                    str = "伍";
                    break;

                case "6":
                    str = "陆";
                    break;

                case "7":
                    str = "柒";
                    break;

                case "8":
                    str = "捌";
                    break;

                case "9":
                    str = "玖";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Produces the date only; the time of day is dropped.
        /// </summary>
        public static string DateTimeToChsStr(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Unquotes text in the form QuotedStr produces. It removes a leading ch, plus a trailing
        /// ch when present, then collapses each doubled ch to one. Null or empty input returns
        /// null. For example, 'it''s' gives it's.
        /// </summary>
        public static string DequotedStr(string str, char ch = '\'')
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }
            if (str[0] == ch)
            {
                if (str[str.Length - 1] == ch)
                {
                    str = str.Substring(1, str.Length - 2);
                }
                else
                {
                    str = str.Substring(1);
                }
            }
            return str.Replace(ch.ToString() + ch, ch.ToString());
        }

        /// <summary>
        /// p_2 is an OLE Automation date value; it is converted by DateTime.FromOADate and
        /// formatted with the format string p.
        /// </summary>
        public static string FormatDateTime(string p, double p_2)
        {
            return System.DateTime.FromOADate(p_2).ToString(p);
        }

        public static string FormatFloat(string p, double p_2)
        {
            return p_2.ToString(p);
        }

        /// <summary>
        /// Delegates to Hz2Py.ChineseSpell, passing ',' as the second argument.
        /// </summary>
        public static string GetHZPY(string S)
        {
            return Hz2Py.ChineseSpell(S, ',');
        }

        /// <summary>
        /// Characters that encode to more than one byte in GB2312 are looked up in an
        /// ascending table of code boundaries, and the index of the matching range becomes a
        /// lowercase letter from 'a'. Single-byte characters are copied as they are.
        /// </summary>
        public static string GetSpell(string cn)
        {
            string str = "";
            char[] chArray = cn.ToCharArray();
            int index = 0;
            while (true)
            {
                if (index >= chArray.Length)
                {
                    break;
                }
                byte[] bytes = Encoding.GetEncoding("GB2312").GetBytes(chArray[index].ToString());
                if (bytes.Length > 1)
                {
                    int num4 = bytes[0];
                    int num5 = bytes[1];
                    // Combines the two GB2312 bytes into one code, with the lead byte high, for
                    // comparison against the boundary table.
                    int num6 = (num4 << 8) + num5;
                    int[] numArray1 = new int[] { 0xb0a1, 0xb0c5, 0xb2c1, 0xb4ee, 0xb6ea, 0xb7a2, 0xb8c1, 0xb9fe, 0xbbf7, 0xbbf7, 0xbfa6, 0xc0ac, 0xc2e8, 0xc4c3, 0xc5b6, 0xc5be, 0xc6da, 0xc8bb, 0xc8f6, 0xcbfa, 0xcdda, 0xcdda, 0xcdda, 0xcef4, 0xd1b9, 0xd4d1 };
                    int[] numArray2 = numArray1;
                    int letter = 0;
                    while (true)
                    {
                        if (letter >= 0x1a)
                        {
                            break;
                        }
                        // Range letter runs from table[letter] up to, but not including,
                        // table[letter + 1]. The last index, 0x19, has no next entry, so it ends
                        // at 0xd7fa instead.
                        int num1 = 0xd7fa;
                        if (letter != 0x19)
                        {
                            num1 = numArray2[letter + 1];
                        }
                        // Codes below the first boundary, or at or above 0xd7fa, match no range
                        // and add nothing. Two equal neighbouring boundaries make an empty range,
                        // so that letter never appears.
                        if ((numArray2[letter] <= num6) && (num6 < num1))
                        {
                            // Byte 0x41 + letter is 'A' + letter in ASCII, lowered, so index 0
                            // gives 'a'.
                            str = str + Encoding.Default.GetString(new byte[] { (byte) (0x41 + letter) }).ToLower();
                        }
                        letter++;
                    }
                }
                else
                {
                    str = str + chArray[index];
                }
                index++;
            }
            return str;
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, high nybble first, so {0x0F, 0xA0} gives 0FA0.
        /// </summary>
        public static string ToHex(byte[] data)
        {
            char[] chArray = new char[data.Length * 2];
            for (int i = 0; i < data.Length; i++)
            {
                chArray[i * 2] = ToNybble(data[i] >> 4);
                chArray[(i * 2) + 1] = ToNybble(data[i] & 15);
            }
            return new string(chArray);
        }

        /// <summary>
        /// Accepts an optional lowercase 0x prefix and hex digits in either case. The length check
        /// counts the prefix, which has two characters and so leaves the parity unchanged; an odd
        /// length throws ArgumentException. For example, 0x1aFF gives offset 2 and the bytes 0x1A
        /// and 0xFF.
        /// </summary>
        public static byte[] ParseHex(string hex)
        {
            int offset = hex.StartsWith("0x") ? 2 : 0;
            if ((hex.Length % 2) != 0)
            {
                throw new ArgumentException("Invalid length: " + hex.Length);
            }
            byte[] buffer = new byte[(hex.Length - offset) / 2];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = (byte) ((ParseNybble(hex[offset]) << 4) | ParseNybble(hex[offset + 1]));
                offset += 2;
            }
            return buffer;
        }

        /// <summary>
        /// Only 0-15 are valid; 10-15 become 'A' to 'F'.
        /// </summary>
        private static char ToNybble(int v)
        {
            if ((v >= 0) && (v <= 9))
            {
                return (char) (v + '0');
            }
            if ((v >= 10) && (v <= 15))
            {
                return (char) ((v + 'A') - 10);
            }
            throw new ArgumentException("Invalid hex digit: " + v);
        }

        /// <summary>
        /// Returns 0-15 for the characters 0-9, A-F or a-f; any other character throws
        /// ArgumentException.
        /// </summary>
        private static int ParseNybble(char c)
        {
            if ((c >= '0') && (c <= '9'))
            {
                return c - '0';
            }
            if ((c >= 'A') && (c <= 'F'))
            {
                return (c - 'A') + 10;
            }
            if ((c >= 'a') && (c <= 'f'))
            {
                return (c - 'a') + 10;
            }
            throw new ArgumentException("Invalid hex digit: " + c);
        }

        /// <summary>
        /// Returns AIndent spaces; a count of zero or less gives an empty string.
        /// </summary>
        public static string Indent(int AIndent)
        {
            StringBuilder builder = new StringBuilder();
            int num = AIndent;
            while (num-- > 0)
            {
                builder.Append(" ");
            }
            return builder.ToString();
        }

        /// <summary>
        /// bool.TryParse accepts only the words true and false, in any case and with surrounding
        /// whitespace; digits such as 1 are rejected.
        /// </summary>
        public static bool IsBoolean(string s)
        {
            bool flag;
            return bool.TryParse(s, out flag);
        }

        /// <summary>
        /// Null or empty text is rejected before parsing; the parse itself uses the current
        /// culture.
        /// </summary>
        public static bool IsInt64(string str)
        {
            long num;
            return (!string.IsNullOrEmpty(str) && long.TryParse(str, out num));
        }

        public static bool IsInteger(string s)
        {
            int num;
            return int.TryParse(s, out num);
        }

        /// <summary>
        /// The result depends on the culture, because the current culture's decimal and group
        /// separators apply.
        /// </summary>
        public static bool IsNumeric(string value)
        {
            double num;
            return double.TryParse(value, out num);
        }

        /// <summary>
        /// Uses only the zh-cn fallback of ChsStrToDateTime, without first trying the current
        /// culture, so the two methods can disagree on the same text.
        /// </summary>
        public static bool IsValidDateTime(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }
            DateTimeFormatInfo dtFormat = new CultureInfo("zh-cn", true).DateTimeFormat;
            DateTime time;
            return DateTime.TryParse(s.Replace('\\', '-').Replace('/', '-'), dtFormat, DateTimeStyles.AllowWhiteSpaces, out time);
        }

        public static bool IsValidURL(string sampleURL)
        {
            return sampleURL.StartsWith("http://");
        }

        /// <summary>
        /// Counts leading characters whose code is at most a space, which includes control
        /// characters; an all-blank string returns its full length.
        /// </summary>
        public static int LeftSpace(string text)
        {
            int num = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] > ' ')
                {
                    break;
                }
                num++;
            }
            return num;
        }

        /// <summary>
        /// Spells 1 to 99 in ordinary Chinese numerals and throws for anything else. The units
        /// digit is spelled first and the tens word is put in front, so 25 gives 二十五, 10 gives 十
        /// and 7 gives 七.
        /// </summary>
        public static string Num2CChar(int n)
        {
            string str = "参数{0}值非法!";
            string str2 = "";
            if ((n < 1) || (n > 0x63))
            {
                throw new Exception(string.Format(str, n.ToString()));
            }
            int num = n % 10;
            switch (num)
            {
                case 0:
                    str2 = "";
                    break;

                case 1:
                    str2 = "一";
                    break;

                case 2:
                    str2 = "二";
                    break;

                case 3:
                    str2 = "三";
                    break;

                case 4:
                    str2 = "四";
                    break;

                case 5:
                    str2 = "五";
                    break;

                case 6:
                    str2 = "六";
                    break;

                case 7:
                    str2 = "七";
                    break;

                case 8:
                    str2 = "八";
                    break;

                case 9:
                    str2 = "九";
                    break;
            }
            num = n / 10;
            switch (num)
            {
                case 1:
                    str2 = "十" + str2;
                    break;

                case 2:
                    str2 = "二十" + str2;
                    break;

                case 3:
                    str2 = "三十" + str2;
                    break;

                case 4:
                    str2 = "四十" + str2;
                    break;

                case 5:
                    str2 = "五十" + str2;
                    break;

                case 6:
                    str2 = "六十" + str2;
                    break;

                case 7:
                    str2 = "七十" + str2;
                    break;

                case 8:
                    str2 = "八十" + str2;
                    break;

                case 9:
                    str2 = "九十" + str2;
                    break;
            }
            return str2;
        }

        /// <summary>
        /// Reverses the characters so Num2ChsNum can read groups of four from the units end,
        /// starting at index 0. Null and empty input come back unchanged.
        /// </summary>
        private static string Num2ChsNum_ConvertStr(string AConvert)
        {
            if (string.IsNullOrEmpty(AConvert))
            {
                return AConvert;
            }
            char[] array = AConvert.ToCharArray();
            Array.Reverse(array);
            return new string(array);
        }

        /// <summary>
        /// Finds the decimal point by searching Convert.ToString(Arabic) for '.', which uses the
        /// current culture. The sign is stripped and re-added as 负. The integer part is reversed
        /// and spelled four digits at a time, with 万, 亿 and 兆 between groups, and each fraction
        /// digit is written after 点.
        /// </summary>
        public static string Num2ChsNum(double Arabic)
        {
            string chsNum_ConvertStr;
            string str4;
            string str5;
            // flag is true when the digit just handled was zero, or before any digit has been
            // handled; it is not reset between groups.
            bool flag = true;
            bool flag2 = false;
            string s = Convert.ToString(Arabic);
            if (s[0] == '-')
            {
                flag2 = true;
                s = s.Substring(1);
            }
            int index = s.IndexOf('.');
            if (index < 0)
            {
                chsNum_ConvertStr = Num2ChsNum_ConvertStr(s);
            }
            else if (index > 0)
            {
                chsNum_ConvertStr = Num2ChsNum_ConvertStr(s.Substring(0, index));
            }
            else
            {
                chsNum_ConvertStr = Num2ChsNum_ConvertStr(string.Empty);
            }
            string str3 = "";
            int startIndex = 0;
            // This is the index of the last group of four: 0 for up to four digits and 1 for five
            // to eight.
            int num4 = (chsNum_ConvertStr.Length - 1) / 4;
            while (startIndex <= num4)
            {
                str4 = chsNum_ConvertStr.Substring(startIndex * 4, Math.Min(4, chsNum_ConvertStr.Length - startIndex * 4));
                str5 = "";
                for (int i = 1; i <= str4.Length; i++)
                {
                    int num5 = str4[i - 1] - '0';
                    // A zero adds 零 only when the digit below it was nonzero and it is not in the
                    // units place, so a run of zeros yields one 零. For example, 1005 reversed is
                    // 5001: it gives 五, then 零五, the next zero adds nothing, and 1 makes 一千零五.
                    if (num5 == 0)
                    {
                        if (!flag && (i != 1))
                        {
                            str5 = "零" + str5;
                        }
                        flag = true;
                        continue;
                    }
                    switch (i)
                    {
                        case 2:
                            str5 = "十" + str5;
                            break;

                        case 3:
                            str5 = "百" + str5;
                            break;

                        case 4:
                            str5 = "千" + str5;
                            break;
                    }
                    str5 = "零一二三四五六七八九".Substring(num5, 1) + str5;
                    flag = false;
                }
                // An all-zero group puts one 零 in front of the lower groups already written,
                // unless none have been written or one is already there.
                if (str5.Length == 0)
                {
                    if ((str3.Length > 0) && (str3.Substring(0, 1) != "零"))
                    {
                        str3 = "零" + str3;
                    }
                }
                else
                {
                    switch (startIndex)
                    {
                        case 0:
                            str3 = str5;
                            break;

                        case 1:
                            str3 = str5 + "万" + str3;
                            break;

                        case 2:
                            str3 = str5 + "亿" + str3;
                            break;

                        case 3:
                            str3 = str5 + "兆" + str3;
                            break;
                    }
                }
                startIndex++;
            }
            if (index > 0)
            {
                str3 = str3 + "点";
                for (int j = index + 1; j < s.Length; j++)
                {
                    int num7 = s[j] - '0';
                    str3 = str3 + "零一二三四五六七八九".Substring(num7, 1);
                }
            }
            // An integer 0 with no fraction spells nothing, so it becomes 零.
            if (str3.Length == 0)
            {
                str3 = "零";
            }
            // Drops the leading 一 of 一十, so 12 reads 十二 rather than 一十二.
            if (str3.StartsWith("一十"))
            {
                str3 = str3.Substring(1);
            }
            // An integer part of 0 spells nothing, so 0.5 would start with 点; a 零 is put in front
            // to give 零点五.
            if (str3.Substring(0, 1) == "点")
            {
                str3 = "零" + str3;
            }
            if (flag2)
            {
                str3 = "负" + str3;
            }
            return str3;
        }

        /// <summary>
        /// Wraps string.IndexOf with a zero-based start offset and returns -1 when nothing is
        /// found.
        /// </summary>
        public static int PosExW(string SubStr, string S, int Offset)
        {
            return S.IndexOf(SubStr, Offset);
        }

        public static int PosN(char delimiter, string srcStr, int times)
        {
            return PosN(delimiter.ToString(), srcStr, times);
        }

        /// <summary>
        /// Returns the zero-based index of the times-th occurrence of delimiter. It returns -1 for
        /// empty inputs, for times below 1 or when there are too few occurrences. The index is the
        /// sum of the lengths of the first times segments from Split plus times - 1 delimiters. For
        /// a,bb,c with times 2, that is 1 + 2 + 1 = 4.
        /// </summary>
        public static int PosN(string delimiter, string srcStr, int times)
        {
            if ((string.IsNullOrEmpty(delimiter) || string.IsNullOrEmpty(srcStr)) || (times < 1))
            {
                return -1;
            }
            string[] strArray = srcStr.Split(new string[] { delimiter }, StringSplitOptions.None);
            // Split yields one more segment than there are occurrences, so Length - 1 is the
            // occurrence count.
            if ((strArray.Length - 1) < times)
            {
                return -1;
            }
            int num = delimiter.Length * (times - 1);
            for (int i = 0; i < times; i++)
            {
                num += strArray[i].Length;
            }
            return num;
        }

        /// <summary>
        /// Wraps str in ch and doubles each ch inside it, so it's gives 'it''s'; null stays null.
        /// DequotedStr reverses this.
        /// </summary>
        public static string QuotedStr(string str, char ch = '\'')
        {
            if (str == null)
            {
                return null;
            }
            return (ch + str.Replace(ch.ToString(), ch.ToString() + ch) + ch);
        }

        public static string QuoteDatetime(DateTime datetime)
        {
            return QuoteDatetimeStr(DateTimeToChsStr(datetime));
        }

        /// <summary>
        /// Null or empty input gives an empty string rather than a pair of quotes.
        /// </summary>
        public static string QuoteDatetimeStr(string datetimestr)
        {
            if (string.IsNullOrEmpty(datetimestr))
            {
                return "";
            }
            return string.Format("\"{0}\"", datetimestr);
        }

        public static string QuoteSquareBracket(string AStr)
        {
            return string.Format("[{0}]", AStr);
        }

        /// <summary>
        /// Each item goes through QuotedStr and is followed by a comma, including the last item. An
        /// array of a and b gives ['a','b',], and an empty array gives [].
        /// </summary>
        public static string QuoteSquareBracket(string[] AStr)
        {
            string str = "[";
            foreach (string str2 in AStr)
            {
                str = str + QuotedStr(str2, '\'') + ",";
            }
            return (str + "]");
        }

        /// <summary>
        /// Counts trailing characters whose code is at most a space, mirroring LeftSpace from the
        /// other end.
        /// </summary>
        public static int RightSpace(string text)
        {
            int num = 0;
            for (int i = text.Length - 1; i >= 0; i--)
            {
                if (text[i] > ' ')
                {
                    break;
                }
                num++;
            }
            return num;
        }

        /// <summary>
        /// Null gives an empty string, and a count at or above the length returns the whole string.
        /// </summary>
        public static string RightStr(string str, int count)
        {
            if (str == null)
            {
                return string.Empty;
            }
            if (str.Length <= count)
            {
                return str;
            }
            return str.Substring(str.Length - count);
        }

        /// <summary>
        /// Scans from the end and remembers each index that is not the delimiter, stopping at the
        /// first delimiter; the result is the index just after the last delimiter. For example,
        /// a/bc gives 2. A string without the delimiter gives 0, and an empty string or one ending
        /// in the delimiter gives -1.
        /// </summary>
        public static int RPos(char delimiter, string source)
        {
            int num2 = -1;
            for (int i = source.Length - 1; i >= 0; i--)
            {
                if (source[i] == delimiter)
                {
                    break;
                }
                num2 = i;
            }
            return num2;
        }

        /// <summary>
        /// Compares case-insensitively under the current culture. With allowNull, null counts as an
        /// empty string. Without it, any null makes the result false, even when both values are
        /// null.
        /// </summary>
        public static bool SameText(string value1, string value2, bool allowNull = true)
        {
            if (!allowNull && ((value1 == null) || (value2 == null)))
            {
                return false;
            }
            if (value1 == null)
            {
                value1 = string.Empty;
            }
            if (value2 == null)
            {
                value2 = string.Empty;
            }
            return (string.Compare(value1, value2, true) == 0);
        }

        public static int Occurs(char delimiter, string srcStr)
        {
            if (srcStr == null)
            {
                return 0;
            }
            int num = 0;
            for (int i = 0; i < srcStr.Length; i++)
            {
                if (srcStr[i] == delimiter)
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Counts non-overlapping matches, because each search resumes after the previous match, so
        /// aa in aaaa counts 2. A null on either side gives 0, and a one-character subStr is passed
        /// to the char overload.
        /// </summary>
        public static int Occurs(string subStr, string srcStr)
        {
            if ((subStr == null) || (srcStr == null))
            {
                return 0;
            }
            int num = 0;
            int startIndex = 0;
            int length = subStr.Length;
            if (length == 1)
            {
                return Occurs(subStr[0], srcStr);
            }
            while (true)
            {
                startIndex = srcStr.IndexOf(subStr, startIndex);
                if (startIndex < 0)
                {
                    break;
                }
                num++;
                startIndex += length;
            }
            return num;
        }

        /// <summary>
        /// A count of zero or less gives an empty string; StringOfStr behaves the same way for
        /// whole strings.
        /// </summary>
        public static string StringOfChar(char ch, int count)
        {
            string text = "";
            for (int i = 0; i < count; i++)
            {
                text = text + ch;
            }
            return text;
        }

        public static string StringOfStr(string text, int count)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                builder.Append(text);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the GB2312 bytes of value; Bytes2Str converts them back.
        /// </summary>
        public static byte[] Str2Bytes(string value)
        {
            return Encoding.GetEncoding("GB2312").GetBytes(value);
        }

        /// <summary>
        /// Returns defValue for null or unparsable text, with the current culture applied;
        /// StrToIntDef and StrToBoolDef follow the same pattern.
        /// </summary>
        public static double StrToFloatDef(string s, double defValue)
        {
            double num;
            if (!double.TryParse(s, out num))
            {
                num = defValue;
            }
            return num;
        }

        /// <summary>
        /// Throws a plain Exception, not a FormatException, when value does not parse.
        /// </summary>
        public static int StrToInt(string value)
        {
            int num;
            bool flag = false;
            flag = int.TryParse(value, out num);
            if (flag)
            {
                return num;
            }
            throw new Exception("can not convert this string to integer");
        }

        public static int StrToIntDef(string s, int defValue)
        {
            int num;
            if (!int.TryParse(s, out num))
            {
                num = defValue;
            }
            return num;
        }

        public static bool StrToBoolDef(string S, bool defValue)
        {
            bool flag;
            if (!bool.TryParse(S, out flag))
            {
                return defValue;
            }
            return flag;
        }

        /// <summary>
        /// Returns a new array of the same length. When IgnoreSpaceBeforeEqualSign is true, every
        /// whitespace character is removed. When it is false, only whitespace runs directly before
        /// or after '=' are removed, so a = b c becomes a=b c.
        /// </summary>
        public static string[] TrimSpaceAllToArray(string[] str, bool IgnoreSpaceBeforeEqualSign = true)
        {
            string[] strArray = new string[str.Length];
            for (int i = 0; i < str.Length; i++)
            {
                strArray[i] = IgnoreSpaceBeforeEqualSign ? Regex.Replace(str[i], @"\s", "") : Regex.Replace(str[i], @"\s+(?=\=)|(?<=\=)\s+", string.Empty);
            }
            return strArray;
        }

        public static string TrimSpaceAll(string str)
        {
            return Regex.Replace(str, @"\s", "");
        }

        public static bool UrlExtract(string sampleURL, out int port)
        {
            Regex regex = new Regex(@"^(?<proto>\w+)://[^/]+?:(?<port>\d+)?/", RegexOptions.Compiled);
            string input = regex.Match(sampleURL).Groups["port"].Value;
            if (!int.TryParse(input, out port))
            {
                port = 0x1f90;
            }
            return regex.IsMatch(sampleURL);
        }

        /// <summary>
        /// Encodes S as GB2312 and then as Base64; null or empty input gives an empty string.
        /// AnsiStrToUniStr reverses this.
        /// </summary>
        public static string UniStrToAnsiStr(string S)
        {
            string str;
            if (string.IsNullOrEmpty(S))
            {
                str = "";
            }
            else
            {
                string str2 = Base64Encode(S, null);
                str = str2;
            }
            return str;
        }
    }
}
