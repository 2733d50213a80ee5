using System.Collections.Generic;
using JsonConfig;

namespace ProjectHelper.Generate
{
    /// <summary>
    /// 代码生成配置
    /// </summary>
    class CodeSetting
    {
        /// <summary>
        /// InApiID数量
        /// </summary> 
        public int InApiCount { set; get; }
        
        /// <summary>
        /// 存在参数的InApiID数量
        /// </summary>
        public int InApiArgCount { set; get; }

        /// <summary>
        /// 存在返回的OutApiID数量
        /// </summary> 
        public int OutApiArgCount { set; get; }

        /// <summary>
        /// 无返回的OutApiID数量
        /// </summary> 
        public int OutApiNotArgCount { set; get; }
        
        /// <summary>
        /// 项目配置
        /// </summary>
        public AppConfig AppConfig { set; get; }

        /// <summary>
        /// 数据库映射文件
        /// </summary>
        public MysqlMapping MysqlMapping { set; get; }

        /// <summary>
        /// 协议映射文件
        /// </summary>
        public ProtoMapping ProtoMapping { set; get; }

        /// <summary>
        /// 协议信息文件
        /// </summary>
        public ProtocolAnalyzer.Spec.ProtocolDoc ProtoDoc { set; get; }

        /// <summary>
        /// 有PRI的表
        /// </summary>
        public Dictionary<string, TableInfo> TableList { set; get; }

        /// <summary>
        /// 不忽略初始化的表
        /// </summary>
        public Dictionary<string, TableInfo> NITableList { set; get; }

    }
}
