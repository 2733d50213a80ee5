using System.Collections.Generic;

namespace ProtocolAnalyzer.Spec
{
    /// <summary>
    /// 协议模块:一个协议文件
    /// </summary>
    class ProtocolMod
    {
        /// <summary>
        /// 模块名:文件名(无扩展名)
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// 接口列表,按文件顺序
        /// </summary>
        public List<ProtocolApi> ApiList { set; get; } = new List<ProtocolApi>();

        /// <summary>
        /// 枚举常量:名 -> 值
        /// </summary>
        public Dictionary<string, int> EnumList { set; get; } = new Dictionary<string, int>();
    }
}
