/*
 * Loads the database mapping JSON into four lists: tables skipped on init, tables split by a
 * column, tables left unsplit, and tables that get macro definitions. Because each list is created
 * empty before loading, a key missing from the file leaves that list empty rather than null.
 */
using System.Collections.Generic;
using System.IO;
using JsonConfig.Item;
using Newtonsoft.Json;

namespace JsonConfig
{
    /// <summary>
    /// 数据库映射配置
    /// </summary>
    class MysqlMapping
    {
        /// <summary>
        /// 读取数据库映射文件(JSON)
        /// </summary>
        /// <param name="path"></param>
        public MysqlMapping(string path)
        {
            // File keys must match the JsonProperty names exactly, including the spellings ingore,
            // split, unsplit and sign.
            JsonConvert.PopulateObject(File.ReadAllText(path), this);
        }

        /// <summary>
        /// 忽略初始化的表
        /// </summary>
        [JsonProperty("ingore")]
        public List<string> IngoreList { set; get; } = new List<string>();

        /// <summary>
        /// 分表的表与字段
        /// </summary>
        [JsonProperty("split")]
        public List<TableSplit> SpiltList { set; get; } = new List<TableSplit>();

        /// <summary>
        /// 不分表的表
        /// </summary>
        [JsonProperty("unsplit")]
        public List<string> UnSpiltList { set; get; } = new List<string>();

        /// <summary>
        /// 生成宏定义的表
        /// </summary>
        [JsonProperty("sign")]
        public List<TableSign> SignList { set; get; } = new List<TableSign>();
    }
}
