using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

namespace GeoPool
{
    /// <summary>
    /// Process-wide writer that builds one export model through native calls. Handles returned to
    /// callers are native pointers widened to UInt64, so they are only valid while the native model
    /// is alive.
    /// </summary>
    public partial class CALMELIOWriter : IDisposable
    {
        private unsafe _IW_STRUCT* m_hModel = null;
        private unsafe _IW_STRUCT* m_hFile = null;

        private string m_fileName;

        /// <summary>
        /// Backing field for Instance. It is never reset, so every caller shares the same writer
        /// and the same model handle for the life of the process.
        /// </summary>
        static CALMELIOWriter m_pThis;

        private int m_brepNum = 0;
        private int m_extrudNum = 0;
        private ulong m_extrudBufferSize = 0;
        private ulong m_brepBufferSize = 0;

        private int m_PolyhedronNum = 0;
        private ulong m_PolyhedronBufferSize = 0;

        //面片级个数和索引大小，面片索引大小指的是面片不为0的点号个数
        private UInt64 m_refBodyNum = 0;

        /// <summary>
        /// Native pointer, reset to null in the constructor. Nothing here frees it, so ownership
        /// sits with the native side.
        /// </summary>
        private unsafe std.SymbolStorageHandle* m_symbolStorageIDs = null; //符号索引


        /// <summary>
        /// Protected, so outside code reaches the writer through Instance. Derived types can still
        /// create extra instances that do not share m_pThis.
        /// </summary>
        protected unsafe CALMELIOWriter()
        {
            m_hModel = null;
            m_hFile = null;
            m_symbolStorageIDs = null;
        }

        /// <summary>
        /// get a signle instance
        /// </summary>
        /// <returns></returns>
        public static CALMELIOWriter Instance 
        { 
            get
            {
                // Lazy creation with no lock. Two threads that see null at the same moment can
                // each create a writer, and the last assignment wins, so first access should come
                // from a single thread.
                if (m_pThis == null)
                {
                    m_pThis = new CALMELIOWriter();
                }
                return m_pThis;
            }
        }

        /// <summary>
        /// delete CALMELIO File
        /// </summary>
        public unsafe void DeleteFile(string file)
        {
            // The path is pinned so the native call gets a stable UTF-16 pointer while it runs. A
            // null path reaches the native call unchecked.
            Module1.DeleteFileW(Module1.PIN_PTR(ref file));
        }

        /// <summary>
        /// add a building in to model
        /// </summary>
        public unsafe UInt64 AddBuilding(string  buildingName)
        {
            // Created on m_hModel. The constructor leaves that pointer null and no code here
            // assigns it, so the model handle has to be set before buildings are added.
            _IW_STRUCT* pBuilding = Module1.iwCreateFloorGroup(m_hModel);

            // The third argument, 0, is passed through unchanged.
            Module1.iwFloorGroupSet(pBuilding, Module1.PIN_PTR(ref buildingName), 0);

            // The pointer itself becomes the building id that AddFloor later takes as its owner.
            return (ulong)pBuilding;
        }


        /// <summary>
        /// add a floor in to model
        /// </summary>
        /// <param name="name">name of floor</param>
        /// <param name="structuralElevation">structural elevation</param>
        /// <param name="architecturalElevation">architectural elevation</param>
        /// <param name="height">height</param>
        /// <param name="isFirst">is firt floor</param>
        /// <param name="building">floor owner</param>
        /// <returns></returns>
        public unsafe UInt64 AddFloor(string name, double structuralElevation, double architecturalElevation, double height, [MarshalAs(UnmanagedType.U1)] bool isFirst, UInt64 building)
        {
            // Same pattern as AddBuilding: the floor is created on m_hModel and its pointer is
            // returned as the handle.
            _IW_STRUCT* pFloor = Module1.iwCreateFloor(m_hModel);

            // building should be a value returned by AddBuilding. It is passed through unchecked.
            Module1.iwFloorSet(pFloor, Module1.PIN_PTR(ref name), 0,
                structuralElevation, architecturalElevation, height, isFirst, building);

            return (ulong)pFloor;
        }

        /// <summary>
        /// set element extension data
        /// </summary>
        /// <param name="element"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public unsafe void SetElementExtension(UInt64 element, string name, string value)
        {
            // element is a raw handle. Name and value stay pinned only for the duration of the
            // call.
            Module1.iwSetExtensionData(element, Module1.PIN_PTR(ref name), Module1.PIN_PTR(ref value));
        }


        /// <summary>
        /// set edo attribute
        /// </summary>
        /// <param name="edo">edo</param>
        /// <param name="name">name is Json key (unique)</param>
        /// <param name="displayName">displayName is database key (unique)</param>
        /// <param name="displayCategroy">displayCategroy is categroy name</param>
        /// <param name="valueType">valueType is attribute value type</param>
        /// <param name="value">value is value as a string</param>
        /// <param name="isDisplay">display in browse widget</param>
        /// <param name="displayIndex">display order in categroy</param>
        public unsafe void SetEDOAttribute(UInt64 edo, string name, string displayName, string displayCategroy,
            I_ValueType valueType, string value, [MarshalAs(UnmanagedType.U1)] bool isDisplay, int displayIndex)
        {
            // The argument after value is always passed as null.
            Module1.iwEDOSetAttribute(edo, Module1.PIN_PTR(ref name), Module1.PIN_PTR(ref displayName), Module1.PIN_PTR(ref displayCategroy), valueType,
                                        Module1.PIN_PTR(ref value), null, isDisplay, displayIndex);
        }


        /// <summary>
        /// bind a element and a edo
        /// </summary>
        /// <param name="hElement"></param>
        /// <param name="hEdo"></param>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool AddElementEdo(UInt64 hElement, UInt64 hEdo)
        {
            // Returns the native result directly. Both handles should come from this writer's
            // model.
            return Module1.iwAddElementEDO(hElement, hEdo);
        }


        /// <summary>
        /// there are connections between the parent node and the child node
        /// </summary>
        public unsafe void SetEdoRela(UInt64 hParentEdo, UInt64 hChildEdo)
        {
            // Arguments are reversed relative to this method's own signature: the native call
            // takes the child first, then the parent.
            Module1.iwEDOSetParent(hChildEdo, hParentEdo);
        }

        /// <summary>
        /// clear resurce and memory
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            // The protected overload is empty, so disposing releases none of the native pointers
            // held here.
            Dispose(true);
            // There is no finalizer on this class, so this call only affects derived types that
            // add one.
            GC.SuppressFinalize(this);
        }
    }
}
