/*
 * Writes NetEnum.ts for user-defined protocols. It holds one const enum, E_NetProto, mapping every
 * API of every module to its numeric id, followed by E_ProtoEnum, which lists the protocol
 * document's enum entries. GenerateNet opens the mygame module and GenerateEnum closes it, so both
 * must run in that order on the same writer before Close.
 */
using ProtocolAnalyzer.Enum;

namespace ProjectHelper.Generate.TS
{
    class NetEnum
    {
        public static void Start(CodeSetting setting)
        {
            if (setting.AppConfig.ProtoType == JsonConfig.Enum.ProtoType.USER_DEFINE)
            {
                Writer writer = new Writer(setting.AppConfig.TSCodeDir, "NetEnum.ts");
                GenerateNet(setting, writer);
                GenerateEnum(setting, writer);
                writer.Close();
            }
        }

        static void GenerateNet(CodeSetting setting, Writer writer)
        {
            writer.WriteLine("module mygame {");
            writer.WriteLine();
            writer.WriteLine("/**协议枚举 */", 1);
            writer.WriteLine("export const enum E_NetProto {", 1);
            int size = 0;
            foreach (var item in setting.ProtoDoc.ModList)
            {
                foreach (var api in item.Value.ApiList)
                {
                    // Module and API name are joined by an underscore and uppercased, e.g. bag and
                    // useItem give BAG_USEITEM; NetProcess and NetProto rebuild this string to
                    // reference the member.
                    string name = (api.ModName + "_" + api.Name).ToUpper();
                    writer.WriteLine(name + " = " + api.Id + ",", 2);
                    size++;
                }
            }
            // COUNT counts APIs, not the largest id: ids 1, 2 and 5 give COUNT = 3. Because COUNT
            // always comes last, every API line can end with a comma.
            writer.WriteLine("COUNT = " + size, 2);
            writer.WriteLine("}", 1);
            writer.WriteLine();
        }

        static void GenerateEnum(CodeSetting setting, Writer writer)
        {
            writer.WriteLine("/**协议返回的枚举类型枚举 */", 1);
            writer.WriteLine("export const enum E_ProtoEnum {", 1);
            int size = 0;
            foreach (var item in setting.ProtoDoc.EnumList)
            {
                // Only the final entry omits its comma: with three entries, size 0 and 1 get
                // commas, and size 2 (Count - 1) does not.
                if (size >= setting.ProtoDoc.EnumList.Count - 1)
                {
                    writer.WriteLine(item.Key + " = " + item.Value, 2);
                }
                else
                {
                    writer.WriteLine(item.Key + " = " + item.Value + ",", 2);
                }
                size++;
            }
            writer.WriteLine("}", 1);
            writer.WriteLine("}");
        }
    }
}
