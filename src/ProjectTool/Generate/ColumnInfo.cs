namespace ProjectHelper.Generate
{
    /// <summary>
    /// 列信息
    /// </summary>
    class ColumnInfo
    {
        /// <summary>
        /// 是否为NULL
        /// </summary>
        private bool _IsNull;
        /// <summary>
        /// 是否为PRIMARY KEY
        /// </summary>
        private bool _IsKey;
        /// <summary>
        /// 是否为自增字段
        /// </summary>
        private bool _IsAutoInc;
        /// <summary>
        /// 表字段命
        /// </summary>
        private string _Name;
        /// <summary>
        /// 表字段类型
        /// </summary>
        private string _Type;
        /// <summary>
        /// 表字段默认值
        /// </summary>
        private string _Default;
        /// <summary>
        /// 表字段位置
        /// </summary>
        private string _Position;
        /// <summary>
        /// 表字段注释
        /// </summary>
        private string _Comment;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="name"></param>
        public ColumnInfo(string name)
        {
            // Every other field starts unset, strings null and flags false, until its setter runs.
            _Name = name;
        }

        /// <summary>
        /// 列名称
        /// </summary>
        public string Name { get { return _Name; } }

        /// <summary>
        /// 设置列名称
        /// </summary>
        /// <param name="name"></param>
        public void SetName(string name)
        {
            _Name = name;
        }

        /// <summary>
        /// 列类型
        /// </summary>
        public string Type { get { return _Type; } }

        /// <summary>
        /// 设置列类型
        /// </summary>
        /// <param name="type"></param>
        public void SetType(string type)
        {
            // Holds the bare DATA_TYPE read from information_schema, without length or sign.
            _Type = type;
        }

        /// <summary>
        /// 是否为空
        /// </summary>
        public bool IsNull { get { return _IsNull; } }

        /// <summary>
        /// 设置是否为空
        /// </summary>
        /// <param name="isnull"></param>
        public void SetIsNull(bool isnull)
        {
            _IsNull = isnull;
        }

        /// <summary>
        /// 默认值
        /// </summary>
        public string Default { get { return _Default; } }

        /// <summary>
        /// 设置默认值
        /// </summary>
        /// <param name="def"></param>
        public void SetDefault(string def)
        {
            // Null means the column has no default. ServerCode stores null rather than an empty
            // string, so callers can tell the two apart.
            _Default = def;
        }

        /// <summary>
        /// 是否为主键
        /// </summary>
        public bool IsKey { get { return _IsKey; } }

        /// <summary>
        /// 设置是否为主键
        /// </summary>
        /// <param name="iskey"></param>
        public void SetIsKey(bool iskey)
        {
            _IsKey = iskey;
        }

        /// <summary>
        /// 列在表内的位置
        /// </summary>
        public string Position { get { return _Position; } }

        /// <summary>
        /// 设置在表内的位置
        /// </summary>
        /// <param name="pos"></param>
        public void SetPosition(string pos)
        {
            // Holds ORDINAL_POSITION as text, counting from 1. Compare it as a number when
            // ordering, since "10" sorts before "2" as a string.
            _Position = pos;
        }

        /// <summary>
        /// 列是否是自动生成
        /// </summary>
        public bool IsAutoInc { get { return _IsAutoInc; } }

        /// <summary>
        /// 设置列是否是自动生成
        /// </summary>
        public void SetAutoInc(bool isautoInc)
        {
            _IsAutoInc = isautoInc;
        }

        /// <summary>
        /// 列的备注
        /// </summary>
        public string Comment { get { return _Comment; } }

        /// <summary>
        /// 设置列的备注
        /// </summary>
        public void SetComment(string comment)
        {
            // ServerCode passes null for an empty comment, so callers only need to test for null.
            _Comment = comment;
        }
    }
}
