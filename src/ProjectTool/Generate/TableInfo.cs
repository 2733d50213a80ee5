using System.Collections.Generic;

namespace ProjectHelper.Generate
{
    /// <summary>
    /// One database table as read by ServerCode.InitTableList, plus flags that later config passes
    /// set on it.
    /// </summary>
    class TableInfo
    {
        private bool _IsHasKey;
        /// <summary>
        /// Set true by a player_id column while reading, then overwritten by the split/unsplit
        /// pass. FlagColumn is null whenever this ends false.
        /// </summary>
        private bool _IsHasFlag;
        /// <summary>
        /// True for player_*_log tables and tables in the ingore list. Such tables are left out of
        /// NITableList.
        /// </summary>
        private bool _IsIngoreInit;
        private bool _IsHasAutoIncKey;

        private string _Name;
        private string _Comment;
        private string _FlagColumn;
        /// <summary>
        /// Holds the last auto_increment column seen, or null if there is none.
        /// </summary>
        private string _AutoIncColumn;

        private List<string> _PRIKeyList;
        private Dictionary<string, ColumnInfo> _ColumnList;
        
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="name"></param>
        public TableInfo(string name)
        {
            _Name = name;
            // Both collections exist from construction, so callers add to them directly without
            // null checks.
            _PRIKeyList = new List<string>();
            _ColumnList = new Dictionary<string, ColumnInfo>();
        }

        /// <summary>
        /// 是否拥有主键
        /// </summary>
        public bool IsHasKey { get { return _IsHasKey; } }

        /// <summary>
        /// 设置是否拥有主键
        /// </summary>
        /// <param name="ishaskey"></param>
        public void SetIsHasKey(bool ishaskey)
        {
            _IsHasKey = ishaskey;
        }

        /// <summary>
        /// 是否忽略初始化
        /// </summary>
        public bool IsIngoreInit { get { return _IsIngoreInit; } }

        /// <summary>
        /// 设置为忽略初始化
        /// </summary>
        /// <param name="isingoreinit"></param>
        public void SetIsIngoreInit(bool isingoreinit)
        {
            _IsIngoreInit = isingoreinit;
        }

        /// <summary>
        /// 是否拥有标识
        /// </summary>
        public bool IsHasFlag { get { return _IsHasFlag; } }

        /// <summary>
        /// 设置是否拥有标识
        /// </summary>
        /// <param name="ishasflag"></param>
        public void SetIsHasFlag(bool ishasflag)
        {
            _IsHasFlag = ishasflag;
        }

        /// <summary>
        /// 是否拥有自增主键
        /// </summary>
        public bool IsHasAutoIncKey { get { return _IsHasAutoIncKey; } }

        /// <summary>
        /// 设置拥有自增主键
        /// </summary>
        /// <param name="ishasautoinckey"></param>
        public void SetIsHasAutoIncKey(bool ishasautoinckey)
        {
            _IsHasAutoIncKey = ishasautoinckey;
        }

        /// <summary>
        /// 获取表名
        /// </summary>
        public string Name { get { return _Name; } }

        /// <summary>
        /// 设置表名
        /// </summary>
        /// <param name="name"></param>
        public void SetName(string name)
        {
            _Name = name;
        }

        /// <summary>
        /// 获取备注
        /// </summary>
        public string Comment { get { return _Comment; } }

        /// <summary>
        /// 设置备注
        /// </summary>
        /// <param name="comment"></param>
        public void SetComment(string comment)
        {
            _Comment = comment;
        }

        /// <summary>
        /// 获取标识字段
        /// </summary>
        public string FlagColumn { get { return _FlagColumn; } }

        /// <summary>
        /// 设置标识字段
        /// </summary>
        /// <param name="flagcolumn"></param>
        public void SetFlagColumn(string flagcolumn)
        {
            _FlagColumn = flagcolumn;
        }

        /// <summary>
        /// 获取自增字段
        /// </summary>
        public string AutoIncColumn { get { return _AutoIncColumn; } }

        /// <summary>
        /// 设置自增字段
        /// </summary>
        /// <param name="autoinccolumn"></param>
        public void SetAutoIncColumn(string autoinccolumn)
        {
            _AutoIncColumn = autoinccolumn;
        }

        /// <summary>
        /// 获取主键列表
        /// </summary>
        public List<string> PRIKeyList { get { return _PRIKeyList; } }

        /// <summary>
        /// 设置主键列表
        /// </summary>
        /// <param name="prikeylist"></param>
        public void SetPRIKeyList(List<string> prikeylist)
        {
            // Replaces the list itself. Anything holding the old reference no longer sees changes.
            _PRIKeyList = prikeylist;
        }

        /// <summary>
        /// 获取字段列表
        /// </summary>
        public Dictionary<string, ColumnInfo> ColumnList { get { return _ColumnList;} }

        /// <summary>
        /// 设置字段列表
        /// </summary>
        /// <param name="columnlist"></param>
        public void SetColumnList(Dictionary<string, ColumnInfo> columnlist)
        {
            _ColumnList = columnlist;
        }
    }
}
