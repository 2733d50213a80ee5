using System.Collections.Generic;

namespace ProtocolAnalyzer.Spec
{
    /// <summary>
    /// 协议接口
    /// </summary>
    class ProtocolApi
    {
        /// <summary>
        /// 协议号
        /// </summary>
        public int Id { set; get; }

        /// <summary>
        /// 接口名
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// 所属模块名
        /// </summary>
        public string ModName { set; get; }

        /// <summary>
        /// 请求字段:字段名 -> 字段,按顺序
        /// </summary>
        public Dictionary<string, ProtocolData> InDataList { set; get; } = new Dictionary<string, ProtocolData>();

        /// <summary>
        /// 返回字段:字段名 -> 字段,按顺序
        /// </summary>
        public Dictionary<string, ProtocolData> OutDataList { set; get; } = new Dictionary<string, ProtocolData>();
    }
}
