namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 视图合计信息
    /// </summary>
    public class TotalInfo : AssocInfo
    {
    }
}
