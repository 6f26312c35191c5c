/*
 * Keeps a single shared pool of components registered by name and searches for components by name.
 * Register rejects empty or duplicate names and uses the dictionary's default case-sensitive
 * comparison. The two-argument Find checks the pool first, then the component tree: first the
 * starting component's descendants, then those of each ancestor reached through Owner, and finally
 * every open form that is itself a component. FindChilds memoises each subtree's result in a
 * dictionary shared across one search, so no subtree is scanned twice.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;


namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// GSP组件管理
    /// Singleton
    /// </summary>
    public class BRITETIXComponentManager
    {
        /// <summary>
        /// 组件池子
        /// </summary>
        private Dictionary<string, IGSPComponent> _componentPool = new Dictionary<string, IGSPComponent>();

        static private BRITETIXComponentManager _instance;

        /// <summary>
        /// 实例
        /// </summary>
        static public BRITETIXComponentManager Instance
        {
            get
            {
                // The instance is created lazily on first access to Instance.
                if (_instance == null)
                {
                    _instance = new BRITETIXComponentManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        private BRITETIXComponentManager()
        {

        }

        /// <summary>
        /// 注册组件到组件池子
        /// </summary>
        /// <param name="datasource">组件</param>
        public void Register(IGSPComponent datasource)
        {
            //做些验证
            if (string.IsNullOrEmpty(datasource.Name))
            {
                // A null or empty name is rejected, because the pool is keyed by name.
                throw (new Exception("数据源必须是命名数据源。"));
            }
            if (_componentPool.ContainsKey(datasource.Name))
            {
                // A name clash throws rather than replacing the earlier component.
                throw (new Exception(string.Format("数据源命名\"{0}\"冲突。", datasource.Name)));
            }
            _componentPool.Add(datasource.Name, datasource);
        }

        /// <summary>
        /// 注销组件
        /// </summary>
        /// <param name="datasource">注册过的组件</param>
        public void Unregister(IGSPComponent datasource)
        {
            //做些验证
            if (!_componentPool.ContainsValue(datasource))
                return;

            // Removes by the component's current Name; ContainsValue above makes unregistered
            // components a silent no-op.
            _componentPool.Remove(datasource.Name);
        }

        /// <summary>
        /// 通过名称查找组件
        /// </summary>
        /// <param name="name">组件名</param>
        /// <returns>找到的组件</returns>
        public IGSPComponent Find(string name)
        {
            // Exact key lookup, so unlike the tree search this is case-sensitive.
            if (_componentPool.ContainsKey(name))
            {
                return _componentPool[name];
            }
            else
                return null;
        }

        /// <summary>
        /// 从查询组件开始查找目标组件
        /// </summary>
        /// <param name="currentComponent">从此组件开始查找所有字组件</param>
        /// <param name="targetComponentName">目标子组件</param>
        /// <returns>目标组件</returns>
        public IGSPComponent Find(IGSPComponent currentComponent, string targetComponentName)
        {
            //如果组件池子里面有则直接返回
            IGSPComponent tempComponent = Find(targetComponentName);
            // A pooled component wins even if a same-named one lies closer in the tree.
            if (tempComponent != null)
                return tempComponent;

            //组件缓存字典，防止查找已经检查过的组件
            IDictionary<IGSPComponent, IGSPComponent> componentDict = new Dictionary<IGSPComponent, IGSPComponent>();
            // Without a starting component, only the open forms are searched.
            if (currentComponent != null)
            {
                //首先在子界面中查找
                tempComponent = FindChilds(currentComponent, targetComponentName, componentDict);
                if (tempComponent != null)
                    return tempComponent;
                
                //尝试从子组件和其自身往外查找组件
                for (IGSPComponent component = currentComponent.Owner;
                    component != null && tempComponent == null;
                    component = component.Owner)
                {
                    // For C under B under A, C's descendants are searched first, then B's, then
                    // A's. C's subtree is already cached, so it is not rescanned when B is
                    // searched.
                    tempComponent = FindChilds(component,
                                               targetComponentName,
                                               componentDict);
                }
                if (tempComponent != null)
                    return tempComponent;
            }

            //尝试所有顶层查找
            for (int i = 0; i < Application.OpenForms.Count && tempComponent == null; i++)
            {
                // Open forms that are not components are skipped.
                if (Application.OpenForms[i] is IGSPComponent)
                {
                    tempComponent = FindChilds((IGSPComponent)Application.OpenForms[i],
                                               targetComponentName,
                                               componentDict);
                }
            }

            // Null when no phase found a match.
            return tempComponent;
        }

        /// <summary>
        /// 从子组件查找目标组件
        /// </summary>
        /// <param name="component">要查找的组件</param>
        /// <param name="name">组件名称</param>
        /// <param name="doneList">已经查找过的组件</param>
        /// <returns>有名字的子组件</returns>
        private IGSPComponent FindChilds(IGSPComponent component, string name, IDictionary<IGSPComponent, IGSPComponent> doneList)
        {
            IGSPComponent retComponent = null;
            // A cached result, which may be null, is returned without scanning again.
            if (doneList.ContainsKey(component))
                return doneList[component];

            // Direct children are checked before any recursion, so a direct child with the name
            // beats a deeper match.
            foreach (IGSPComponent tempComponent in component.Childs)
            {
                if (String.Equals(tempComponent.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    retComponent = tempComponent;
                    break;
                }
            }
            if (retComponent == null)
            {
                foreach (IGSPComponent tempComponent in component.Childs)
                {
                    // Depth-first descent into each child in order, stopping at the first hit.
                    if ((retComponent = FindChilds(tempComponent, name, doneList)) != null)
                        break;
                }
            }

            // Misses are cached too, so later phases skip subtrees that are already known to lack
            // the name.
            doneList.Add(component, retComponent);
            return retComponent;
        }
    }
}
