/*
 * Writes NetProcess.ts, whose static process method reads a message id from a MyByte buffer and
 * switches on it to call the matching recv method of a generated NetProto_ class. The id width
 * chosen from ApiSupport must match the width NetProto.GenerateSendBody writes. The case labels
 * reuse the E_NetProto names from NetEnum, so all three generators must build ids and names the
 * same way.
 */
using System;
using System.Threading;

namespace ProjectHelper.Generate.TS
{
    class NetProcess
    {
        public static void Start(CodeSetting setting)
        {
            if (setting.AppConfig.ProtoType == JsonConfig.Enum.ProtoType.USER_DEFINE)
            {
                Writer writer = new Writer(setting.AppConfig.TSCodeDir, "NetProcess.ts");
                Generate(setting, writer);
                writer.Close();
            }
        }

        static void Generate(CodeSetting setting, Writer writer)
        {
            writer.WriteLine("module mygame {");
            writer.WriteLine();
            writer.WriteLine("export class NetProcess {", 1);
            writer.WriteLine();
            writer.WriteLine("public static process(byte: MyByte): void {", 2);
            // The emitted read consumes the id before dispatch, so each recv method starts reading
            // at its first field; for an ApiSupport value outside these five, no read line is
            // emitted.
            switch (setting.AppConfig.ApiSupport)
            {
                case JsonConfig.Enum.ApiSupport.BYTE:
                    writer.WriteLine("let type = byte.readByte();", 3);
                    break;
                case JsonConfig.Enum.ApiSupport.SBYTE:
                    writer.WriteLine("let type = byte.readUByte();", 3);
                    break;
                case JsonConfig.Enum.ApiSupport.SHORT:
                    writer.WriteLine("let type = byte.readShort();", 3);
                    break;
                case JsonConfig.Enum.ApiSupport.USHORT:
                    writer.WriteLine("let type = byte.readUShort();", 3);
                    break;
                case JsonConfig.Enum.ApiSupport.INT:
                    writer.WriteLine("let type = byte.readInt();", 3);
                    break;
                default:
                    break;
            }
            writer.WriteLine("switch (type) {", 3);
            foreach (var item in setting.ProtoDoc.ModList)
            {
                foreach (var api in item.Value.ApiList)
                {
                    // APIs with no out-data get no case, so a message carrying such an id matches
                    // no branch of the emitted switch.
                    if (api.OutDataList.Count > 0)
                    {
                        string enumName = (api.ModName + "_" + api.Name).ToUpper();
                        writer.WriteLine("case E_NetProto." + enumName + ":", 4);
                        // For example, module bag with API useItem emits
                        // NetProto_Bag.recvUseitem(byte), because ToTitleCase lowercases all but
                        // the first letter of each word.
                        writer.WriteLine(TSCommon.ProtoName(item.Key) + ".recv" + TSCommon.ToTitleCase(api.Name) + "(byte);", 5);
                        writer.WriteLine("break;", 5);
                    }
                }
            }
            
            writer.WriteLine("}", 3);
            writer.WriteLine("}", 2);
            writer.WriteLine("}", 1);
            writer.WriteLine("}");
        }
    }
}
