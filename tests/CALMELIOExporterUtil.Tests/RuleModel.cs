/*
 * Builds small BRITETIX configs for the storage tests. NewFolder gives a fresh temp folder, Table
 * renders one table's schema and records as an XML fragment, and Write wraps the fragments in a
 * single database "Cfg" and writes the file.
 */
using System.IO;
using System.Linq;
using System.Text;

namespace CALMELIOExporterUtil.Tests
{
    /// <summary>
    /// Writes a small rule model (plain BRITETIX XML) into a fresh temp folder.
    /// </summary>
    static class RuleModel
    {
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "calmelio_" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // The returned path ends with a separator, so callers append file names by plain
            // concatenation.
            return dir + Path.DirectorySeparatorChar;
        }

        // fields: "Name:kind:type" (kind 0 PK / 2 normal; type 0 string, 1 bool, 2 int)
        public static string Table(string name, string[] fields, params string[] rows)
        {
            var sb = new StringBuilder();
            sb.Append("<o:Table TableKind=\"0\"><o:TableSchema><a:Name>").Append(name).Append("</a:Name><c:FieldSchemas>");
            foreach (string f in fields)
            {
                // p[0] is the field name, p[1] its kind and p[2] its data type. A field string
                // with fewer than three parts throws IndexOutOfRangeException.
                string[] p = f.Split(':');
                sb.Append("<o:FieldSchema FieldKind=\"").Append(p[1]).Append("\"><a:FieldName>").Append(p[0])
                  .Append("</a:FieldName><a:DataType>").Append(p[2]).Append("</a:DataType></o:FieldSchema>");
            }
            sb.Append("</c:FieldSchemas></o:TableSchema><o:TableData><c:Records Format=\"1\">");
            foreach (string r in rows)
                sb.Append("<o:Record>").Append(r).Append("</o:Record>");
            return sb.Append("</c:Records></o:TableData></o:Table>").ToString();
        }

        public static void Write(string path, params string[] tables)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<BRITETIXModel xmlns:a=\"attribute\" xmlns:c=\"collection\" xmlns:o=\"object\" DataFormatVersion=\"2.3.11\">"
                + "<a:Name>Cfg</a:Name><a:Mode>2</a:Mode><c:Databases><o:Database><a:Name>Cfg</a:Name><c:Tables>"
                + string.Concat(tables) + "</c:Tables></o:Database></c:Databases></BRITETIXModel>";
            // UTF8Encoding(false) writes the file without a byte-order mark.
            File.WriteAllBytes(path, new UTF8Encoding(false).GetBytes(xml));
        }
    }
}
