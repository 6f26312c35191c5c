/*
 * Narrows which type properties 独立基础 elements export. After base collection, a family named
 * "基脚-矩形" stops exporting its "截面形状" property, and every other family stops exporting "长度(mm)",
 * "宽度(mm)" and "厚度(mm)". IsolatedFootingHandlerRelease unregisters the handler for _argType on
 * Dispose.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //独立基础
    public class 独立基础ElementTypeHandler : ElementHandler
    {
        protected override void CollectionEdoMetadata(ElementData eData)
        {
            // The base call runs first; the code below only clears isExport on entries already in
            // m_listTypeProp.
            base.CollectionEdoMetadata(eData);
            var FamilyN = eData.FamilyName;
            if (FamilyN == "基脚-矩形")
            {
                // Because of the break, only the first entry named "截面形状" is changed.
                foreach (var i in this.m_listTypeProp)
                {
                    if ( i.displayName == "截面形状")
                    {
                        i.isExport = false;
                        break;
                    }
                }
                
            }
            else
            {
                // With no break here, every matching entry is cleared. A null FamilyName fails the
                // equality test above, so it lands in this branch too.
                for (int i = 0; i < this.m_listTypeProp.Count; i++)
                {
                    if (this.m_listTypeProp[i].displayName == "长度(mm)" || this.m_listTypeProp[i].displayName == "宽度(mm)" || this.m_listTypeProp[i].displayName == "厚度(mm)")
                        this.m_listTypeProp[i].isExport = false;
                }
            }
        }
    }
}

public partial class IsolatedFootingHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.独立基础ElementTypeHandler _registry;

    private void UnregisterIsolatedFootingHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterIsolatedFootingHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
