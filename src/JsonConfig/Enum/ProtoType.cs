namespace JsonConfig.Enum
{
    /// <summary>
    /// 协议类型
    /// </summary>
    enum ProtoType
    {
        /// <summary>
        /// 用户自定义:协议文档
        /// </summary>
        USER_DEFINE,
        /// <summary>
        /// protobuf:协议映射文件
        /// </summary>
        PROTOBUF
    }
}
