/*
 * Observer registry with attach, detach, position and existence checks; count and indexed access
 * are methods rather than properties.
 */
namespace Braletor.BRITETIX.Core
{
    public interface IGSPViewObservers
    {
        //方法
        void Attach(IGSPViewObserver AObserver);
        void Detach(IGSPViewObserver AObserver);

        //增加于2008-3-19，似乎很有用途，不带来实质性影响，因为视图一般不会有太多的观察者
        int IndexOf(IGSPViewObserver AObserver);
        bool Exists(IGSPViewObserver AObserver);

        //属性
        int GetCount();
        IGSPViewObserver GetItems(int AIndex);  //数组属性
    }
}
