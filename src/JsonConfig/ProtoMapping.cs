using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace JsonConfig
{
    /// <summary>
    /// 协议映射配置
    /// </summary>
    class ProtoMapping
    {
        /// <summary>
        /// 读取协议映射文件(JSON数组)
        /// </summary>
        /// <param name="path"></param>
        public ProtoMapping(string path)
        {
            MappingList = JsonConvert.DeserializeObject<List<Item.ProtoMapping>>(File.ReadAllText(path));
        }

        /// <summary>
        /// 协议映射列表
        /// </summary>
        public List<Item.ProtoMapping> MappingList { set; get; }
    }
}
