/*
 * Shared constants for grid display and layout: strings shown for password and null lookup values,
 * two marker characters, and sizing and margin values.
 */
namespace Braletor.BRITETIX.WinForm.Grids
{
    public class GSPDBGridConsts
    {
        public const string CPasswordCharValue = "******";
        public const string CLookUpNullvalDisplayStr = "=Null";
        public const char CExpressionMark = '&';
        public const char CLookupMark = '#';

        // from TCustomGrid
        public const int conMinColWidth = 10;
        public const int conIndent = 10;
        public const int conHalfWidth = 5;
        public const int conCheckBoxWidth = 13;
        public const int conListItemMargin = 4;
        /// <summary>
        /// 65535 is the largest unsigned 16-bit value.
        /// </summary>
        public const int CNoneRowHeight = 65535;
        public const int CQueryCellMargin = 3;
    }
}
