using System;
using System.Collections.Generic;

namespace GeoPool
{
    public partial class CALMELIOWriter
    {
        /// <summary>
        /// Managed side of m_symbolStorageIDs: symbol element id -> symbol handle of the model.
        /// </summary>
        private readonly Dictionary<ulong, ulong> m_symbolIds = new Dictionary<ulong, ulong>();

        /// <summary>
        /// open CALMELIO File: delete the old file and start a new, empty model for it
        /// </summary>
        public unsafe void OpenCALMELIOFile(string file)
        {
            if (m_hModel != null)
                Module1.iwReleaseModel(m_hModel);
            DeleteFile(file);
            m_fileName = file;
            m_hModel = Module1.iwCreateModel();
            m_hFile = Module1.iwCreateFile(m_hModel, Module1.PIN_PTR(ref file));

            m_brepNum = 0;
            m_extrudNum = 0;
            m_extrudBufferSize = 0;
            m_brepBufferSize = 0;
            m_PolyhedronNum = 0;
            m_PolyhedronBufferSize = 0;
            m_refBodyNum = 0;
            m_symbolIds.Clear();
            Module1.ClearSymbolGeometry();
        }

        /// <summary>
        /// save CALMELIO File: write the model to the opened file and release it
        /// </summary>
        /// <returns>false when no file is open</returns>
        public unsafe bool SaveCALMELIOFile()
        {
            if (m_hFile == null)
                return false;
            bool saved = Module1.iwSaveFile(m_hFile);
            Module1.iwReleaseModel(m_hModel);
            m_hFile = null;
            m_hModel = null;
            return saved;
        }

        /// <summary>
        /// create a edo of the given type on a floor
        /// </summary>
        public unsafe UInt64 CreateEDO(string name, ElementTypeEnum type, UInt64 hFloor, int flags)
        {
            return Module1.iwCreateEDO(m_hModel, Module1.PIN_PTR(ref name), (int)type, hFloor, flags);
        }

        /// <summary>
        /// set the edo attributes that are to be exported; quantities (isGCL) go to the category
        /// "工程量", the others to "属性", and all are displayed
        /// </summary>
        public void SetEdoAttribute(UInt64 edo, List<stElementTypeProp> props)
        {
            foreach (stElementTypeProp prop in props)
            {
                if (!prop.isExport)
                    continue;
                Module1.iwEDOSetAttribute(edo, prop.name, prop.displayName, prop.isGCL ? "工程量" : "属性",
                    (I_ValueType)prop.valueType, prop.value, prop.unit, true, prop.displayIndex);
            }
        }

        /// <summary>
        /// add a body to a edo: an instance as a reference to its symbol, which is written once, and
        /// an object as a triangle mesh
        /// </summary>
        public unsafe void AddGeometry(UInt64 edo, Geo geo, out UInt64 geoid)
        {
            GeoInstance instance = geo.AsGeoInstance();
            if (instance != null)
            {
                ulong hSymbol;
                if (!m_symbolIds.TryGetValue(instance.SymbolId(), out hSymbol))
                {
                    hSymbol = Module1.iwCreateSymbol(m_hModel, instance.SymbolId().ToString());
                    m_symbolIds[instance.SymbolId()] = hSymbol;
                    foreach (Geo body in instance.SymbolGeometry())
                    {
                        ulong bodyId;
                        AddGeometry(hSymbol, body, out bodyId);
                    }
                }
                geoid = Module1.iwAddSymbolRef(edo, hSymbol, ToArray(instance.GetAffineMatrix()));
                m_refBodyNum++;
                return;
            }

            GeoObject obj = geo.AsGeoObject();
            geoid = Module1.iwAddMesh(edo, obj.Vertices(), obj.Triangles(), ToArray((ggp.di*)obj.GetMatrix()));
            m_PolyhedronNum++;
            m_PolyhedronBufferSize += (ulong)obj.Triangles().Length;
        }

        private static unsafe double[] ToArray(ggp.di* matrix)
        {
            if (matrix == null)
                return null;
            double[] values = new double[16];
            for (int i = 0; i < 16; i++)
                values[i] = matrix->m[i];
            return values;
        }

        /// <summary>
        /// add an auxiliary axis (GeoBuilder.CreateAuxAxis) to a edo
        /// </summary>
        public void AddAuxAxisEdo(UInt64 edo, string name, byte[] axis)
        {
            Module1.iwAddAuxAxis(edo, Module1.PIN_PTR(ref name), axis);
        }
    }
}
