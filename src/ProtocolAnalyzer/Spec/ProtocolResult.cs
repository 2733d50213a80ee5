namespace ProtocolAnalyzer.Spec
{
    /// <summary>
    /// 协议分析结果
    /// </summary>
    class ProtocolResult
    {
        /// <summary>
        /// 是否全部分析完成
        /// </summary>
        public bool Finish { set; get; }

        /// <summary>
        /// 错误信息:文件,行与错误
        /// </summary>
        public string Msg { set; get; }
    }
}
