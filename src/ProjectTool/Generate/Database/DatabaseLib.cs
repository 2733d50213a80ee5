/*
 * Generates the Erlang module database_lib.erl, a set of lookup functions over the configured
 * tables. Start opens one Writer in MysqlCodeDir and calls each generator in a fixed order. Each
 * generator begins with a blank line and a doc banner and writes all clauses of its function
 * together, as Erlang needs the clauses of one function to be contiguous. Most generators walk
 * TableList, emit one clause per qualifying table, and end with a catch-all that either returns a
 * default (false, unsplit) or calls exit. Column numbers come from ColumnInfo.Position, so the
 * Erlang side addresses fields by those positions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JsonConfig.Item;
using MySql.Data.MySqlClient;

namespace ProjectHelper.Generate.Database
{
    /// <summary>
    /// DatabaseLib 
    /// </summary>
    class DatabaseLib
    {
        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="setting"></param>
        public static void Start(CodeSetting setting)
        {
            // This single writer receives every generated function in the order of the calls below
            // and is closed only after the last one.
            Writer writer = new Writer(setting.AppConfig.MysqlCodeDir, "database_lib.erl");
            //生成头
            GenerateHeader(setting, writer);
            //生成表名
            GenerateTable(setting, writer);
            //生成表名字符串
            GenerateTableStr(setting, writer);
            //生成表名列表
            GenerateTableList(setting, writer);
            //是否忽略
            GenerateIsIngore(setting, writer);
            //是否分表
            GenerateHasSpilit(setting, writer);
            //分表字段位置
            GenerateSpilitPos(setting, writer);
            //分表数量
            GenerateSpilitCount(setting, writer);
            //字段字符串
            GenerateColStr(setting, writer);
            //是否有自动增长字段
            GenerateHasInc(setting, writer);
            //自动字段增长位置
            GenerateIncColPos(setting, writer);
            //字段数量
            GenerateColCount(setting, writer);
            //自增长字段位置列表
            GeneratePKColPosList(setting, writer);
            writer.Close();
        }

        /// <summary>
        /// 生成头
        /// </summary>
        private static void GenerateHeader(CodeSetting setting, Writer writer)
        {
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% Author : dev@mail.example");
            writer.WriteLine("%% Created by : 李明");
            writer.WriteLine("%% Description : 数据库结构,本文件项目工具生成,无需修改");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            //Module
            writer.WriteLine("-module(database_lib).");
            writer.WriteLine();
            //Export
            writer.WriteLine("-export([");
            // The export list must name every function generated below with its arity; the tabs
            // only line up the trailing comments.
            writer.WriteLine("table/1,\t\t\t\t\t\t%%-----表名", 1);
            writer.WriteLine("table_str/1,\t\t\t\t\t%%-----表名字符串", 1);
            writer.WriteLine("table_list/0,\t\t\t\t\t%%-----表名列表", 1);
            writer.WriteLine("is_ingore/1,\t\t\t\t\t%%-----是否忽略表", 1);
            writer.WriteLine("has_spilit/1,\t\t\t\t\t%%-----是否分表", 1);
            writer.WriteLine("spilit_pos/1,\t\t\t\t\t%%-----分表字段位置", 1);
            writer.WriteLine("spilit_count/0,\t\t\t\t\t%%-----分表数量", 1);
            writer.WriteLine("column_str/2,\t\t\t\t\t%%-----字段字符串", 1);
            writer.WriteLine("has_increment/1,\t\t\t\t%%-----是否有自增长字段", 1);
            writer.WriteLine("increment_column_pos/1,\t\t\t%%-----增长字段位置", 1);
            writer.WriteLine("column_count/1,\t\t\t\t\t%%-----字段数量", 1);
            // This entry closes the list, so it has no trailing comma.
            writer.WriteLine("pk_column_pos_list/1\t\t\t%%-----自增长字段位置列表", 1);
            writer.WriteLine("]).");
        }

        /// <summary>
        /// 生成表名列表
        /// </summary>
        private static void GenerateTableList(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 表名列表");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            // With tables, the list is spread one atom per line with a comma after every atom but
            // the last. With none, a one-line empty list is written so table_list/0 still exists.
            if (setting.TableList.Count > 0)
            {
                writer.WriteLine("table_list () ->");
                int count = 0;
                writer.WriteLine("[", 1);
                foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
                {
                    count++;
                    // count equals Count only on the final entry, so with three tables only the
                    // third is written without a comma.
                    if (count >= setting.TableList.Count)
                    {
                        writer.WriteLine(entry.Key, 2);
                    }
                    else
                    {
                        writer.WriteLine(entry.Key + ",", 2);
                    }
                }
                writer.WriteLine("].", 1);
            }
            else
            {
                writer.WriteLine("table_list () -> [].");
            }
        }

        /// <summary>
        /// 生成表名
        /// </summary>
        private static void GenerateTable(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 表名");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
            {
                // Only tables with IsHasKey get a clause mapping pk_<table> to the table atom; any
                // other argument, including pk_ of a keyless table, reaches the exit clause.
                if (entry.Value.IsHasKey)
                {
                    writer.WriteLine("table (pk_" + entry.Key + ") -> " + entry.Key + ";");
                }
            }
            writer.WriteLine("table (_) -> exit(nonexistent_table).");
        }

        /// <summary>
        /// 生成表名字符串
        /// </summary>
        private static void GenerateTableStr(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 表名字符串");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
            {
                // Every table gets a clause returning its name wrapped in backticks as an Erlang
                // string, e.g. table_str (user) -> "`user`";.
                writer.WriteLine("table_str (" + entry.Key + ") -> \"`" + entry.Key + "`\";");
            }
            writer.WriteLine("table_str (_) -> exit(nonexistent_table).");
        }

        /// <summary>
        /// 是否忽略表
        /// </summary>
        private static void GenerateIsIngore(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 是否忽略表");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
            {
                //忽略初始化
                if (entry.Value.IsIngoreInit)
                {
                    // Only tables flagged IsIngoreInit get a true clause; every other atom falls
                    // through to false, so unknown tables do not raise.
                    writer.WriteLine("is_ingore (" + entry.Key + ") -> true;");
                }
            }
            writer.WriteLine("is_ingore (_) -> false.");
        }

        /// <summary>
        /// 是否分表
        /// </summary>
        private static void GenerateHasSpilit(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 是否分表");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
            {
                //是否分表
                if (entry.Value.IsHasFlag)
                {
                    // Tables flagged IsHasFlag answer true; all others, known or not, get false
                    // from the catch-all.
                    writer.WriteLine("has_spilit (" + entry.Key + ") -> true;");
                }
            }
            writer.WriteLine("has_spilit (_) -> false.");
        }

        /// <summary>
        /// 分表字段位置
        /// </summary>
        private static void GenerateSpilitPos(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 分表字段位置");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
            {
                //有分表列
                if (entry.Value.IsHasFlag)
                {
                    // Clauses keyed by the table name return the Position of FlagColumn as found
                    // in ColumnList, converted to an integer.
                    int pos = Convert.ToInt32(entry.Value.ColumnList[entry.Value.FlagColumn].Position);
                    writer.WriteLine("spilit_pos (" + entry.Key + ") -> " + pos + ";");
                }
            }
            // A second pass over NITableList adds clauses keyed by pk_<table>, skipping tables
            // flagged IsIngoreInit. Each returns the zero-based index of the flag column within
            // PRIKeyList, or notpk when that column is not a primary key; for keys [server_id,
            // uid] and flag uid the result is 1.
            foreach (KeyValuePair<string, TableInfo> entry in setting.NITableList)
            {
                //有分表列与没有忽略初始化
                if (entry.Value.IsHasFlag && !entry.Value.IsIngoreInit)
                {
                    int pos = entry.Value.PRIKeyList.IndexOf(entry.Value.FlagColumn);
                    if (pos == -1)
                    {
                        writer.WriteLine("spilit_pos (pk_" + entry.Key + ") -> notpk;");
                    }
                    else
                    {
                        writer.WriteLine("spilit_pos (pk_" + entry.Key + ") -> " + pos + ";");
                    }
                }
            }
            // Arguments with no clause return unsplit rather than exiting.
            writer.WriteLine("spilit_pos (_) -> unsplit.");
        }

        /// <summary>
        /// 是否有自增长字段
        /// </summary>
        private static void GenerateHasInc(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 是否有自增长字段");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
            {
                //是否有自增主键
                if (entry.Value.IsHasAutoIncKey)
                {
                    // Only tables with IsHasAutoIncKey answer true; everything else returns false.
                    writer.WriteLine("has_increment (" + entry.Key + ") -> true;");
                }
            }
            writer.WriteLine("has_increment (_) -> false.");
        }

        /// <summary>
        /// 增长字段位置
        /// </summary>
        private static void GenerateIncColPos(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 增长字段位置");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
            {
                //是否有自增主键
                if (entry.Value.IsHasAutoIncKey)
                {
                    // Returns the Position of AutoIncColumn for the same tables that has_increment
                    // marks true; any other table exits, whereas has_increment answers false
                    // without raising.
                    writer.WriteLine("increment_column_pos (" + entry.Key + ") -> " + entry.Value.ColumnList[entry.Value.AutoIncColumn].Position + ";");
                }
            }
            writer.WriteLine("increment_column_pos (_) -> exit(nonexistent_table).");
        }

        /// <summary>
        /// 字段数量
        /// </summary>
        private static void GenerateColCount(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 字段数量");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
            {
                // The value is the number of entries in ColumnList, so the row_key and row_ver
                // fields that database.hrl adds to each record are not counted.
                writer.WriteLine("column_count (" + entry.Key + ") -> " + entry.Value.ColumnList.Count + ";");
            }
            writer.WriteLine("column_count (_) -> exit(nonexistent_table).");
        }

        /// <summary>
        /// 自增长字段位置列表
        /// </summary>
        private static void GeneratePKColPosList(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 自增长字段位置列表");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
            {
                // Each table gets a one-line clause listing the Position of each primary key in
                // PRIKeyList order; keys at positions 1 and 3 give pk_column_pos_list (t) ->
                // [1,3];.
                writer.Write("pk_column_pos_list (" + entry.Key + ") -> [");
                int count = 0;
                foreach (string key in entry.Value.PRIKeyList)
                {
                    count++;
                    if (count >= entry.Value.PRIKeyList.Count)
                    {
                        writer.Write(entry.Value.ColumnList[key].Position + "];");
                    }
                    else
                    {
                        writer.Write(entry.Value.ColumnList[key].Position + ",");
                    }
                }
                //没有主键
                if (count == 0)
                {
                    // With no primary keys nothing was written inside the brackets, so the list is
                    // closed here as [].
                    writer.Write("];");
                }
                // Each clause is ended here, after either the last key or the empty list.
                writer.EndLine();
            }
            writer.WriteLine("pk_column_pos_list (_) -> exit(nonexistent_table).");
        }

        /// <summary>
        /// 字段字符串
        /// </summary>
        private static void GenerateColStr(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 字段字符串");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
            {
                foreach (KeyValuePair<string, ColumnInfo> column in entry.Value.ColumnList)
                {
                    // One clause per table and column, keyed by the column's Position and
                    // returning the backticked name. All tables share this function, so every
                    // table's clauses form one sequence before the single catch-all.
                    writer.WriteLine("column_str (" + entry.Key + ", " + column.Value.Position + ") -> \"`" + column.Key + "`\";");
                }
            }
            writer.WriteLine("column_str (_, _) -> exit(nonexistent_table).");
        }

        /// <summary>
        /// 分表数量
        /// </summary>
        private static void GenerateSpilitCount(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 分表数量");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            // The split count is the fixed value 100, taken from no setting.
            writer.WriteLine("spilit_count () -> 100.");
        }
    }
}
