namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 视图头信息（树表关联）
    /// </summary>
    public class HeaderInfo : AssocInfo
    {
    }
}
