/*
 * Defines integer message codes for grid-style commands (navigation, row and column editing,
 * expanding and collapsing, clipboard and selection) and a test of whether a number belongs to
 * that set. Most commands have a matching query code. IsGrandMessage matches the five clipboard
 * and selection codes by value and everything else by three numeric ranges, so a new constant is
 * recognised only if it falls inside one of them.
 */
namespace Braletor.Common
{
    public class GrandMessages
    {
        /// <summary>
        /// GM_APPBASE lies outside every range that IsGrandMessage checks, so the test returns
        /// false for it.
        /// </summary>
        public const int GM_APPBASE = 0xbd0;
        public const int GM_BASE = 0x7e8;
        public const int GM_CLEAR = 0x303;
        public const int GM_COLLAPSE = 0x7f7;
        public const int GM_COLLAPSEALL = 0x7f9;
        public const int GM_COPY = 0x301;
        public const int GM_CUT = 0x300;
        public const int GM_DELETECOL = 0x7f1;
        public const int GM_DELETEROW = 0x7f3;
        public const int GM_DUPLICATEROW = 0x7f4;
        public const int GM_EXPAND = 0x7f6;
        public const int GM_EXPANDALL = 0x7f8;
        public const int GM_FIRST = 0x7ea;
        public const int GM_INSERTCOL = 0x7f0;
        public const int GM_INSERTROW = 0x7f2;
        public const int GM_LAST = 0x7eb;
        public const int GM_LEVELDOWN = 0x7fb;
        public const int GM_LEVELUP = 0x7fa;
        public const int GM_MOVEDOWN = 0x7ed;
        public const int GM_MOVELEFT = 0x7ee;
        public const int GM_MOVERIGHT = 0x7ef;
        public const int GM_MOVEUP = 0x7ec;
        public const int GM_NEXT = 0x7e9;
        public const int GM_PASTE = 0x302;
        public const int GM_PASTEASCHILD = 0x7fc;
        public const int GM_PREV = 0x7e8;
        /// <summary>
        /// For the commands from GM_PREV to GM_PASTEASCHILD, the query code is the command plus
        /// 0x32; for example, GM_ZAP 0x7f5 pairs with GM_QUERYZAP 0x827. The clipboard and
        /// selection queries form a separate block from 0x84c to 0x850. GM_SETCOLROW has no query
        /// code.
        /// </summary>
        public const int GM_QUERYCLEAR = 0x84f;
        public const int GM_QUERYCOLLAPSE = 0x829;
        public const int GM_QUERYCOLLAPSEALL = 0x82b;
        public const int GM_QUERYCUT = 0x84c;
        public const int GM_QUERYCOPY = 0x84d;
        public const int GM_QUERYDELETECOL = 0x823;
        public const int GM_QUERYDELETEROW = 0x825;
        public const int GM_QUERYDUPLICATEROW = 0x826;
        public const int GM_QUERYEXPAND = 0x828;
        public const int GM_QUERYEXPANDALL = 0x82a;
        public const int GM_QUERYFIRST = 0x81c;
        public const int GM_QUERYINSERTCOL = 0x822;
        public const int GM_QUERYINSERTROW = 0x824;
        public const int GM_QUERYLAST = 0x81d;
        public const int GM_QUERYLEVELDOWN = 0x82d;
        public const int GM_QUERYLEVELUP = 0x82c;
        public const int GM_QUERYMOVEDOWN = 0x81f;
        public const int GM_QUERYMOVELEFT = 0x820;
        public const int GM_QUERYMOVERIGHT = 0x821;
        public const int GM_QUERYMOVEUP = 0x81e;
        public const int GM_QUERYNEXT = 0x81b;
        public const int GM_QUERYPASTE = 0x84e;
        public const int GM_QUERYPASTEASCHILD = 0x82e;
        public const int GM_QUERYPREV = 0x81a;
        public const int GM_QUERYSETSEL = 0x850;
        public const int GM_QUERYZAP = 0x827;
        public const int GM_SETCOLROW = 0x7fd;
        public const int GM_SETSEL = 0xb1;
        public const int GM_ZAP = 0x7f5;

        public static bool IsGrandMessage(int msg)
        {
            // The clipboard codes and GM_SETSEL sit far below GM_BASE, so they are matched one by
            // one before the range checks.
            if ((msg == GM_CUT) || (msg == GM_COPY) || (msg == GM_PASTE) || (msg == GM_CLEAR) || (msg == GM_SETSEL))
            {
                return true;
            }
            // There are three inclusive ranges: commands from GM_BASE to GM_SETCOLROW, queries
            // from GM_QUERYPREV to GM_QUERYPASTEASCHILD, and GM_QUERYCUT to GM_QUERYSETSEL. For
            // example, 0x7f0 is true through the first range, while 0x82f falls in the gap between
            // the two query ranges and is false.
            return ((msg >= GM_BASE) && (msg <= GM_SETCOLROW)) || ((msg >= GM_QUERYPREV) && (msg <= GM_QUERYPASTEASCHILD)) || ((msg >= GM_QUERYCUT) && (msg <= GM_QUERYSETSEL));
        }
    }
}
