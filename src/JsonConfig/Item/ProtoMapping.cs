namespace JsonConfig.Item
{
    /// <summary>
    /// 协议映射项
    /// </summary>
    class ProtoMapping
    {
        /// <summary>
        /// 协议号
        /// </summary>
        public int Id { set; get; }

        /// <summary>
        /// 接口:"模块:函数"
        /// </summary>
        public string Api { set; get; }

        /// <summary>
        /// 请求消息,无则为""
        /// </summary>
        public string In { set; get; } = "";

        /// <summary>
        /// 返回消息,无则为""
        /// </summary>
        public string Out { set; get; } = "";
    }
}
