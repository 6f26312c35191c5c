// Stand-in for the native CALMELIO writer library (the iw* C API that GeoPool's Module1 calls, with its
// _IW_STRUCT* handles). The real library and its file layout cannot be had; this one builds the model in
// memory and writes it as plain XML.
//
// Handles are positive ids (never pointers), unique in the process. Every node of the model has one.
//
// File format (UTF-8 XML; numbers use the invariant culture; lists are space separated):
//   <CALMELIO version="1">
//     <building id name flags>                                      iwCreateFloorGroup + iwFloorGroupSet
//       <floor id name flags structuralElevation architecturalElevation height isFirst/>   iwCreateFloor + iwFloorSet
//     </building>
//     <floor .../>                                                  a floor not (yet) placed in a building
//     <symbol id name>                                              iwCreateSymbol: geometry shared by instances
//       <mesh .../> <instance .../>
//     </symbol>
//     <edo id name type floor flags parent>                         iwCreateEDO; parent from iwEDOSetParent
//       <attr name displayName category valueType value unit display index/>   iwEDOSetAttribute
//       <mesh id vertices="x y z ..." triangles="i j k ..." matrix="16 numbers, row-major"/>   iwAddMesh
//       <instance id symbol matrix/>                                iwAddSymbolRef
//       <axis id name kind="line" start="x y z" end="x y z"/>      iwAddAuxAxis (kind="arc" adds center, radius)
//       <element ref/>                                              iwAddElementEDO: the element bound to this EDO
//     </edo>
//   </CALMELIO>
// Any node may hold <ext name value/> children (iwSetExtensionData).
// Axis data: byte 0 is the kind (1 line, 2 arc), then little-endian doubles: start xyz, end xyz, and for an
// arc center xyz and radius.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace CALMELIOWriterNative
{
    /// <summary>One node of the in-memory model; it is written as one XML element.</summary>
    public class IWNode
    {
        public ulong Id;
        public string Kind;
        public IWNode Owner;
        public readonly List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();
        public readonly List<IWNode> Children = new List<IWNode>();

        public void Set(string name, object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            int i = Attributes.FindIndex(a => a.Key == name);
            if (i >= 0) Attributes[i] = new KeyValuePair<string, string>(name, text);
            else Attributes.Add(new KeyValuePair<string, string>(name, text));
        }
    }

    /// <summary>The iw* functions of the writer library.</summary>
    public static class IW
    {
        private static ulong s_nextId = 0;
        private static readonly Dictionary<ulong, IWNode> s_nodes = new Dictionary<ulong, IWNode>();
        private static readonly Dictionary<ulong, string> s_files = new Dictionary<ulong, string>();

        private static IWNode Node(ulong handle)
        {
            IWNode node;
            if (!s_nodes.TryGetValue(handle, out node))
                throw new ArgumentException("invalid writer handle " + handle);
            return node;
        }

        private static ulong Add(ulong owner, string kind, bool hasId = true)
        {
            IWNode parent = kind == "CALMELIO" ? null : Node(owner);
            IWNode node = new IWNode { Id = ++s_nextId, Kind = kind };
            s_nodes[node.Id] = node;
            if (parent != null) Move(node, parent);
            if (hasId) node.Set("id", node.Id);
            return node.Id;
        }

        private static void Move(IWNode node, IWNode owner)
        {
            if (node.Owner != null) node.Owner.Children.Remove(node);
            node.Owner = owner;
            owner.Children.Add(node);
        }

        private static string Numbers(IEnumerable<double> values)
        {
            StringBuilder sb = new StringBuilder();
            foreach (double v in values)
                sb.Append(sb.Length > 0 ? " " : "").Append(v.ToString("R", CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        public static ulong iwCreateModel()
        {
            ulong model = Add(0, "CALMELIO", false);
            Node(model).Set("version", 1);
            return model;
        }

        /// <summary>Frees a model and every node in it; its handles become invalid.</summary>
        public static void iwReleaseModel(ulong model)
        {
            Stack<IWNode> todo = new Stack<IWNode>();
            todo.Push(Node(model));
            while (todo.Count > 0)
            {
                IWNode node = todo.Pop();
                s_nodes.Remove(node.Id);
                foreach (IWNode child in node.Children) todo.Push(child);
            }
        }

        public static ulong iwCreateFile(ulong model, string path)
        {
            ulong file = ++s_nextId;
            s_files[file] = path;
            s_nodes[file] = Node(model);
            return file;
        }

        /// <summary>Writes the model of the file to its path and closes the file handle.</summary>
        public static bool iwSaveFile(ulong file)
        {
            string path;
            if (!s_files.TryGetValue(file, out path)) return false;
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
                Write(writer, Node(file));
            s_files.Remove(file);
            s_nodes.Remove(file);
            return true;
        }

        private static void Write(XmlWriter writer, IWNode node)
        {
            writer.WriteStartElement(node.Kind);
            foreach (KeyValuePair<string, string> a in node.Attributes)
                writer.WriteAttributeString(a.Key, a.Value ?? "");
            foreach (IWNode child in node.Children) Write(writer, child);
            writer.WriteEndElement();
        }

        public static ulong iwCreateFloorGroup(ulong model) { return Add(model, "building"); }

        public static void iwFloorGroupSet(ulong building, string name, int flags)
        {
            IWNode node = Node(building);
            node.Set("name", name);
            node.Set("flags", flags);
        }

        public static ulong iwCreateFloor(ulong model) { return Add(model, "floor"); }

        public static void iwFloorSet(ulong floor, string name, int flags, double structuralElevation,
            double architecturalElevation, double height, bool isFirst, ulong building)
        {
            IWNode node = Node(floor);
            node.Set("name", name);
            node.Set("flags", flags);
            node.Set("structuralElevation", structuralElevation);
            node.Set("architecturalElevation", architecturalElevation);
            node.Set("height", height);
            node.Set("isFirst", isFirst ? "true" : "false");
            if (building != 0) Move(node, Node(building));
        }

        public static ulong iwCreateEDO(ulong model, string name, int type, ulong floor, int flags)
        {
            IWNode node = Node(Add(model, "edo"));
            node.Set("name", name);
            node.Set("type", type);
            node.Set("floor", floor);
            node.Set("flags", flags);
            return node.Id;
        }

        public static void iwSetExtensionData(ulong element, string name, string value)
        {
            IWNode ext = Node(Add(element, "ext", false));
            ext.Set("name", name);
            ext.Set("value", value);
        }

        public static void iwEDOSetAttribute(ulong edo, string name, string displayName, string category, int valueType,
            string value, string unit, bool isDisplay, int displayIndex)
        {
            IWNode attr = Node(Add(edo, "attr", false));
            attr.Set("name", name);
            attr.Set("displayName", displayName);
            attr.Set("category", category);
            attr.Set("valueType", valueType);
            attr.Set("value", value);
            attr.Set("unit", unit);
            attr.Set("display", isDisplay ? "true" : "false");
            attr.Set("index", displayIndex);
        }

        /// <summary>Binds an element of the model to an EDO; false when either handle is unknown.</summary>
        public static bool iwAddElementEDO(ulong element, ulong edo)
        {
            if (!s_nodes.ContainsKey(element) || !s_nodes.ContainsKey(edo) || Node(edo).Kind != "edo") return false;
            IWNode bind = Node(Add(edo, "element", false));
            bind.Set("ref", element);
            return true;
        }

        public static void iwEDOSetParent(ulong child, ulong parent)
        {
            Node(parent);
            Node(child).Set("parent", parent);
        }

        public static ulong iwCreateSymbol(ulong model, string name)
        {
            IWNode node = Node(Add(model, "symbol"));
            node.Set("name", name);
            return node.Id;
        }

        /// <summary>Adds a triangle mesh to an EDO or a symbol. matrix is 16 numbers (row-major) or null.</summary>
        public static ulong iwAddMesh(ulong owner, double[] vertices, int[] triangles, double[] matrix)
        {
            IWNode node = Node(Add(owner, "mesh"));
            node.Set("vertices", Numbers(vertices));
            node.Set("triangles", string.Join(" ", triangles));
            if (matrix != null) node.Set("matrix", Numbers(matrix));
            return node.Id;
        }

        /// <summary>Places a symbol in an EDO or another symbol with a 4x4 matrix (16 numbers, row-major).</summary>
        public static ulong iwAddSymbolRef(ulong owner, ulong symbol, double[] matrix)
        {
            if (Node(symbol).Kind != "symbol") throw new ArgumentException("not a symbol: " + symbol);
            IWNode node = Node(Add(owner, "instance"));
            node.Set("symbol", symbol);
            node.Set("matrix", Numbers(matrix));
            return node.Id;
        }

        public static ulong iwAddAuxAxis(ulong edo, string name, byte[] axis)
        {
            IWNode node = Node(Add(edo, "axis"));
            node.Set("name", name);
            if (axis == null || axis.Length < 49) throw new ArgumentException("invalid axis data");
            double[] d = new double[(axis.Length - 1) / 8];
            for (int i = 0; i < d.Length; i++) d[i] = BitConverter.ToDouble(axis, 1 + 8 * i);
            node.Set("kind", axis[0] == 2 ? "arc" : "line");
            node.Set("start", Numbers(new[] { d[0], d[1], d[2] }));
            node.Set("end", Numbers(new[] { d[3], d[4], d[5] }));
            if (axis[0] == 2)
            {
                node.Set("center", Numbers(new[] { d[6], d[7], d[8] }));
                node.Set("radius", d[9].ToString("R", CultureInfo.InvariantCulture));
            }
            return node.Id;
        }
    }
}
