/*
 * Writes the Erlang header database.hrl from the table and sign settings. Start opens one Writer
 * and runs GenerateHeader, GenerateRecord and GenerateEnum in that order before closing it, so the
 * output follows that sequence. For each entry in TableList, GenerateRecord emits a primary-key
 * record pk_<table> and then a full record whose fields are row_key, every column with its
 * default, and row_ver. Only when SignList is non-empty does GenerateEnum open a MySQL connection,
 * turning each row of each configured table into a -define macro. QuoteName and QuoteTable
 * backtick-quote the identifiers placed into those SELECT statements.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JsonConfig.Item;
using MySql.Data.MySqlClient;

namespace ProjectHelper.Generate.Database
{
    /// <summary>
    /// DatabaseHrl 
    /// </summary>
    class DatabaseHrl
    {
        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="setting"></param>
        public static void Start(CodeSetting setting)
        {
            // All three generators share this writer, so it must stay open until Close; the file
            // is written under HrlCodeDir.
            Writer writer = new Writer(setting.AppConfig.HrlCodeDir, "database.hrl");
            //生成头
            GenerateHeader(setting, writer);
            //生成数据结构
            GenerateRecord(setting, writer);
            //生成枚举
            GenerateEnum(setting, writer);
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
            writer.WriteLine("%% Description : 数据库表结构转record,本文件项目工具生成,无需修改");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");

            // The blank line is written only when at least one table follows, so an empty
            // TableList leaves the header with no trailing gap.
            if (setting.TableList.Count > 0)
            {
                writer.WriteLine();
            }
        }

        /// <summary>
        /// 生成数据结构
        /// </summary>
        private static void GenerateRecord(CodeSetting setting, Writer writer)
        {
            //计数
            int i = 0;
            // i counts finished tables so that a blank separator goes between records but not
            // after the last one.
            foreach (KeyValuePair<string, TableInfo> entry in setting.TableList)
            {
                //是否有注释
                if (entry.Value.Comment == "")
                {
                    // Only an exactly empty Comment prints the placeholder; a null Comment goes to
                    // the else branch, where string concatenation prints nothing after the dash.
                    writer.WriteLine("%%-----表注释 - 无");
                }
                else
                {
                    writer.WriteLine("%%-----表注释 - " + entry.Value.Comment);
                }
                //生成Record
                writer.Write("-record(pk_" + entry.Key + ",{");
                {
                    // j counts keys written so the last key can close the record with '}).' and
                    // the zero-key case can be detected afterwards; for keys [id, type] on table t
                    // the line is -record(pk_t,{id,type}).
                    int j = 0;
                    foreach (string key in entry.Value.PRIKeyList)
                    {
                        j++;
                        //是否最后一个字符
                        if (j >= entry.Value.PRIKeyList.Count)
                        {
                            writer.Write(key + "})."); writer.EndLine();
                        }
                        else
                        {
                            writer.Write(key + ",");
                        }
                    }
                    //没有主键
                    if (j == 0)
                    {
                        // With no primary keys the loop writes nothing, so this closes the record
                        // as -record(pk_t,{}).
                        writer.Write("})."); writer.EndLine();
                    }
                }
                // The full record is spread over lines: the name on its own line, then the fields
                // inside braces, each field on one line.
                writer.WriteLine("-record(");
                writer.WriteLine(entry.Key + ",", 1);
                writer.WriteLine("{", 1);

                //生成row_key
                writer.Write("row_key,", 2);
                // row_key is always the first field; its trailing comment gets the fixed value 10,
                // while the column comments below compute theirs from the line length.
                writer.Write("%%-----字段注释 - 主键", 10);
                writer.EndLine();
                foreach (KeyValuePair<string, ColumnInfo> column in entry.Value.ColumnList)
                {
                    // A null Default gives 'col = null,', an empty one gives 'col = "",', and any
                    // other value is pasted verbatim as Erlang source after the equals sign.
                    if (column.Value.Default != null)
                    {
                        if (column.Value.Default == "")
                        {
                            writer.Write(column.Key + " = \"\",", 2);
                        }
                        else
                        {
                            writer.Write(column.Key + " = " + column.Value.Default + ",", 2);
                        }
                    }
                    else
                    {
                        writer.Write(column.Key + " = null,", 2);
                    }
                    //长度计算
                    int length = 14 - writer.LineLength / 4;
                    // length is 14 minus a quarter of the current line length, using integer
                    // division; a 22-character field line gives 14 - 5 = 9, so longer lines get a
                    // smaller value.
                    if (column.Value.Comment == null)
                    {
                        writer.Write("%%-----字段注释 - 无", length);
                    }
                    else
                    {
                        writer.Write("%%-----字段注释 - " + column.Value.Comment, length);
                    }
                    writer.EndLine();
                }

                //生成row_ver
                writer.Write("row_ver = 0", 2);
                // row_ver is the last field and has no trailing comma, which lets every column
                // line above end with a comma.
                writer.Write("%%-----字段注释 - 版本", 10);
                writer.EndLine();

                writer.WriteLine("}", 1);
                writer.WriteLine(").");
                // The blank line only separates records; none is written after the last table.
                if (i < setting.TableList.Count - 1)
                {
                    writer.WriteLine();
                }
                i++;
            }
        }

        /// <summary>
        /// 生成枚举
        /// </summary>
        private static void GenerateEnum(CodeSetting setting, Writer writer)
        {
            // With no sign mappings there is no database access and no blank line before the
            // macros.
            if (setting.MysqlMapping.SignList.Count == 0)
            {
                return;
            }
            //连接数据库
            writer.WriteLine();
            // All connection settings come from AppConfig; this one connection serves every sign
            // table and is closed after the loop.
            MySqlConnection connection = new MySqlConnection("Server=" + setting.AppConfig.MysqlHost + ";Uid=" + setting.AppConfig.MysqlUsername + ";Pwd=" + setting.AppConfig.MysqlPassword + ";Port=" + setting.AppConfig.MysqlPort + ";Database=" + setting.AppConfig.MysqlDatabase + ";");
            connection.Open();
            int i = 0;
            foreach (TableSign tableSign in setting.MysqlMapping.SignList)
            {
                // Each configured table is read through three named columns, Key, Value and Desc;
                // quoting lets names that contain backticks, or a schema prefix, still form valid
                // identifiers.
                MySqlCommand command = new MySqlCommand("SELECT " + QuoteName(tableSign.Key) + "," + QuoteName(tableSign.Value) + "," + QuoteName(tableSign.Desc) + " FROM " + QuoteTable(tableSign.Table), connection);
                MySqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Values are fetched by the same column names that were placed into the
                    // SELECT.
                    string key = reader.GetString(tableSign.Key);
                    string value = reader.GetString(tableSign.Value);
                    string desc = reader.GetString(tableSign.Desc);
                    // Key and value are upper-cased; for Prefix 'item', key 'sword' and value '3'
                    // the line is -define(ITEM_SWORD,3). followed by the comment.
                    writer.Write("-define(" + tableSign.Prefix.ToUpper() + "_" + key.ToUpper() + "," + value.ToUpper() + ").");
                    int length = 14 - writer.LineLength / 4;
                    writer.Write("%%-----" + tableSign.Common + " - " + desc, length); writer.EndLine();
                }
                // The reader must be closed before the next command runs on this connection,
                // because a MySqlConnection allows only one open reader at a time.
                reader.Close();
                // A blank line separates the groups of macros for different tables, with none
                // after the last group.
                if (i < setting.MysqlMapping.SignList.Count - 1)
                {
                    writer.WriteLine();
                }
                i++;
            }
            connection.Close();
        }

        /// <summary>
        /// 标识符加引号
        /// </summary>
        private static string QuoteName(string name)
        {
            // Trims backticks from both ends, doubles any inner backtick and wraps the result, so
            // a`b becomes `a``b`; null is treated as an empty name.
            return "`" + (name ?? "").Trim('`').Replace("`", "``") + "`";
        }

        /// <summary>
        /// 表名加引号
        /// </summary>
        private static string QuoteTable(string table)
        {
            // Splits on dots and quotes each part separately, so db.items becomes `db`.`items`.
            return string.Join(".", Array.ConvertAll((table ?? "").Split('.'), QuoteName));
        }
    }
}
