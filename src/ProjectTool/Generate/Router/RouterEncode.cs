/*
 * Generates the Erlang module router_encode, which turns outgoing messages into binaries that
 * start with a numeric api id. Start opens one Writer on router_encode.erl and writes the module
 * header, then branches on ProtoType. For PROTOBUF, the api clauses hand the body to a per-module
 * encode_msg. For other types, the api, class and value clauses are built from ProtoDoc, and each
 * field passes through three helpers in fixed order. WriteValue1 names the variable bound from the
 * Arg tuple, WriteValue2 emits any conversion to a binary and length, and WriteValue3 writes the
 * bit-syntax segment. Every generator writes to the shared Writer, so the call order is the text
 * order of the generated file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtocolAnalyzer.Spec;
using ProtocolAnalyzer.Enum;
using JsonConfig.Enum;
using ProtocolAnalyzer;
using System.Collections.Concurrent;

namespace ProjectHelper.Generate.Router
{
    internal class RouterEncode
    {
        public static void Start(CodeSetting setting)
        {
            // This is the only Writer for the run, and every generator below appends to it. It is
            // closed only after the last section has been written.
            var writer = new Writer(setting.AppConfig.RouterCodeDir, "router_encode.erl");
            GenerateHeader(setting, writer);
            // The PROTOBUF path reads ProtoMapping and emits only api clauses. The other path
            // reads ProtoDoc and also emits class/3, class/4 and value/2.
            if (setting.AppConfig.ProtoType == ProtoType.PROTOBUF)
            {
                GenerateApi2(setting, writer);
            }
            else
            {

                GenerateApi(setting, writer);
                GenerateClass(setting, writer);
                GenerateValue(setting, writer);
            }

            // Runs after every section has been written, so no generator may be called after this
            // point.
            writer.Close();
        }
        private static void GenerateHeader(CodeSetting setting, Writer writer)
        {
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% Author : developer@mail.example");
            writer.WriteLine("%% Created by : Developer");
            writer.WriteLine("%% Description : 消息序列化,本文件项目工具生成,无需修改");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("-module(router_encode).");
            writer.WriteLine();
            writer.WriteLine("-export([api/2]).\t\t\t\t%%-----Api转码");
            writer.WriteLine("-export([api/3]).\t\t\t\t%%-----Api转码");
            // The class/4 and value/2 exports must follow the same branch Start uses to generate
            // those functions, because Erlang rejects a module that exports a function it does not
            // define.
            if (setting.AppConfig.ProtoType != ProtoType.PROTOBUF)
            {
                writer.WriteLine("-export([class/4]).\t\t\t\t%%-----Class转码");
                writer.WriteLine("-export([value/2]).\t\t\t\t%%-----Value转码");
            }

        }
        /// <summary>
        /// 生成Api转码代码
        /// </summary>
        private static void GenerateApi(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% API转码");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            // Emits the api/2 clauses first, then a catch-all that ends the function with a full
            // stop. Each specific clause ends with ">>;", so the catch-all must come last to close
            // the clause list and to match only after every real api.
            GenerateApi(setting, writer, false);
            writer.WriteLine("api (_, _) -> ");
            writer.WriteLine("exit(nonexistent_api).", 1);
            writer.WriteLine();
            // The second pass emits api/3 for apis that carry data, followed by its own catch-all.
            GenerateApi(setting, writer, true);
            writer.WriteLine("api (_, _, _) -> ");
            writer.WriteLine("exit(nonexistent_api).", 1);
        }
        /// <summary>
        /// The hasOut flag splits the apis between the two arities. A false flag keeps apis with an
        /// empty OutDataList (api/2), and a true flag keeps those with fields (api/3), so each api
        /// is written exactly once.
        /// </summary>
        private static void GenerateApi(CodeSetting setting, Writer writer, bool hasOut)
        {
            foreach (var pair in setting.ProtoDoc.ModList)
            {
                foreach (var api in pair.Value.ApiList)
                {
                    if (hasOut)
                    {
                        if (api.OutDataList.Count == 0)
                            continue;
                    }
                    else
                    {
                        if (api.OutDataList.Count > 0)
                            continue;
                    }
                    // Counts the fields written so far, so a comma goes between fields but not
                    // after the last one. With 3 fields, commas follow the 1st and 2nd.
                    int index = 0;
                    if (api.OutDataList.Count > 0)
                    {
                        writer.WriteLine("api (" + pair.Value.Name + ", " + api.Name + ", Arg) ->");
                        // Destructures Arg into one variable per field, in OutDataList order, so
                        // callers must pass a tuple of the same size and order. Fields bool ok and
                        // string msg give "{Bool_ok,String_msg} = Arg,".
                        writer.Write("{", 1);
                        foreach (var pair2 in api.OutDataList)
                        {
                            WriteValue1(pair2.Value, writer);
                            index++;
                            if (index < api.OutDataList.Count)
                                writer.Write(",");
                        }
                        writer.WriteLine("} = Arg,");
                        // Writes the conversion lines before the binary is built, because the
                        // segments written by WriteValue3 refer to the variables these lines bind.
                        foreach (var pair2 in api.OutDataList)
                        {
                            WriteValue2(setting, pair2.Value, writer);
                        }
                        // Resets the counter so the segment loop below can reuse it for comma
                        // placement.
                        index = 0;
                        // The binary opens with the api id, whose width and sign come from
                        // ApiSupport. The id line ends in a comma because field segments follow.
                        // For USHORT and Id 1001, the line is "1001:16/unsigned,".
                        writer.WriteLine("<<", 1);
                        //添加Api代码
                        switch (setting.AppConfig.ApiSupport)
                        {
                            // An ApiSupport value outside these five cases writes no id segment.
                            case ApiSupport.BYTE: writer.WriteLine(api.Id + ":8/unsigned,", 2); break;
                            case ApiSupport.SBYTE: writer.WriteLine(api.Id + ":8/signed,", 2); break;
                            case ApiSupport.SHORT: writer.WriteLine(api.Id + ":16/signed,", 2); break;
                            case ApiSupport.USHORT: writer.WriteLine(api.Id + ":16/unsigned,", 2); break;
                            case ApiSupport.INT: writer.WriteLine(api.Id + ":32/signed,", 2); break;
                        }
                        // Each segment gets a trailing comma except the last, and EndLine then
                        // finishes the line. Length-prefixed types from WriteValue3 have already
                        // written their length line, so the comma lands after the binary part.
                        foreach (var pair2 in api.OutDataList)
                        {
                            index++;
                            WriteValue3(setting, pair2.Value, writer);
                            if (index < api.OutDataList.Count)
                                writer.Write(",");
                            writer.EndLine();
                        }

                    }
                    else
                    {
                        // With no fields, the id is the whole binary, so its segment has no
                        // trailing comma.
                        writer.WriteLine("api (" + api.ModName + ", " + api.Name + ") ->");
                        writer.WriteLine("<<", 1);
                        //添加Api代码
                        switch (setting.AppConfig.ApiSupport)
                        {
                            case ApiSupport.BYTE: writer.WriteLine(api.Id + ":8/unsigned", 2); break;
                            case ApiSupport.SBYTE: writer.WriteLine(api.Id + ":8/signed", 2); break;
                            case ApiSupport.SHORT: writer.WriteLine(api.Id + ":16/signed", 2); break;
                            case ApiSupport.USHORT: writer.WriteLine(api.Id + ":16/unsigned", 2); break;
                            case ApiSupport.INT: writer.WriteLine(api.Id + ":32/signed", 2); break;
                        }
                    }
                    // Both branches share this closing. The semicolon is correct because a
                    // catch-all clause always follows.
                    writer.WriteLine(">>;", 1);
                    writer.WriteLine();

                }
            }
        }
        /// <summary>
        /// 生成Api转码代码 Api2
        /// </summary>
        private static void GenerateApi2(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% API转码");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            GenerateApi2(setting, writer, false);
            writer.WriteLine("api (_, _) -> ");
            writer.WriteLine("exit(nonexistent_api).", 1);
            writer.WriteLine();
            GenerateApi2(setting, writer, true);
            writer.WriteLine("api (_, _, _) -> ");
            writer.WriteLine("exit(nonexistent_api).", 1);
        }
        /// <summary>
        /// Takes the body from the protobuf module rather than from field lists. An Out of "" marks
        /// an api/2 clause, and any other value marks an api/3 clause.
        /// </summary>
        private static void GenerateApi2(CodeSetting setting, Writer writer, bool hasOut)
        {
            foreach (var mapping in setting.ProtoMapping.MappingList)
            {
                if (hasOut)
                {
                    if (mapping.Out == "")
                        continue;
                }
                else
                {
                    if (mapping.Out != "")
                        continue;
                }
                // Api is split on ':' into a module atom and a name. A value with no colon leaves
                // item[1] out of range and throws here.
                var item = mapping.Api.Split(new char[] { ':' });
                if (mapping.Out != "")
                {
                    writer.WriteLine("api (" + item[0] + ", " + item[1] + ", Arg) ->");
                    // The body is encoded by calling encode_msg in the module named before the
                    // colon, then appended after the id. Api "login:req", Id 5 and BYTE give "api
                    // (login, req, Arg) ->", "Bin = login:encode_msg(Arg),", "<<",
                    // "5:8/unsigned,", "Bin/binary", ">>;".
                    writer.WriteLine("Bin = " + item[0] + ":encode_msg(Arg),", 1);
                    writer.WriteLine("<<", 1);
                    //添加Api代码
                    switch (setting.AppConfig.ApiSupport)
                    {
                        case ApiSupport.BYTE: writer.WriteLine(mapping.Id + ":8/unsigned,", 2); break;
                        case ApiSupport.SBYTE: writer.WriteLine(mapping.Id + ":8/signed,", 2); break;
                        case ApiSupport.SHORT: writer.WriteLine(mapping.Id + ":16/signed,", 2); break;
                        case ApiSupport.USHORT: writer.WriteLine(mapping.Id + ":16/unsigned,", 2); break;
                        case ApiSupport.INT: writer.WriteLine(mapping.Id + ":32/signed,", 2); break;
                    }
                    writer.WriteLine("Bin/binary", 2);
                    writer.WriteLine(">>;", 1);
                    writer.WriteLine();
                }
                else
                {
                    // With no Out, the clause body is only the id segment, written without a
                    // trailing comma.
                    writer.WriteLine("api (" + item[0] + ", " + item[1] + ") ->");
                    writer.WriteLine("<<", 1);
                    //添加Api代码
                    switch (setting.AppConfig.ApiSupport)
                    {
                        case ApiSupport.BYTE: writer.WriteLine(mapping.Id + ":8/unsigned", 2); break;
                        case ApiSupport.SBYTE: writer.WriteLine(mapping.Id + ":8/signed", 2); break;
                        case ApiSupport.SHORT: writer.WriteLine(mapping.Id + ":16/signed", 2); break;
                        case ApiSupport.USHORT: writer.WriteLine(mapping.Id + ":16/unsigned", 2); break;
                        case ApiSupport.INT: writer.WriteLine(mapping.Id + ":32/signed", 2); break;
                    }
                    writer.WriteLine(">>;", 1);
                    writer.WriteLine();
                }
            }
        }

        /// <summary>
        /// 生成Class转码代码
        /// </summary>
        private static void GenerateClass(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% Class转码");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            // For typeof, class/4 returns the plain binary from class/3.
            writer.WriteLine("class (Module, ClassName, Arg, typeof) ->");
            writer.WriteLine("class(Module,ClassName,Arg);",1);
            // For list, class/4 encodes each item with class/3 and joins the results with
            // list_to_binary. It returns {Bin,Length}, where Length is the item count, not the
            // byte size. Three items give Length 3.
            writer.WriteLine("class (Module, ClassName, Arg, list) ->");
            writer.WriteLine("List = [class(Module,ClassName,Item) || Item <- Arg],",1);
            writer.WriteLine("Length = length(List),",1);
            writer.WriteLine("Bin = list_to_binary(List),",1);
            // The full stop ends class/4, so the per-class clauses below form the separate
            // function class/3.
            writer.WriteLine("{Bin,Length}.",1);
            writer.WriteLine();
            // Writes one class/3 clause per output class, using the same three-step field layout
            // as the api clauses but with no id prefix. The names are lowercased to match the
            // atoms that WriteValue2 passes when nesting.
            foreach (var pair in setting.ProtoDoc.OutClassList)
            {
                writer.WriteLine("class(" + pair.Value.ModName.ToLower() + ", " + pair.Value.Name.ToLower() + ", Arg) ->");
                int index = 0;
                writer.Write("{",1);
                foreach (var pair2 in pair.Value.DataList)
                {
                    // The counter is incremented before the field is written here, which gives the
                    // same comma placement as in the api loop.
                    index++;
                    WriteValue1(pair2.Value, writer);
                    if (index < pair.Value.DataList.Count)
                        writer.Write(",");
                }
                writer.WriteLine("} = Arg,");
                foreach (var pair2 in pair.Value.DataList)
                {
                    WriteValue2(setting, pair2.Value, writer);
                }
                index = 0;
                writer.WriteLine("<<", 1);
                foreach (var pair2 in pair.Value.DataList)
                {
                    index++;
                    WriteValue3(setting, pair2.Value, writer);
                    if (index < pair.Value.DataList.Count)
                        writer.Write(",");
                    writer.EndLine();
                }
                writer.WriteLine(">>;", 1);
                writer.WriteLine();
            }
            // The catch-all ends class/3 and exits for any module/class pair without a clause.
            writer.WriteLine("class (_, _, _) -> ");
            writer.WriteLine("exit(nonexistent_class).", 1);
        }
        /// <summary>
        /// 生成Value转码代码
        /// </summary>
        private static void GenerateValue(CodeSetting setting, Writer writer)
        {
            writer.WriteLine();
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            writer.WriteLine("%% @doc");
            writer.WriteLine("%% Value转码");
            writer.WriteLine("%% @end");
            writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
            // A bool is turned into 1 or 0 so that it fits the 8-bit unsigned segment written by
            // WriteValue3.
            writer.WriteLine("value (bool, Arg) ->");
            writer.WriteLine("case Arg of true -> 1;false -> 0 end;",1);
            // Without 64-bit support, long and ulong go through the string clause. That clause
            // calls list_to_binary, so the value must already be a character list. These clauses
            // are emitted only in that mode, matching the conversions WriteValue2 writes.
            if (!setting.AppConfig.IsSupportLong)
            {
                writer.WriteLine();
                writer.WriteLine("value (long, Arg) ->");
                writer.WriteLine("value(string,Arg);",1);
                writer.WriteLine();
                writer.WriteLine("value (ulong, Arg) ->");
                writer.WriteLine("value(string,Arg);",1);
            }
            writer.WriteLine();
            // Floats and doubles are sent as text from float_to_list. The byte count of that text
            // goes into the 8-bit length segment that WriteValue3 writes.
            writer.WriteLine("value (float, Arg) ->");
            writer.WriteLine("value(string,float_to_list(Arg));",1);
            writer.WriteLine();
            writer.WriteLine("value (double, Arg) ->");
            writer.WriteLine("value(string,float_to_list(Arg));",1);
            writer.WriteLine();
            // The string clause is last and ends value/2 with a full stop. It returns the binary
            // and its byte size, so "abc" gives {<<"abc">>,3}.
            writer.WriteLine("value (string, Arg) ->");
            writer.WriteLine("ArgBin = list_to_binary(Arg),",1);
            writer.WriteLine("ArgLen = size(ArgBin),",1);
            writer.WriteLine("{ArgBin,ArgLen}.",1);
        }
        /// <summary>
        /// Builds each field's variable name from a type prefix plus data.Name. WriteValue2 and
        /// WriteValue3 rebuild the same names, so a prefix changed here must change in all three. A
        /// type outside these cases writes nothing, although the caller still writes a comma after
        /// it.
        /// </summary>
        private static void WriteValue1(ProtocolData data, Writer writer)
        {
            switch (data.Type)
            {
                case ProtoKeywordType.ENUM: writer.Write("Enum_" + data.Name); break;
                case ProtoKeywordType.BOOL: writer.Write("Bool_" + data.Name); break;
                case ProtoKeywordType.BYTE: writer.Write("Byte_" + data.Name); break;
                case ProtoKeywordType.SBYTE: writer.Write("Sbyte_" + data.Name); break;
                case ProtoKeywordType.SHORT: writer.Write("Short_" + data.Name); break;
                case ProtoKeywordType.USHORT: writer.Write("Ushort_" + data.Name); break;
                case ProtoKeywordType.INT: writer.Write("Int_" + data.Name); break;
                case ProtoKeywordType.UINT: writer.Write("Uint_" + data.Name); break;
                case ProtoKeywordType.LONG: writer.Write("Long_" + data.Name); break;
                case ProtoKeywordType.ULONG: writer.Write("Ulong_" + data.Name); break;
                case ProtoKeywordType.FLOAT: writer.Write("Float_" + data.Name); break;
                case ProtoKeywordType.DOUBLE: writer.Write("Double_" + data.Name); break;
                case ProtoKeywordType.STRING: writer.Write("String_" + data.Name); break;
                case ProtoKeywordType.TYPEOF: writer.Write("Typeof_" + data.Name); break;
                case ProtoKeywordType.LIST: writer.Write("List_" + data.Name); break;
            }
        }
        /// <summary>
        /// Emits a binding only for types that need work before packing. Enum, byte and the
        /// fixed-width integers are packed directly from the WriteValue1 variables and need no line
        /// here.
        /// </summary>
        private static void WriteValue2(CodeSetting setting,ProtocolData data, Writer writer)
        {
            switch (data.Type)
            {
                case ProtoKeywordType.BOOL: writer.WriteLine("BoolVal_" + data.Name + " = value(bool,Bool_" + data.Name + "),", 1); break;
                // Long and ulong need conversion only when IsSupportLong is false. Otherwise
                // WriteValue3 packs them as 64-bit integers.
                case ProtoKeywordType.LONG: if (!setting.AppConfig.IsSupportLong) { writer.WriteLine("{LongBin_" + data.Name + ",LongLen_" + data.Name + "} = value(long,Long_" + data.Name + "),", 1); } break;
                case ProtoKeywordType.ULONG: if (!setting.AppConfig.IsSupportLong) { writer.WriteLine("{UlongBin_" + data.Name + ",UlongLen_" + data.Name + "} = value(ulong,Ulong_" + data.Name + "),", 1); } break;
                case ProtoKeywordType.FLOAT: writer.WriteLine("{FloatBin_" + data.Name + ",FloatLen_" + data.Name + "} = value(float,Float_" + data.Name + "),", 1); break;
                case ProtoKeywordType.DOUBLE: writer.WriteLine("{DoubleBin_" + data.Name + ",DoubleLen_" + data.Name + "} = value(double,Double_" + data.Name + "),", 1); break;
                case ProtoKeywordType.STRING: writer.WriteLine("{StringBin_" + data.Name + ",StringLen_" + data.Name + "} = value(string,String_" + data.Name + "),", 1); break;
                // A nested class is encoded through class/4 with typeof and bound to TypeofBin_
                // for inclusion as a raw binary.
                case ProtoKeywordType.TYPEOF: writer.WriteLine("TypeofBin_" + data.Name + " = class(" + data.PModName.ToLower() + "," + data.PClassName.ToLower() + ",Typeof_" + data.Name + ",typeof),", 1); break;
                // A list of a nested class binds both the joined binary and the item count, which
                // WriteValue3 writes as the length prefix.
                case ProtoKeywordType.LIST: writer.WriteLine("{ListBin_" + data.Name + ",ListLen_" + data.Name + "} = class(" + data.PModName.ToLower() + "," + data.PClassName.ToLower() + ",List_" + data.Name + ",list),", 1); break;
            }
        }
        /// <summary>
        /// Writes one segment per field with no trailing comma, and the caller adds separators.
        /// Two-part types write their length line with its comma, then the binary part with Write,
        /// so the caller's comma follows the binary.
        /// </summary>
        private static void WriteValue3(CodeSetting setting,ProtocolData data, Writer writer)
        {
            switch (data.Type)
            {
                case ProtoKeywordType.ENUM:
                    // The enum width and sign come from EnumSupport. A value outside these five
                    // cases writes no segment.
                    switch (setting.AppConfig.EnumSupport)
                    {
                        case EnumSupport.BYTE: writer.Write("Enum_" + data.Name + ":8/unsigned", 2); break;
                        case EnumSupport.SBYTE: writer.Write("Enum_" + data.Name + ":8/signed", 2); break;
                        case EnumSupport.SHORT: writer.Write("Enum_" + data.Name + ":16/signed", 2); break;
                        case EnumSupport.USHORT: writer.Write("Enum_" + data.Name + ":16/unsigned", 2); break;
                        case EnumSupport.INT: writer.Write("Enum_" + data.Name + ":32/signed", 2); break;
                    }
                    break;
                case ProtoKeywordType.BOOL: writer.Write("BoolVal_" + data.Name + ":8/unsigned", 2); break;
                case ProtoKeywordType.BYTE: writer.Write("Byte_" + data.Name + ":8/unsigned", 2); break;
                case ProtoKeywordType.SBYTE: writer.Write("Sbyte_" + data.Name + ":8/signed", 2); break;
                case ProtoKeywordType.SHORT: writer.Write("Short_" + data.Name + ":16/signed", 2); break;
                case ProtoKeywordType.USHORT: writer.Write("Ushort_" + data.Name + ":16/unsigned", 2); break;
                case ProtoKeywordType.INT: writer.Write("Int_" + data.Name + ":32/signed", 2); break;
                case ProtoKeywordType.UINT: writer.Write("Uint_" + data.Name + ":32/unsigned", 2); break;
                // With 64-bit support, a long is packed as a signed 64-bit integer. Without it,
                // the long is packed as text with an 8-bit length prefix.
                case ProtoKeywordType.LONG:
                    if (!setting.AppConfig.IsSupportLong)
                    {
                        writer.WriteLine("LongLen_" + data.Name + ":8/unsigned,", 2);
                        writer.Write("LongBin_" + data.Name + "/binary", 2);
                    }
                    else
                    {
                        writer.Write("Long_" + data.Name + ":64/signed", 2);
                    }
                    break;
                // Same choice as for long, but the 64-bit form is unsigned.
                case ProtoKeywordType.ULONG:
                    if (!setting.AppConfig.IsSupportLong)
                    {
                        writer.WriteLine("UlongLen_" + data.Name + ":8/unsigned,", 2);
                        writer.Write("UlongBin_" + data.Name + "/binary", 2);
                    }
                    else
                    {
                        writer.Write("Ulong_" + data.Name + ":64/unsigned", 2); 
                    }
                   
                    break;
                // Float and double segments use the text and byte length from value/2, with an
                // 8-bit length prefix.
                case ProtoKeywordType.FLOAT:
                    writer.WriteLine("FloatLen_" + data.Name + ":8/unsigned,", 2);
                    writer.Write("FloatBin_" + data.Name + "/binary", 2);  
                    break;
                case ProtoKeywordType.DOUBLE:
                    writer.WriteLine("DoubleLen_" + data.Name + ":8/unsigned,", 2);
                    writer.Write("DoubleBin_" + data.Name + "/binary", 2);    
                    break;
                // String and list use 16-bit length prefixes, so the length can be at most 65535.
                // For strings this is a byte count, and for lists it is the item count from
                // class/4.
                case ProtoKeywordType.STRING:
                    writer.WriteLine("StringLen_" + data.Name + ":16/unsigned,", 2);
                    writer.Write("StringBin_" + data.Name + "/binary", 2);    
                    break;
                // A nested class has no length prefix, so a decoder has to know the nested class's
                // layout to find where it ends.
                case ProtoKeywordType.TYPEOF: writer.Write("TypeofBin_" + data.Name + "/binary", 2); break;
                case ProtoKeywordType.LIST:
                    writer.WriteLine("ListLen_" + data.Name + ":16/unsigned,", 2);
                    writer.Write("ListBin_" + data.Name + "/binary", 2); 
                    break;
            }
        }

    }
}
