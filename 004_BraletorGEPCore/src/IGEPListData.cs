/*
 * Declares a typed value-list contract. Values go in as object through Add or CopyFrom, and each
 * index reads back as null or invalid flags, or as integer, 64-bit, float, string, boolean or
 * object values. It can be sorted ascending or descending.
 */
namespace Braletor.GEP.Core
{
    public interface IGEPListData
    {
        void Add(object AValue);

        void Clear();

        void Sort(bool AAscend);

        void CopyFrom(IGEPListData ASource, int AFromIndex, int ACount);

        bool ValueExisted(object AValue);

        int Count { get; }

        bool GetNullValues(int AIndex);

        bool GetInvalidValues(int AIndex);

        int GetIntegerValues(int AIndex);

        long GetInt64Values(int AIndex);

        double GetFloatValues(int AIndex);

        string GetStringValues(int AIndex);

        bool GetBooleanValues(int AIndex);

        object GetPointerValues(int AIndex);

        object GetInterfaceValues(int AIndex);

        object GetValues(int AIndex);

        bool Sorted { get; set; }
    }
}
