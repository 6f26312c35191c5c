/*
 * Callbacks a view observer receives: record insert, delete and move, field update, whole-view
 * rebuild, exceptions, and a begin/end update pair.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    public interface IGSPViewObserver
    {
        void OnInsertRecord(IGSPView AView, int AIndex);
        void OnDeleteRecord(IGSPView AView, IGSPRecord ARecord);
        void OnMoveRecord(IGSPView AView, int AFromIndex, int AToIndex);
        void OnUpdateField(IGSPView AView, IGSPField AField);

        //Rebuild指的是筛选条件或顺序发生改变后，整个视图是否已经重新生成过
        void OnRebuild(IGSPView AView);
        void OnException(Exception AExceptObject);

        void OnBeginUpdate();
        void OnEndUpdate();
    }
}
