using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

using GeoPool;

namespace CALMELIOExporterForRevit
{
    /// <summary>
    /// IGMS导出器之中的各个元素类型的handler的注册中心。
    /// 管理所有与IGMSExporter工作相关的注册handler。
    /// </summary>
    public class HandlerRegistry : IDisposable
    {
        /// <summary>
        /// 处理识别为空类型的元素的handler
        /// </summary>
        private static ElementHandler defaultElementHandler;

        /// <summary>
        /// 获取识别为空的元素的默认处理器
        /// </summary>
        public static ElementHandler DefaultCALMELIOHandler
        {
            get { return defaultElementHandler; }
        }

        /// <summary>
        /// key为元素类型，value为处理器
        /// </summary>
        private readonly Dictionary<ElementTypeEnum, ElementHandler> m_mapCALMELIOHandler = new Dictionary<ElementTypeEnum, ElementHandler>();

        /// <summary>
        /// Runs once, before any static member is first used, so Instance and DefaultCALMELIOHandler
        /// are never null when read.
        /// </summary>
        static HandlerRegistry()
        {
            s_pThis = new HandlerRegistry();
            defaultElementHandler = new UnKnowElementTypeHandler();
            s_registrars = HandlerRegistrars.Create();
        }

        /// <summary>
        /// The registrars of all handler kinds, created once before any handler is looked up.
        /// </summary>
        private static IDisposable[] s_registrars;


        private static HandlerRegistry s_pThis;
        public static HandlerRegistry Instance
        {
            get
            {
                return s_pThis;
            }
        }

        /// <summary>
        /// The first registration for a type wins. A later one returns false and keeps the existing
        /// handler.
        /// </summary>
        public bool RegisterHandler(ElementTypeEnum iType, ElementHandler handler)
        {
            if (m_mapCALMELIOHandler.ContainsKey(iType))
            {
                //已经存在
                return false;
            }
            m_mapCALMELIOHandler[iType] = handler;
            return true;
        }

        /// <summary>
        /// 将某一类型的元素处理器移除
        /// </summary>
        /// <param name="iType">元素类型</param>
        public void UnregisterHandler(ElementTypeEnum iType)
        {
            if (m_mapCALMELIOHandler.ContainsKey(iType))
            {
                //找到
                m_mapCALMELIOHandler.Remove(iType);
            }
        }

        /// <summary>
        /// 获取处理元素的处理器
        /// </summary>
        /// <param name="iType">元素类型</param>
        /// <returns>返回处理类型的处理器</returns>
        public ElementHandler GetCALMELIOHandler(ElementTypeEnum iType)
        {
            // An unregistered type gives null, not DefaultCALMELIOHandler, so callers must pick the
            // fallback themselves.
            ElementHandler handler;
            if (m_mapCALMELIOHandler.TryGetValue(iType, out handler))
            {
                return handler;
            }

            return null;
        }

        public void Reserved()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Instance still returns this object, so after Dispose it is empty and types can
                // be registered again.
                m_mapCALMELIOHandler.Clear();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
