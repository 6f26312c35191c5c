/*
 * Holds a view node together with its position, level and display level as plain settable values
 * with no validation. The collection is an ordinary list of these entries, and the header and
 * total entry types below derive from the entry type without adding members.
 */
namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 视图关联信息
    /// </summary>
    public class AssocInfo
    {
        private ViewNode _ViewNode;

        private int _Position;

        private int _Level;

        /// <summary>
        /// Stored apart from Level, and nothing here keeps the two values equal.
        /// </summary>
        private int _DisplayLevel;

        public ViewNode ViewNode
        {
            get { return _ViewNode; }
            set { _ViewNode = value; }
        }

        public int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        public int Level
        {
            get { return _Level; }
            set { _Level = value; }
        }

        public int DisplayLevel
        {
            get { return _DisplayLevel; }
            set { _DisplayLevel = value; }
        }
    }

    /// <summary>
    /// The header and total entries of a data source's rows.
    /// </summary>
    public class AssocInfoCollection : System.Collections.Generic.List<AssocInfo>
    {
    }
}
