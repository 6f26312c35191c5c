/*
 * Creates a new T through its parameterless constructor on every Create call, so each function
 * center gets its own function instances.
 */
namespace Braletor.GEP.Core
{
    /// <summary>
    /// 函数注册工厂，用于生成具体的函数
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TGEPFunctionFactory<T> : IGEPCustomFunctionFactory where T:IGEPCustomFunction,new()
    {

        public IGEPCustomFunction Create()
        {
            return new T();

        }
    }
}
