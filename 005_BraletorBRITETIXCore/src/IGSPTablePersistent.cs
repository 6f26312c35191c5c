using System.IO;

namespace Braletor.BRITETIX.Core
{
    public interface IGSPTablePersistent
    {
        // Table 持久化
        void LoadFromStream(Stream AStream, bool ASimpleDataIntf = false);    //BRITETIXStream 从GSP类库里来
        /// <summary>
        /// ASaveCalcValue has no default, unlike ASimpleDataIntf on load, so every caller must
        /// choose it.
        /// </summary>
        void SaveToStream(Stream AStream, bool ASaveCalcValue);       //BRITETIXStream 从GSP类库里来
    }
}
