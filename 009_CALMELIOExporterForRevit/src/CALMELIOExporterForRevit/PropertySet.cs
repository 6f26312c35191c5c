/*
 * Stores values of any type under integer keys in a wrapped map and releases that map on disposal.
 * AddProperty fills the map and GetValue reads from it, so Dispose belongs after the last read.
 */
using Autodesk.Revit.DB;
using System.Windows;

namespace CALMELIOExporterForRevit
{
    public class PropertySet : System.IDisposable
    {
        readonly cliext.ClonableIntObjectMap m_mapProp;

        public void AddProperty(int iKey, object argValue)
        {
            cliext.KeyValueBox vPair = new cliext.KeyValueBox(iKey, argValue);
            // Insert reports its outcome through this pair, which is never read afterwards.
            Microsoft.VisualC.StlClr.GenericPair<cliext.IntObjectIterator, bool> v = default(Microsoft.VisualC.StlClr.GenericPair<cliext.IntObjectIterator, bool>);
            m_mapProp.insert(ref v, vPair);
        }

        public object GetValue(int iKey)
        {
            cliext.IntObjectIterator vIt = m_mapProp.find(iKey);
            cliext.IntObjectIterator vEnd = default(cliext.IntObjectIterator);
            // An iterator on the map's head node marks the end position, which find returns when
            // the key is absent.
            vEnd._Mynode = m_mapProp._Myhead;
            if (vIt.equal_to(ref vEnd) != false)
            {
                return null;
            }
            return m_mapProp[iKey];
        }

        public void Reserved()
        {
        }

        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // The map is released only when disposing is true.
            if (disposing)
            {
                m_mapProp.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            global::System.GC.SuppressFinalize(this);
        }
    }
}
