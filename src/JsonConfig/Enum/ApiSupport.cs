/*
 * Lists the integer widths that the configured protocol number type can take.
 */
namespace JsonConfig.Enum
{
    /// <summary>
    /// 协议号类型
    /// </summary>
    enum ApiSupport
    {
        BYTE,
        SBYTE,
        SHORT,
        USHORT,
        INT
    }
}
