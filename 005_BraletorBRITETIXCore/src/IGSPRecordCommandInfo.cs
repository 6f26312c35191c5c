namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// internal use only
    /// </summary>
    public interface IGSPRecordCommandInfo
    {
        //命令相关的SO的数据库名
        string DatabaseName { get; }

        //命令相关的SO的表名
        string TableName { get; }

        //命令相关的SO的ID值
        int RecordID { get; }
    }
}
