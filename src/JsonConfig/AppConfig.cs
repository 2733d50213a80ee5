using System.IO;
using JsonConfig.Enum;
using Newtonsoft.Json;

namespace JsonConfig
{
    /// <summary>
    /// 项目配置
    /// </summary>
    class AppConfig
    {
        /// <summary>
        /// 读取项目配置文件(JSON)
        /// </summary>
        /// <param name="path"></param>
        public AppConfig(string path)
        {
            JsonConvert.PopulateObject(File.ReadAllText(path), this);
        }

        /// <summary>
        /// 协议类型
        /// </summary>
        public ProtoType ProtoType { set; get; }

        /// <summary>
        /// 协议映射文件路径
        /// </summary>
        public string ProtoMaping { set; get; }

        /// <summary>
        /// 数据库映射文件路径
        /// </summary>
        public string MysqlMapping { set; get; }

        /// <summary>
        /// 协议文档目录
        /// </summary>
        public string ProtoDir { set; get; }

        /// <summary>
        /// TypeScript代码目录
        /// </summary>
        public string TSCodeDir { set; get; }

        /// <summary>
        /// 路由代码目录
        /// </summary>
        public string RouterCodeDir { set; get; }

        /// <summary>
        /// Hrl代码目录
        /// </summary>
        public string HrlCodeDir { set; get; }

        /// <summary>
        /// 数据库代码目录
        /// </summary>
        public string MysqlCodeDir { set; get; }

        /// <summary>
        /// 枚举代码目录
        /// </summary>
        public string EnumCodeDir { set; get; }

        /// <summary>
        /// 数据库地址
        /// </summary>
        public string MysqlHost { set; get; }

        /// <summary>
        /// 数据库端口
        /// </summary>
        public int MysqlPort { set; get; }

        /// <summary>
        /// 数据库用户名
        /// </summary>
        public string MysqlUsername { set; get; }

        /// <summary>
        /// 数据库密码
        /// </summary>
        public string MysqlPassword { set; get; }

        /// <summary>
        /// 数据库名
        /// </summary>
        public string MysqlDatabase { set; get; }

        /// <summary>
        /// 协议号类型
        /// </summary>
        public ApiSupport ApiSupport { set; get; }

        /// <summary>
        /// 枚举类型
        /// </summary>
        public EnumSupport EnumSupport { set; get; }

        /// <summary>
        /// 是否支持64位整数
        /// </summary>
        public bool IsSupportLong { set; get; }

        /// <summary>
        /// 枚举范围:doc为整个文档一个文件,否则每个模块一个文件
        /// </summary>
        public string EnumRange { set; get; }
    }
}
