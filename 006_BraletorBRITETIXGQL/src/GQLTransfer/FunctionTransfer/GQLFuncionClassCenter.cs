/*
 * Keeps one shared registry that maps function names to translator objects. When the type
 * initialises, the private constructor scans its own assembly and creates one instance of each
 * class derived directly from GQLFunctionTransfer. Classes derived from another translator are
 * skipped. Each instance is registered under a name taken from its class name, and Find, Register
 * and UnRegister then work on that same dictionary.
 */
using System;
using System.Collections.Generic;


namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    public class GQLFuncionClassCenter
    {
        private static GQLFuncionClassCenter _instance = new GQLFuncionClassCenter();
        private Dictionary<string, GQLFunctionTransfer> FHash;

        public static GQLFuncionClassCenter Instance
        {
            get
            {
                return _instance;
            }
        }

        private GQLFuncionClassCenter()
        {
            FHash = new Dictionary<string, GQLFunctionTransfer>();
            string funcName;
            GQLFunctionTransfer funTransfer;
            foreach (Type type in this.GetType().Assembly.GetTypes())
            {
                if (type.BaseType != null && type.BaseType.Equals(typeof(GQLFunctionTransfer)))
                {
                    // The name drops the first three characters and everything from "Transfer" on,
                    // then is lower-cased, so GQLIncDayTransfer gives "incday".
                    funcName = type.Name.Substring(3, type.Name.IndexOf("Transfer") - 3).ToLower();
                    funTransfer = Activator.CreateInstance(type) as GQLFunctionTransfer;
                    // Dictionary.Add throws on a repeated name, so two classes that map to the
                    // same name stop construction.
                    Register(funcName, funTransfer);
                }
            }
        }

        /// <summary>
        /// 查找函数翻译对象
        /// </summary>
        public GQLFunctionTransfer Find(string AFuncName)
        {
            if (string.IsNullOrEmpty(AFuncName))
            {
                return null;
            }

            // Only lookups are lower-cased, so names added through Register must already be lower
            // case to be found. Null, empty or unknown names give null.
            AFuncName = AFuncName.ToLower();
            if (FHash.ContainsKey(AFuncName))
            {
                return FHash[AFuncName];
            }

            return null;
        }

        public void Register(string AFuncName, GQLFunctionTransfer AClass)
        {
            FHash.Add(AFuncName, AClass);
        }

        public void UnRegister(string AFuncName)
        {
            FHash.Remove(AFuncName);
        }
    }
}
