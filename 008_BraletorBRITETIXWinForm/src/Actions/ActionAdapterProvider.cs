/*
 * Builds and serves a map from component type to the adapter type that supports it. The first use
 * of Instance creates the provider and fills the map. Every assembly already loaded in the
 * application domain is scanned for assembly-level AdapterRegisterAttribute entries, then each
 * configured adapter entry adds a type by name or an assembly by path. An adapter type's
 * SupportControlAttribute entries decide which component types it claims and with what priority.
 * Later lookups match the exact component type only.
 */
namespace Braletor.BRITETIX.WinForm.Actions
{
    using System;
    using System.IO.IsolatedStorage;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Collections.Generic;

    using Braletor.Common.IO;


    /// <summary>
    /// Adapter类型包装
    /// </summary>
    internal class AdapterTypeWarp
    {
        public Type SupportControlType { get; set; }
        /// <summary>
        /// Highest priority seen so far for SupportControlType; a later registration replaces
        /// AdapterType only when its priority is strictly greater.
        /// </summary>
        public int Priority { get; set; }
        public Type AdapterType { get; set; }

        public override string ToString()
        {
            return AdapterType.ToString();
        }
    }

    /// <summary>
    /// 适配器供应器
    /// </summary>
    public class ActionAdapterProvider
    {
        private static ActionAdapterProvider _provider = null;
        private Dictionary<Type, AdapterTypeWarp> _adapters = new Dictionary<Type, AdapterTypeWarp>();
        /// <summary>
        /// Snapshot of the map's keys, taken at the end of LoadAdapterTypes; empty until then.
        /// </summary>
        private Type[] _suptypes = new Type[0];

        private ActionAdapterProvider()
        {
        }

        /// <summary>
        /// 支持的GSP组件类型
        /// </summary>
        public Type[] SupportedTypes
        {
            get
            {
                return _suptypes;
            }
        }

        /// <summary>
        /// 加载GSP组件类型适配器
        /// </summary>
        public void LoadAdapterTypes()
        {
            // A reload starts from scratch and drops adapters from an earlier load; _suptypes
            // keeps its old contents until the snapshot at the end.
            _adapters.Clear();

            // 加载当前进程已经加载的程序集中支持的组件类型
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            // Only assemblies loaded at this moment are seen; an assembly loaded later adds
            // nothing until LoadAdapterTypes runs again.
            foreach (Assembly asm in asms)
            {
                LoadAdapterTypeFromAsm(asm);
            }

            // 加载配置文件中的适配器支持的组件类型
            BRITETIXConfig config = BRITETIXConfig.GetConfig();
            AdapterSectionCollection adps = config.Adapters;
            foreach (AdapterSection adp in adps)
            {
                // Type and Assembly of one entry are handled in separate try blocks, so a failing
                // type name still lets the assembly load, and a failing entry doesn't stop the
                // following ones.
                try
                {
                    if (!string.IsNullOrEmpty(adp.Type))
                    {
                        Type t = Type.GetType(adp.Type);
                        LoadAdapterTypeFormType(t);
                    }
                }
                catch (Exception ex)
                {
                    LogEx(ex);
                }

                try
                {
                    if (!string.IsNullOrEmpty(adp.Assembly))
                    {
                        string file = null;

                        if (Path.IsPathRooted(adp.Assembly))
                        {
                            file = adp.Assembly;
                        }
                        else
                        {
                            // A relative path is resolved first by IOUtility; if no file exists
                            // there, the directory in the BRITETIX environment variable is tried
                            // instead.
                            file = IOUtility.GetRootedFilePath(adp.Assembly);

                            // 如果不存在的话, 查询GSP Home
                            if (!File.Exists(file))
                            {
                                string britetixHome = Environment.GetEnvironmentVariable("BRITETIX");
                                // Without the variable, file stays the IOUtility result and
                                // LoadFrom reports the missing file, which is caught below.
                                if (!string.IsNullOrEmpty(britetixHome))
                                {
                                    file = Path.Combine(britetixHome, adp.Assembly);
                                }
                            }
                        }

                        Assembly asm = Assembly.LoadFrom(file);
                        LoadAdapterTypeFromAsm(asm);
                    }
                }
                catch (Exception ex)
                {
                    LogEx(ex);
                }
            }

            // Copied out so SupportedTypes returns an array rather than the live key collection.
            this._suptypes = new Type[this._adapters.Count];
            this._adapters.Keys.CopyTo(this._suptypes, 0);
        }

        private void LogEx(Exception ex)
        {
        }

        /// <summary>
        /// Registers the type for each SupportControlAttribute declared directly on it, since
        /// inherit is false. Example: adapters with priority 0 and then 5 for the same control
        /// leave the second one; with equal priorities the first registered stays, so loaded
        /// assemblies win over configured entries.
        /// </summary>
        private void LoadAdapterTypeFormType(Type type)
        {
            // 反射读取类型的属性方法
            object[] attrs = type.GetCustomAttributes(typeof(SupportControlAttribute), false);
            foreach (SupportControlAttribute sa in attrs)
            {
                if (!this._adapters.ContainsKey(sa.SupportedControlType))
                {
                    this._adapters.Add(sa.SupportedControlType, new AdapterTypeWarp()
                    {
                        Priority = sa.Priority,
                        SupportControlType = sa.SupportedControlType,
                        AdapterType = type,
                    });
                }
                else if (sa.Priority > this._adapters[sa.SupportedControlType].Priority)
                {
                    this._adapters[sa.SupportedControlType].Priority = sa.Priority;
                    this._adapters[sa.SupportedControlType].AdapterType = type;
                }
            }
        }

        private void LoadAdapterTypeFromAsm(Assembly asm)
        {
            // 反射读取程序集的属性方法
            object[] attrs = asm.GetCustomAttributes(typeof(AdapterRegisterAttribute), false);
            foreach (AdapterRegisterAttribute ara in attrs)
            {
                this.LoadAdapterTypeFormType(ara.AdapterType);
            }
        }

        public bool Contains(Type componentType)
        {
            return this._adapters.ContainsKey(componentType);
        }

        /// <summary>
        /// Exact-type lookup: a subclass of a supported control gets null unless it is registered
        /// itself.
        /// </summary>
        public Type GetAdapterType(Type componentType)
        {
            AdapterTypeWarp adp;
            if (this._adapters.TryGetValue(componentType, out adp))
            {
                return adp.AdapterType;
            }
            return null;
        }

        public static ActionAdapterProvider Instance
        {
            get
            {
                // Lazy creation; the first access also performs the full load, so its cost falls
                // on the first caller.
                if (_provider == null)
                {
                    _provider = new ActionAdapterProvider();
                    _provider.LoadAdapterTypes();
                }
                return _provider;
            }
        }
    }
}
