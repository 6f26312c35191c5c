#region using

using System;

#endregion

namespace Braletor.Common.Security
{
    /// <summary>
    /// <para>【名称】HashAlgorithmType</para>
    /// <para>【描述】单向哈希算法类型</para>
    /// <para>【类型】Enum</para>
    /// <para>【日期】2009.4.17</para>
    /// <para>【修改】</para>
    /// </summary>
    public enum HashAlgorithmType
    {
        /// <summary>
        /// None is 0, so an unset field of this type reads as None.
        /// </summary>
        None = 0,
        MD5 = 1, //MD5
        SHA = 2, //SHA-1
        SSHA = 3, //Salted SHA-1
        LBMD5 = 4 //Lotus Notes/Domino 5
    }
}
