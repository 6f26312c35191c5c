// Stand-in for ComponentOne C1Excel (C1.C1Excel), handing on to NPOI: the cell style the grid export sets
// (alignment and back colour). C1XLBook.Save turns each distinct style into one NPOI cell style.
using System.Drawing;

namespace C1.C1Excel
{
    public enum XLAlignHorzEnum { Undefined, Left, Center, Right }

    public enum XLAlignVertEnum { Undefined, Top, Center, Bottom }

    public class XLStyle
    {
        private readonly C1XLBook FBook;

        public XLStyle(C1XLBook ABook)
        {
            FBook = ABook;
            BackColor = Color.Empty;
        }

        public XLAlignHorzEnum AlignHorz { get; set; }

        public XLAlignVertEnum AlignVert { get; set; }

        /// <summary>Color.Empty leaves the cell unfilled.</summary>
        public Color BackColor { get; set; }
    }
}
