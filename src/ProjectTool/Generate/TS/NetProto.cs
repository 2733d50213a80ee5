/*
 * Writes one NetProto_<Module>.ts per module that has APIs, each a class with a static send and a
 * static recv method per API. A send method takes the API's in-data as typed parameters, writes
 * the API id and each field into a buffer from MyProtoSend, and hands it to MyProtoSend.sendByte.
 * A recv method decodes the out-data fields in declaration order into locals and passes them to
 * MyProtoRecv.add. It does not read the id, because the generated NetProcess.process has already
 * consumed it. Both directions go through TSCommon, so field order and widths match on each side.
 */
using ProtocolAnalyzer.Spec;

namespace ProjectHelper.Generate.TS
{
    class NetProto
    {
        public static void Start(CodeSetting setting)
        {
            // Modules with an empty ApiList are skipped, so no empty class file is written.
            if (setting.AppConfig.ProtoType == JsonConfig.Enum.ProtoType.USER_DEFINE)
            {
                foreach (var item in setting.ProtoDoc.ModList)
                {
                    if (item.Value.ApiList.Count > 0)
                    {
                        GenerateApi(setting, item.Value);
                    }
                }
            }
        }

        static void GenerateApi(CodeSetting setting, ProtocolMod pMod)
        {
            Writer writer = new Writer(setting.AppConfig.TSCodeDir, TSCommon.ProtoName(pMod.Name) + ".ts");
            writer.WriteLine("module mygame {");
            writer.WriteLine();
            writer.WriteLine("export class " + TSCommon.ProtoName(pMod.Name) + " {", 1);
            writer.WriteLine();
            int i = 0;
            foreach (var item in pMod.ApiList)
            {
                GenerateSend(setting, writer, item);
                writer.WriteLine();
                GenerateRecv(setting, writer, item);
                // A blank line separates API pairs, but none follows the last one; e.g. with three
                // APIs, only i = 0 and 1 add one.
                if (i < pMod.ApiList.Count - 1)
                {
                    writer.WriteLine();
                }
                i++;
            }
            writer.WriteLine("}", 1);
            writer.WriteLine("}");
            writer.Close();
        }

        static void GenerateSend(CodeSetting setting, Writer writer, ProtocolApi pApi)
        {
            // The header leaves the method open and declares byte; GenerateSendBody writes the
            // fields and the closing brace, so the two must run in this order.
            GenerateSendHeader(writer, pApi);
            GenerateSendBody(setting, writer, pApi);
        }

        static void GenerateSendHeader(Writer writer, ProtocolApi pApi)
        {
            writer.Write("public static send" + TSCommon.ToTitleCase(pApi.Name) + " (", 2);
            int i = 0;
            foreach (var item in pApi.InDataList)
            {
                GenerateSendArgsData(writer, item.Value);
                // Commas go only between parameters, so there is no trailing comma, and an API
                // with no in-data gets an empty parameter list.
                if (i < pApi.InDataList.Count - 1)
                {
                    writer.Write(", ");
                }
                i++;
            }
            writer.Write("): void {");
            writer.EndLine();
            writer.WriteLine("let byte = MyProtoSend.getByte();", 3);
        }

        public static void GenerateSendBody(CodeSetting setting, Writer writer, ProtocolApi pApi)
        {
            // The id width comes from ApiSupport and must match the read emitted in
            // NetProcess.process. Fields then follow in InDataList order, which the receiving side
            // must decode in that same order.
            switch (setting.AppConfig.ApiSupport)
            {
                case JsonConfig.Enum.ApiSupport.BYTE:
                    writer.WriteLine("byte.writeByte(" + pApi.Id + ");", 3);
                    break;
                case JsonConfig.Enum.ApiSupport.SBYTE:
                    writer.WriteLine("byte.writeUByte(" + pApi.Id + ");", 3);
                    break;
                case JsonConfig.Enum.ApiSupport.SHORT:
                    writer.WriteLine("byte.writeShort(" + pApi.Id + ");", 3);
                    break;
                case JsonConfig.Enum.ApiSupport.USHORT:
                    writer.WriteLine("byte.writeUShort(" + pApi.Id + ");", 3);
                    break;
                case JsonConfig.Enum.ApiSupport.INT:
                    writer.WriteLine("byte.writeInt(" + pApi.Id + ");", 3);
                    break;
                default:
                    break;
            }
            foreach (var item in pApi.InDataList)
            {
                // false: the values are the method parameters, so they are referenced without
                // this.
                TSCommon.GenerateEncodeData(setting, writer, item.Value, false);
            }
            string enumName = (pApi.ModName + "_" + pApi.Name).ToUpper();
            // The enum name is rebuilt with the same uppercase rule NetEnum uses, so it names an
            // existing E_NetProto member.
            writer.WriteLine("MyProtoSend.sendByte(E_NetProto." + enumName + ", byte);", 3);
            writer.WriteLine("}", 2);
        }

        static void GenerateSendArgsData(Writer writer, ProtocolData pData)
        {
            // Parameter names come from DataName, e.g. a field count of type INT becomes
            // Count_Int, the same name the encode step reads.
            string name = TSCommon.DataName(pData);
            switch (pData.Type)
            {
                case ProtocolAnalyzer.Enum.ProtoKeywordType.ENUM:
                    writer.Write(name + ": E_ProtoEnum");
                    break;
                case ProtocolAnalyzer.Enum.ProtoKeywordType.BOOL:
                    writer.Write(name + ": boolean");
                    break;
                case ProtocolAnalyzer.Enum.ProtoKeywordType.BYTE:
                    writer.Write(name + ": number");
                    break;
                case ProtocolAnalyzer.Enum.ProtoKeywordType.SBYTE:
                    writer.Write(name + ": number");
                    break;
                case ProtocolAnalyzer.Enum.ProtoKeywordType.SHORT:
                    writer.Write(name + ": number");
                    break;
                case ProtocolAnalyzer.Enum.ProtoKeywordType.USHORT:
                    writer.Write(name + ": number");
                    break;
                case ProtocolAnalyzer.Enum.ProtoKeywordType.INT:
                    writer.Write(name + ": number");
                    break;
                case ProtocolAnalyzer.Enum.ProtoKeywordType.UINT:
                    writer.Write(name + ": number");
                    break;
                case ProtocolAnalyzer.Enum.ProtoKeywordType.LONG:
                    writer.Write(name + ": MyLong");
                    break;
                case ProtocolAnalyzer.Enum.ProtoKeywordType.STRING:
                    writer.Write(name + ": string");
                    break;
                // The referenced class comes from PModName when set, otherwise from the field's
                // own module, so fields can point at classes of other modules.
                case ProtocolAnalyzer.Enum.ProtoKeywordType.TYPEOF:
                    string typeName = "";
                    if (pData.PModName == null)
                    {
                        typeName = TSCommon.ClsName(pData.ModName, pData.PClassName);
                    }
                    else 
                    {
                        typeName = TSCommon.ClsName(pData.PModName, pData.PClassName);
                    }
                    writer.Write(name + ": " + typeName);
                    break;
                case ProtocolAnalyzer.Enum.ProtoKeywordType.LIST:
                    // typeName is the variable declared in the TYPEOF section; it is reset here
                    // before use.
                    typeName = "";
                    if (pData.PModName == null)
                    {
                        typeName = TSCommon.ClsName(pData.ModName, pData.PClassName);
                    }
                    else 
                    {
                        typeName = TSCommon.ClsName(pData.PModName, pData.PClassName);
                    }
                    writer.Write(name + ": Array<" + typeName + ">");
                    break;
                default:
                    break;
            }
        }

        static void GenerateRecv(CodeSetting setting, Writer writer, ProtocolApi pApi)
        {
            // The buffer passed in is already positioned after the id, since NetProcess.process
            // reads the id before calling here.
            writer.WriteLine("public static recv" + TSCommon.ToTitleCase(pApi.Name) + " (byte : MyByte): void {", 2);
            foreach (var item in pApi.OutDataList)
            {
                // false: each field is decoded into a let local named by DataName, and
                // GenerateRecvTail then lists those locals.
                TSCommon.GenerateDecodeData(setting, writer, item.Value, false);
            }
            GenerateRecvTail(writer, pApi);
            // GenerateRecvTail writes with Write only, so the line is ended here before the
            // closing brace.
            writer.EndLine();
            writer.WriteLine("}", 2);
        }

        static void GenerateRecvTail(Writer writer, ProtocolApi pApi)
        {
            string enumName = (pApi.ModName + "_" + pApi.Name).ToUpper();
            // Values are passed in OutDataList order, e.g. fields a (INT) and b (STRING) give
            // MyProtoRecv.add(E_NetProto.X, [A_Int, B_String]); with no out-data the array is
            // empty.
            writer.Write("MyProtoRecv.add(E_NetProto." + enumName + ", [", 3);
            int i = 0;
            foreach(var item in pApi.OutDataList)
            {
                writer.Write(TSCommon.DataName(item.Value));
                if (i < pApi.OutDataList.Count - 1)
                {
                    writer.Write(", ");
                }
                i++;
            } 
            writer.Write("]);");
        }
    }
}
