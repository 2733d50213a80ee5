/*
 * Names every keyword a protocol document may use as a type: numeric scalars, bool, enum, string,
 * typeof and list.
 */
namespace ProtocolAnalyzer.Enum
{
    /// <summary>
    /// 协议关键字类型,文档中写作小写
    /// </summary>
    enum ProtoKeywordType
    {
        ENUM,
        BOOL,
        BYTE,
        SBYTE,
        SHORT,
        USHORT,
        INT,
        UINT,
        LONG,
        ULONG,
        FLOAT,
        DOUBLE,
        STRING,
        TYPEOF,
        LIST
    }
}
