/*
 * Holds one table-split rule, a table name plus its split column, and compares rules by table name
 * alone.
 */
namespace JsonConfig.Item
{
    /// <summary>
    /// 分表配置项
    /// </summary>
    class TableSplit
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string Table { set; get; }

        /// <summary>
        /// 分表字段
        /// </summary>
        public string Column { set; get; }

        /// <summary>
        /// 表名相同即相等
        /// </summary>
        public override bool Equals(object obj)
        {
            TableSplit other = obj as TableSplit;
            // Column is ignored, so two rules for one table with different columns count as equal.
            return other != null && other.Table == Table;
        }

        public override int GetHashCode()
        {
            // A null table gives 0, which keeps hashing consistent with Equals, since two
            // null-named rules are equal.
            return Table == null ? 0 : Table.GetHashCode();
        }
    }
}
