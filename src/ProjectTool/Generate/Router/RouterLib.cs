/*
 * Generates router_lib.erl, which maps numeric API ids at the front of a request binary to
 * module/function pairs and dispatches the calls. After writing the header, Start picks one of two
 * sources. For PROTOBUF it reads ProtoMapping.MappingList, whose Api strings hold module and
 * function joined by a colon; otherwise it walks every ApiList in ProtoDoc.ModList. Both paths
 * emit the same four functions, mfid, mfname, mfargs and request, matching the export list. The
 * bit width and signedness used to read the id in binary patterns come from ApiSupport.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JsonConfig.Enum;
using JsonConfig.Item;
using ProtocolAnalyzer;
using ProtocolAnalyzer.Spec;

namespace ProjectHelper.Generate.Router
{
    /// <summary>
    /// RouterLib 库 
    /// Router ---> 消息调用
    /// </summary>
    class RouterLib
    {
        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="setting"></param>
        public static void Start(CodeSetting setting)
        {
            // The writer targets RouterCodeDir and is shared by the header and all four function
            // generators.
            Writer writer = new Writer(setting.AppConfig.RouterCodeDir,"router_lib.erl");
            //写头
            GenerateHeader(setting,writer);
            //生成取MFId
            if (setting.AppConfig.ProtoType == ProtoType.PROTOBUF)
            {
                // GenerateMFArgs serves both branches because it does not read the mappings; the
                // code it emits resolves ids through the generated mfname/1.
                GenerateMFId2(setting, writer);
                GenerateMFName2(setting, writer);
                GenerateMFArgs(setting, writer);
                GenerateRequest2(setting, writer);
            }
            else
            {
                GenerateMFId(setting,writer);
                GenerateMFName(setting, writer);
                GenerateMFArgs(setting, writer);
                GenerateRequest(setting, writer);
            }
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
            writer.WriteLine("%% Description : 消息路由,本文件项目工具生成,无需修改");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            //Module
            writer.WriteLine("-module(router_lib).");
            writer.WriteLine();
            //Export
            writer.WriteLine("-export([");
            // Export names and arities must match the four functions generated below; request/2
            // closes the list and so has no comma.
            writer.WriteLine("mfid/2,\t\t\t\t%%-----模块接口id", 1);
            writer.WriteLine("mfname/1,\t\t\t%%-----模块接口名", 1);
            writer.WriteLine("mfargs/1,\t\t\t%%-----{模块,函数,参数}", 1);
            writer.WriteLine("request/2\t\t\t%%-----请求", 1);
            writer.WriteLine("]).");
        }

        /// <summary>
        /// 生成request
        /// </summary>
        private static void GenerateRequest(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 请求");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, ProtocolMod> entry in setting.ProtoDoc.ModList)
            {
                foreach (ProtocolApi protocolApi in entry.Value.ApiList)
                {
                    // The id is matched at the start of the binary with the width set by
                    // ApiSupport: 8 bits for BYTE and SBYTE, 16 for SHORT and USHORT, 32 for INT.
                    // Id 5 with USHORT gives request (<<5:16/unsigned,_Args0/binary>>, State) ->.
                    switch (setting.AppConfig.ApiSupport)
                    {
                        case ApiSupport.BYTE:
                            writer.WriteLine("request (<<"+protocolApi.Id+":8/unsigned,_Args0/binary>>, State) ->");
                            break;
                        case ApiSupport.SBYTE:
                            writer.WriteLine("request (<<" + protocolApi.Id + ":8/signed,_Args0/binary>>, State) ->");
                            break;
                        case ApiSupport.SHORT:
                            writer.WriteLine("request (<<" + protocolApi.Id + ":16/signed,_Args0/binary>>, State) ->");
                            break;
                        case ApiSupport.USHORT:
                            writer.WriteLine("request (<<" + protocolApi.Id + ":16/unsigned,_Args0/binary>>, State) ->");
                            break;
                        case ApiSupport.INT:
                            writer.WriteLine("request (<<" + protocolApi.Id + ":32/signed,_Args0/binary>>, State) ->");
                            break;
                    }
                    // When the API declares input fields, the rest of the binary is decoded by
                    // router_decode:api and passed with State; otherwise only State is passed and
                    // _Args0 goes unused.
                    if (protocolApi.InDataList.Count > 0)
                    {
                        writer.WriteLine("_Args1 = router_decode:api(" + entry.Value.Name + "," + protocolApi.Name + ",_Args0),", 1);
                        writer.WriteLine("{_Result,NewState} = api_" + entry.Value.Name + ":" + protocolApi.Name + "(_Args1,State),", 1);
                    }
                    else
                    {
                        writer.WriteLine("{_Result,NewState} = api_" + entry.Value.Name + ":" + protocolApi.Name + "(State),", 1);
                    }
                    // Output fields are encoded by router_encode:api; without them an empty binary
                    // is returned. Either way each clause returns {Module, Function, Binary,
                    // NewState} and ends with a semicolon so the catch-all can follow.
                    if (protocolApi.OutDataList.Count > 0)
                    {
                        writer.WriteLine("OutBin = router_encode:api(" + entry.Value.Name + "," + protocolApi.Name + ",_Result),", 1);
                        writer.WriteLine("{" + entry.Value.Name + "," + protocolApi.Name + ",OutBin,NewState};", 1);
                    }
                    else
                    {
                        writer.WriteLine("{" + entry.Value.Name + "," + protocolApi.Name + ",<<>>,NewState};", 1);
                    }
                    writer.WriteLine();
                }
            }
            // Any binary whose id matched no clause exits with nonexistent_request.
            writer.WriteLine("request (_, _)->");
            writer.WriteLine("exit(nonexistent_request).", 1);
        }

        /// <summary>
        /// 生成request
        /// </summary>
        private static void GenerateRequest2(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 请求");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (ProtoMapping mapping in setting.ProtoMapping.MappingList)
            {
                switch (setting.AppConfig.ApiSupport)
                {
                    case ApiSupport.BYTE:
                        writer.WriteLine("request (<<" + mapping.Id + ":8/unsigned,_Args0/binary>>, State) ->");
                        break;
                    case ApiSupport.SBYTE:
                        writer.WriteLine("request (<<" + mapping.Id + ":8/signed,_Args0/binary>>, State) ->");
                        break;
                    case ApiSupport.SHORT:
                        writer.WriteLine("request (<<" + mapping.Id + ":16/signed,_Args0/binary>>, State) ->");
                        break;
                    case ApiSupport.USHORT:
                        writer.WriteLine("request (<<" + mapping.Id + ":16/unsigned,_Args0/binary>>, State) ->");
                        break;
                    case ApiSupport.INT:
                        writer.WriteLine("request (<<" + mapping.Id + ":32/signed,_Args0/binary>>, State) ->");
                        break;
                }
                // Api is split on ':' into module and function; both parts are indexed below, so
                // each Api must contain a colon.
                string[] splitApi = mapping.Api.Split(':');
                // An empty In or Out string marks an API with no input or output, playing the role
                // of the InDataList and OutDataList counts in the other path.
                if (mapping.In != "")
                {
                    writer.WriteLine("_Args1 = router_decode:api("+splitApi[0]+","+splitApi[1]+",_Args0),", 1);
                    // The whole Api string follows the api_ prefix, so role:login becomes the
                    // remote call api_role:login(_Args1,State).
                    writer.WriteLine("{_Result,NewState} = api_" + mapping.Api + "(_Args1,State),", 1);
                }
                else
                {
                    writer.WriteLine("{_Result,NewState} = api_" + mapping.Api + "(State),", 1);
                }
                if (mapping.Out != "")
                {
                    writer.WriteLine("OutBin = router_encode:api(" + splitApi[0] + "," + splitApi[1] + ",_Result),", 1);
                    writer.WriteLine("{" + splitApi[0] + "," + splitApi[1] + ",OutBin,NewState};", 1);
                }
                else
                {
                    writer.WriteLine("{" + splitApi[0] + "," + splitApi[1] + ",<<>>,NewState};", 1);
                }
                writer.WriteLine();
            }
            writer.WriteLine("request (_, _)->");
            writer.WriteLine("exit(nonexistent_request).", 1);
        }

        /// <summary>
        /// 生成 mfid
        /// </summary>
        private static void GenerateMFId(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 模块接口id");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, ProtocolMod> entry in setting.ProtoDoc.ModList)
            {
                foreach (ProtocolApi protocolApi in entry.Value.ApiList)
                {
                    // mfid maps a module atom and a function atom to the numeric id; if a pair
                    // repeats, only the first matching clause is ever used.
                    writer.WriteLine("mfid (" + entry.Value.Name + ", " + protocolApi.Name + ") -> " + protocolApi.Id + ";");
                }
            }
            writer.WriteLine("mfid (_, _)-> exit(nonexistent_mfid).");
        }
        /// <summary>
        /// 生成 mfid2
        /// </summary>
        private static void GenerateMFId2(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 模块接口id");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (ProtoMapping mapping in setting.ProtoMapping.MappingList)
            {
                string[] splitApi = mapping.Api.Split(':');
                // The same mapping built from the PROTOBUF list, with module and function taken
                // from the split Api string.
                writer.WriteLine("mfid (" + splitApi[0] + ", " + splitApi[1] + ") -> "+mapping.Id+";");
            }
            writer.WriteLine("mfid (_, _)-> exit(nonexistent_mfid).");
        }
        /// <summary>
        /// 生成 mfname
        /// </summary>
        private static void GenerateMFName(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 模块接口名");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (KeyValuePair<string, ProtocolMod> entry in setting.ProtoDoc.ModList)
            {
                foreach (ProtocolApi protocolApi in entry.Value.ApiList)
                {
                    // The reverse of mfid: an id yields the {Module, Function} tuple that mfargs
                    // relies on.
                    writer.WriteLine("mfname (" + protocolApi.Id + ") -> {" + entry.Value.Name + "," + protocolApi.Name + "};");
                }
            }
            writer.WriteLine("mfname (_)-> exit(nonexistent_mfname).");
        }
        /// <summary>
        /// 生成 mfname2
        /// </summary>
        private static void GenerateMFName2(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% 模块接口名");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            foreach (ProtoMapping mapping in setting.ProtoMapping.MappingList)
            {
                string[] splitApi = mapping.Api.Split(':');
                // Each mapping id resolves to its split Api parts; an id with no clause exits with
                // nonexistent_mfname.
                writer.WriteLine("mfname ("+mapping.Id+") -> {" + splitApi[0] + ", " + splitApi[1] + "};");
            }
            writer.WriteLine("mfname (_)-> exit(nonexistent_mfname).");
        }

        /// <summary>
        /// 生成 mfargs
        /// </summary>
        private static void GenerateMFArgs(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% {模块,函数,参数}");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            // mfargs reads the id with the same width as request, resolves it through mfname/1 and
            // decodes the remainder. It returns {M,F,Args} without calling the API, and an unknown
            // id exits inside mfname.
            switch (setting.AppConfig.ApiSupport)
            {
                case ApiSupport.BYTE:
                    writer.WriteLine("mfargs (<<Api:8/unsigned,Args0/binary>>) ->");
                    break;
                case ApiSupport.SBYTE:
                    writer.WriteLine("mfargs (<<Api:8/signed,Args0/binary>>) ->");
                    break;
                case ApiSupport.SHORT:
                    writer.WriteLine("mfargs (<<Api:16/signed,Args0/binary>>) ->");
                    break;
                case ApiSupport.USHORT:
                    writer.WriteLine("mfargs (<<Api:16/unsigned,Args0/binary>>) ->");
                    break;
                case ApiSupport.INT:
                    writer.WriteLine("mfargs (<<Api:32/signed,Args0/binary>>) ->");
                    break;
            }
            writer.WriteLine("{M,F} = mfname(Api),", 1);
            writer.WriteLine("Args = router_decode:api(M,F,Args0),", 1);
            writer.WriteLine("{M,F,Args}.", 1);
        }
    }
}
