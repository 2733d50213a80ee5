/*
 * Lists the integer widths that the configured enum type can take.
 */
namespace JsonConfig.Enum
{
    /// <summary>
    /// 枚举类型
    /// </summary>
    enum EnumSupport
    {
        BYTE,
        SBYTE,
        SHORT,
        USHORT,
        INT
    }
}
