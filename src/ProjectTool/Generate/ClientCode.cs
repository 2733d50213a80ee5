/*
 * Builds a CodeSetting from the app config, counts the protocol APIs, and then runs the four
 * TypeScript generators in order, all sharing that one setting. The API counts come from the
 * protobuf mapping list or, for user-defined protocols, from the parsed protocol document. That
 * parsed document is also stored on the setting. If the parse did not finish, the run stops with
 * its message before any file is written.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ProjectHelper.Generate.TS;
using JsonConfig;
using JsonConfig.Item;
using JsonConfig.Enum;
using PT = ProtocolAnalyzer;
using PC = ProtocolAnalyzer.Spec;


namespace ProjectHelper.Generate
{
    class ClientCode
    {
        /// <summary>
        /// 生成客户端代码:TypeScript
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
                // Every mapping adds one to InApiCount and one to exactly one of the two Out
                // counters, so OutApiArgCount + OutApiNotArgCount equals InApiCount; e.g. In
                // values "a","","b" with Out "x","","" give 3 APIs, 2 with input args, 1 with
                // output and 2 without.
                foreach (JsonConfig.Item.ProtoMapping pm in setting.ProtoMapping.MappingList)
                {
                    if (pm.In != "")
                    {
                        setting.InApiArgCount++;
                    }
                    setting.InApiCount++;

                    if (pm.Out != "")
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
                // The counts above are filled even for a failed parse, but the exception here
                // stops Start before any generator runs.
                if (!pDoc.Result.Finish)
                {
                    throw new Exception(pDoc.Result.Msg);
                }
            }
            

            //生成Enum文件
            NetEnum.Start(setting);

            //生成Process文件
            NetProcess.Start(setting);

            //生成Cls文件
            NetCls.Start(setting);

            //生成Proto文件
            NetProto.Start(setting);
        }
    }
}
