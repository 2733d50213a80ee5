using System.Collections.Generic;

namespace ProtocolAnalyzer.Spec
{
    /// <summary>
    /// 协议类
    /// </summary>
    class ProtocolClass
    {
        /// <summary>
        /// 类Id:整个文档内从1起
        /// </summary>
        public int Id { set; get; }

        /// <summary>
        /// 类名
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// 所属模块名
        /// </summary>
        public string ModName { set; get; }

        /// <summary>
        /// 父类名,无父类为null
        /// </summary>
        public string PClassName { set; get; }

        /// <summary>
        /// 父类模块名,无父类为null
        /// </summary>
        public string PModName { set; get; }

        /// <summary>
        /// 字段:父类字段在前,再本类字段
        /// </summary>
        public Dictionary<string, ProtocolData> DataList { set; get; } = new Dictionary<string, ProtocolData>();
    }
}
