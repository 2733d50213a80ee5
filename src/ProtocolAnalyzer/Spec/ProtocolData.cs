using ProtocolAnalyzer.Enum;

namespace ProtocolAnalyzer.Spec
{
    /// <summary>
    /// 协议字段
    /// </summary>
    class ProtocolData
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// 字段类型
        /// </summary>
        public ProtoKeywordType Type { set; get; }

        /// <summary>
        /// 所属模块名
        /// </summary>
        public string ModName { set; get; }

        /// <summary>
        /// 声明该字段的类Id,接口字段为0
        /// </summary>
        public int ClsId { set; get; }

        /// <summary>
        /// typeof/list引用的类名
        /// </summary>
        public string PClassName { set; get; }

        /// <summary>
        /// typeof/list引用的类模块名
        /// </summary>
        public string PModName { set; get; }
    }
}
