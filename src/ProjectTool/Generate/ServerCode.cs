/*
 * Drives Erlang server code generation, filling one shared CodeSetting with protocol data the same
 * way as the client side. It then emits the router files, reads the live MySQL schema into table
 * descriptions, and emits the database and enum files. InitTableList must run before the database
 * generators, because it is what fills TableList and NITableList on the setting. Reading the
 * tables checks the mapping config against the schema and drops keyless tables unless they are log
 * or ignored tables. It also decides, per table, whether and on which column data is split.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MySql.Data.MySqlClient;
using ProjectHelper.Generate.Router;
using ProjectHelper.Generate.Database;
using ProjectHelper.Generate.Enum;
using JsonConfig;
using JsonConfig.Item;
using JsonConfig.Enum;
using PT = ProtocolAnalyzer;
using PC = ProtocolAnalyzer.Spec;

namespace ProjectHelper.Generate
{
    class ServerCode
    {
        /// <summary>
        /// 生成服务端代码:erlang
        /// </summary>
        /// <param name="appConfig"></param>
        public static void Start(AppConfig appConfig)
        {
            //生成配置
            CodeSetting setting = new CodeSetting();

            //代码基础配置
            setting.AppConfig = appConfig;

            //协议
            //协议类型为protobuf
            if (appConfig.ProtoType == ProtoType.PROTOBUF)
            {
                setting.ProtoMapping = new JsonConfig.ProtoMapping(appConfig.ProtoMaping);
            }

            //读取数据库映射配置
            setting.MysqlMapping = new MysqlMapping(appConfig.MysqlMapping);

            string pDir = Path.GetFullPath(setting.AppConfig.ProtoDir);
            
            //协议类型为protobuf
            if (appConfig.ProtoType == ProtoType.PROTOBUF)
            {
                // Each mapping counts once toward InApiCount and toward exactly one of the two Out
                // counters.
                foreach (JsonConfig.Item.ProtoMapping pm in setting.ProtoMapping.MappingList)
                {
                    if(pm.In != "")
                    {
                        setting.InApiArgCount++;
                    }
                    setting.InApiCount++;

                    if(pm.Out != "")
                    {
                        setting.OutApiArgCount++;
                    }
                    else
                    {
                        setting.OutApiNotArgCount++;
                    }
                }
            }
            //协议类型为用户自定义
            else
            {
                PC.ProtocolDoc pDoc = new PC.ProtocolDoc(pDir, appConfig, false);
                foreach (KeyValuePair<string, PC.ProtocolMod> pmod in pDoc.ModList)
                {
                    foreach (PC.ProtocolApi api in pmod.Value.ApiList)
                    {
                        if (api.InDataList.Count > 0)
                        {
                            setting.InApiArgCount++;
                        }
                        setting.InApiCount++;

                        if (api.OutDataList.Count > 0)
                        {
                            setting.OutApiArgCount++;
                        }
                        else
                        {
                            setting.OutApiNotArgCount++;
                        }
                    }
                }

                setting.ProtoDoc = pDoc;
                // A protocol parse that did not finish aborts with its message before any router
                // file is generated.
                if(!pDoc.Result.Finish)
                {
                    throw new Exception(pDoc.Result.Msg);
                }
            }

            //生成router_decode.erl文件
            RouterDecode.Start(setting);

            //生成router_encode.erl文件
            RouterEncode.Start(setting);

            //生成router_lib.erl文件
            RouterLib.Start(setting);

            //读取数据库表结构
            InitTableList(setting);
  
            //生成加载数据库声明的文件
            DatabaseHrl.Start(setting);

            //生成加载数据库定义的文件
            DatabaseLib.Start(setting);

            EnumHrl.Start(setting);
        }


        /// <summary>
        /// 获取数据库结构
        /// </summary>
        /// <param name="setting"></param>
        private static void InitTableList(CodeSetting setting)
        {
            //连接数据库并读取
            MySqlConnection conn = new MySqlConnection("Server="+ setting.AppConfig.MysqlHost 
                + ";Uid="+ setting.AppConfig.MysqlUsername 
                + ";Pwd="+ setting.AppConfig.MysqlPassword 
                + ";Port="+ setting.AppConfig.MysqlPort
                + ";Database=information_schema;");

            // The connection targets information_schema; the project schema is passed as the
            // @database parameter below rather than as the connection's database.
            conn.Open();

            // 获取数据库表结构
            string sql = @"SELECT b.`TABLE_NAME`,
                                                b.`COLUMN_NAME`,
                                                b.`DATA_TYPE`,
                                                b.`COLUMN_DEFAULT`,
                                                b.`IS_NULLABLE`,
                                                b.`COLUMN_KEY`,
                                                b.`ORDINAL_POSITION`,
                                                b.`EXTRA`,
                                                b.`COLUMN_COMMENT`,
                                                a.`TABLE_COMMENT`
                                         FROM   information_schema.`TABLES` a
                                         RIGHT  JOIN information_schema.`COLUMNS` b on a.`TABLE_NAME` = b.`TABLE_NAME` 
                                         WHERE  a.`TABLE_SCHEMA` = @database 
                                         AND    b.`TABLE_SCHEMA` = @database
                                         ORDER  BY `TABLE_NAME` ASC, `ORDINAL_POSITION` ASC;";

            // Rows come ordered by table name and then column position, so all columns of a table
            // arrive together and the first row of a table is its first column. Both the TABLES
            // and COLUMNS sides are filtered on the same schema, which keeps same-named tables of
            // other schemas out of the join.
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.Parameters.AddWithValue("@database", setting.AppConfig.MysqlDatabase);
            MySqlDataReader result = cmd.ExecuteReader();

            //最终表信息
            setting.TableList = new Dictionary<string, TableInfo>();

            //暂时临时表信息
            List<string> TempTableList = new List<string>();

            while (result.Read())
            {
                // Each row is one column; the first row seen for a table creates its TableInfo and
                // later rows are merged into it.
                string tableName = result.GetString("TABLE_NAME");

                //字段信息
                ColumnInfo column = new ColumnInfo(result.GetString("COLUMN_NAME")); 
                column.SetType(result.GetString("DATA_TYPE"));
                // COLUMN_KEY must be exactly PRI, so columns that are only part of a unique or
                // plain index are not counted as keys.
                column.SetIsKey(result.GetString("COLUMN_KEY") == "PRI");
                column.SetIsNull(result.GetString("IS_NULLABLE") != "NO");
                //若没有默认值,设置为NULL
                column.SetDefault(result.IsDBNull(result.GetOrdinal("COLUMN_DEFAULT")) ? null : result.GetString("COLUMN_DEFAULT"));
                column.SetPosition(result.GetString("ORDINAL_POSITION"));
                column.SetAutoInc(result.GetString("EXTRA") == "auto_increment");
                // An empty column comment is stored as null, the same way a missing default is.
                column.SetComment((result.GetString("COLUMN_COMMENT") == "") ? null : result.GetString("COLUMN_COMMENT"));

                //表与临时表转换
                if (setting.TableList.ContainsKey(tableName))
                {
                    // Table-level flags are ORed across columns, so one primary-key or
                    // auto-increment column is enough to set them; a table with columns id (PRI,
                    // auto_increment) and name ends with IsHasKey and IsHasAutoIncKey true and
                    // PRIKeyList [id].
                    setting.TableList[tableName].SetIsHasKey(column.IsKey || setting.TableList[tableName].IsHasKey);
                    setting.TableList[tableName].SetIsHasAutoIncKey(column.IsAutoInc || setting.TableList[tableName].IsHasAutoIncKey);
                    if (column.IsKey)
                    {
                        setting.TableList[tableName].PRIKeyList.Add(column.Name);
                    }
                    //拥有扫描标识字段,默认设置
                    if (column.Name.Equals("player_id"))
                    {
                        setting.TableList[tableName].SetIsHasFlag(true);
                    }
                    if (column.IsAutoInc)
                    {
                        // If several columns are auto-increment, the last one in position order is
                        // kept.
                        setting.TableList[tableName].SetAutoIncColumn(column.Name);
                    }
                    setting.TableList[tableName].ColumnList.Add(column.Name, column);
                }
                else
                {
                    //初始化表信息
                    TableInfo table = new TableInfo(tableName);
                    table.ColumnList.Add(column.Name, column);
                    table.SetIsHasKey(column.IsKey || table.IsHasKey);
                    table.SetIsHasAutoIncKey(column.IsAutoInc || table.IsHasAutoIncKey);
                    // The table comment is taken only from the first row, since every row of a
                    // table joins to the same TABLES row.
                    table.SetComment(result.GetString("TABLE_COMMENT"));
                    if (column.IsKey)
                    {
                        //设置主键
                        table.PRIKeyList.Add(column.Name);
                    }
                    //拥有扫描标识字段,默认设置
                    if (column.Name.Equals("player_id"))
                    {
                        table.SetIsHasFlag(true);
                    }
                    if (column.IsAutoInc)
                    {
                        table.SetAutoIncColumn(column.Name);
                    }

                    //添加表
                    setting.TableList.Add(tableName, table);

                    //放入临时表
                    TempTableList.Add(tableName);
                }
            }

            //关闭读取与连接
            result.Close();
            // Everything after this point works on the in-memory TableList only.
            conn.Close();


            /*验证配置*/
            foreach (string tname in setting.MysqlMapping.IngoreList)
            {
                // Every table named in the ingore, split, unsplit and sign config must exist in
                // the schema; these checks run before keyless tables are removed, so a listed
                // table without a primary key still passes here.
                if (!setting.TableList.ContainsKey(tname))
                {
                    throw new Exception("数据库映射配置节点:ingore,表名:" + tname + "不存在 !!");
                }
            }
            foreach (TableSplit tnameItem in setting.MysqlMapping.SpiltList)
            {
                if (!setting.TableList.ContainsKey(tnameItem.Table))
                {
                    throw new Exception("数据库映射配置节点:split,表名:" + tnameItem.Table + "不存在 !!");
                }
            }
            foreach (string tname in setting.MysqlMapping.UnSpiltList)
            {
                if (!setting.TableList.ContainsKey(tname))
                {
                    throw new Exception("数据库映射配置节点:unsplit,表名:" + tname + "不存在 !!");
                }
            }
            foreach (TableSign tname in setting.MysqlMapping.SignList)
            {
                if (!setting.TableList.ContainsKey(tname.Table))
                {
                    throw new Exception("数据库映射配置节点:sign,表名:" + tname.Table + "不存在 !!");
                }
                // For sign entries both the Key and the Value column must exist in that table.
                if (!setting.TableList[tname.Table].ColumnList.ContainsKey(tname.Key))
                {
                    throw new Exception("数据库映射配置节点:key,字段名:" + tname.Key + "不存在 !!");
                }
                if (!setting.TableList[tname.Table].ColumnList.ContainsKey(tname.Value))
                {
                    throw new Exception("数据库映射配置节点:value,字段名:" + tname.Value + "不存在 !!");
                }
            }


            // 临时表更改标记
            foreach (string tempTableName in TempTableList)
            {
                //player_database_equip_info-->player_database_equip_info(player_info)_log
                if (tempTableName.StartsWith("player_") && tempTableName.EndsWith("_log"))
                {
                    // Iterating TempTableList instead of TableList lets this loop remove entries
                    // from TableList without invalidating an enumerator. The branches are checked
                    // in order: a player_..._log table or a table in the ingore list is kept but
                    // marked to skip init even without a primary key, and only otherwise is a
                    // keyless table dropped; e.g. player_x_log without a key stays, while config_x
                    // without a key is removed.
                    setting.TableList[tempTableName].SetIsIngoreInit(true);
                }
                //处理ingore配置
                else if (setting.MysqlMapping.IngoreList.IndexOf(tempTableName) != -1)
                {
                    setting.TableList[tempTableName].SetIsIngoreInit(true);
                }
                //没有表主键则跳过
                else if (!setting.TableList[tempTableName].IsHasKey)
                {
                    // A table removed here is absent from both TableList and NITableList.
                    setting.TableList.Remove(tempTableName);
                }
            }

            //处理split与unsplit冲突
            foreach (KeyValuePair<string, TableInfo> pair in setting.TableList)
            {
                // The probe TableSplit carries only the table name; an index of -1 is treated as
                // the table having no split entry, and otherwise the index selects the configured
                // column.
                int tableSpiltIndex = setting.MysqlMapping.SpiltList.IndexOf(new TableSplit() { Table = pair.Key });
                //冲突
                if (setting.MysqlMapping.UnSpiltList.Contains(pair.Key) && tableSpiltIndex > -1)
                {
                    // A table listed in both split and unsplit is a config error.
                    throw new Exception("数据库映射配置节点:split,unsplit,表" + pair.Key + "冲突 !!");
                }
                //处理unsplit配置
                else if (setting.MysqlMapping.UnSpiltList.Contains(pair.Key) && tableSpiltIndex == -1)
                {
                    // Unsplit clears the flag even when the table has a player_id column.
                    pair.Value.SetIsHasFlag(false);
                    pair.Value.SetFlagColumn(null);
                }
                //处理split配置
                else if (!setting.MysqlMapping.UnSpiltList.Contains(pair.Key) && tableSpiltIndex > -1)
                {
                    //验证字段是否存在
                    if (!pair.Value.ColumnList.ContainsKey(setting.MysqlMapping.SpiltList[tableSpiltIndex].Column))
                    {
                        // The configured split column must exist in the table, which is checked
                        // here rather than in the earlier validation.
                        throw new Exception("数据库映射配置节点:split,字段名:" + setting.MysqlMapping.SpiltList[tableSpiltIndex].Column + "不存在 !!");
                    }
                    pair.Value.SetIsHasFlag(true);
                    pair.Value.SetFlagColumn(setting.MysqlMapping.SpiltList[tableSpiltIndex].Column);
                }
                //处理split默认配置
                else if (pair.Key.StartsWith("player_") && pair.Value.IsHasFlag)
                {
                    // Default split: only tables whose name starts with player_ and that have a
                    // player_id column keep the flag, with player_id as the flag column; e.g.
                    // player_bag with player_id is split on player_id, but guild_info with
                    // player_id falls to the else branch and is not split.
                    pair.Value.SetIsHasFlag(true);
                    pair.Value.SetFlagColumn("player_id");
                }
                //处理unsplit默认配置
                else
                {
                    pair.Value.SetIsHasFlag(false);
                    pair.Value.SetFlagColumn(null);
                }
            }

            setting.NITableList = new Dictionary<string, TableInfo>();
            //除去所有忽略初始化的表，剩余不忽略的表
            foreach (KeyValuePair<string, TableInfo> pair in setting.TableList)
            {
                // NITableList shares the same TableInfo objects as TableList, holding only those
                // not marked to skip init, so log tables and ingore-listed tables are left out.
                if (!pair.Value.IsIngoreInit)
                {
                    setting.NITableList.Add(pair.Key, pair.Value);
                }
            }
        }
    }
}
