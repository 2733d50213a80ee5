namespace JsonConfig.Item
{
    /// <summary>
    /// 宏定义表配置项
    /// </summary>
    class TableSign
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string Table { set; get; }

        /// <summary>
        /// 宏名字段
        /// </summary>
        public string Key { set; get; }

        /// <summary>
        /// 宏值字段
        /// </summary>
        public string Value { set; get; }

        /// <summary>
        /// 描述字段
        /// </summary>
        public string Desc { set; get; }

        /// <summary>
        /// 宏名前缀
        /// </summary>
        public string Prefix { set; get; }

        /// <summary>
        /// 注释
        /// </summary>
        public string Common { set; get; }
    }
}
