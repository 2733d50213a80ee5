/*
 * Shared naming and serialization helpers for the TypeScript generators. The name builders produce
 * the class, file and field identifiers that the send, recv and dispatch code must agree on.
 * GenerateEncodeData and GenerateDecodeData emit the TypeScript that writes or reads one field on
 * a MyByte buffer named byte. The two emitters use the same width and order for each type, so a
 * field written by one side is read back by the other. isThis selects whether the field is a class
 * member (this.) or a parameter or local.
 */
using JsonConfig.Enum;
using ProtocolAnalyzer.Enum;
using ProtocolAnalyzer.Spec;
using System;
using System.Collections.Generic;

namespace ProjectHelper.Generate.TS
{
    class TSCommon
    {
        public static string ClsName(string modName, string clsName)
        {
            // For example, module bag and class item give NetCls_Bag_Item.
            return "NetCls_" + ToTitleCase(modName) + "_" + ToTitleCase(clsName);
        }

        public static string ProtoName(string name)
        {
            return "NetProto_" + ToTitleCase(name);
        }

        public static string ToTitleCase(string name)
        {
            // Uses the current thread culture's TextInfo, which uppercases the first letter of
            // each word and lowercases the rest unless the word is all uppercase: useItem becomes
            // Useitem, while ID stays ID. The result therefore depends on the culture the tool
            // runs under.
            return System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(name);
        }

        /// <summary>
        /// Field identifiers combine the title-cased name with a type suffix, e.g. a STRING field
        /// called name gives Name_String. A type outside this switch leaves the suffix empty,
        /// giving Name_.
        /// </summary>
        public static string DataName(ProtocolData pData)
        {
            string newName = "";
            switch (pData.Type)
            {
                case ProtoKeywordType.ENUM:
                    newName = "Enum";
                    break;
                case ProtoKeywordType.BOOL:
                    newName = "Bool";
                    break;
                case ProtoKeywordType.BYTE:
                    newName = "Byte";
                    break;
                case ProtoKeywordType.SBYTE:
                    newName = "SByte";
                    break;
                case ProtoKeywordType.SHORT:
                    newName = "Short";
                    break;
                case ProtoKeywordType.USHORT:
                    newName = "UShort";
                    break;
                case ProtoKeywordType.INT:
                    newName = "Int";
                    break;
                case ProtoKeywordType.UINT:
                    newName = "UInt";
                    break;
                case ProtoKeywordType.LONG:
                    newName = "Long";
                    break;
                case ProtoKeywordType.STRING:
                    newName = "String";
                    break;
                case ProtoKeywordType.TYPEOF:
                    newName = "Typeof";
                    break;
                case ProtoKeywordType.LIST:
                    newName = "List";
                    break;
                default:
                    break;
            }
            return ToTitleCase(pData.Name) + "_" + newName;
        }

        public static void GenerateEncodeData(CodeSetting setting, Writer writer, ProtocolData pData, bool isThis)
        {
            string dataName = DataName(pData);
            // Members are encoded as this.X and parameters as a bare X; the emitted line indent is
            // fixed at 3.
            string pre = isThis ? "this." : "";
            switch (pData.Type)
            {
                case ProtoKeywordType.ENUM:
                    // Enum width comes from EnumSupport, separately from ApiSupport, and must
                    // match the ENUM branch of GenerateDecodeData. For an unlisted EnumSupport
                    // value, no line is emitted for the field.
                    switch (setting.AppConfig.EnumSupport)
                    {
                        case EnumSupport.BYTE:
                            writer.WriteLine("byte.writeByte(" + pre + dataName + ");", 3);
                            break;

                        case EnumSupport.SBYTE:
                            writer.WriteLine("byte.writeUByte(" + pre + dataName + ");", 3);
                            break;
                        case EnumSupport.SHORT:
                            writer.WriteLine("byte.writeShort(" + pre + dataName + ");", 3);
                            break;
                        case EnumSupport.USHORT:
                            writer.WriteLine("byte.writeUShort(" + pre + dataName + ");", 3);
                            break;
                        case EnumSupport.INT:
                            writer.WriteLine("byte.writeInt(" + pre + dataName + ");", 3);
                            break;
                        default:
                            break;
                    }
                    break;
                case ProtoKeywordType.BOOL:
                    // A bool goes out as one byte, 1 for true and 0 for false; the decoder counts
                    // only 1 as true.
                    writer.WriteLine("byte.writeByte(" + pre + dataName + " ? 1 : 0);", 3);
                    break;
                case ProtoKeywordType.BYTE:
                    writer.WriteLine("byte.writeByte(" + pre + dataName + ");", 3);
                    break;
                case ProtoKeywordType.SBYTE:
                    writer.WriteLine("byte.writeUByte(" + pre + dataName + ");", 3);
                    break;
                case ProtoKeywordType.SHORT:
                    writer.WriteLine("byte.writeShort(" + pre + dataName + ");", 3);
                    break;
                case ProtoKeywordType.USHORT:
                    writer.WriteLine("byte.writeUShort(" + pre + dataName + ");", 3);
                    break;
                case ProtoKeywordType.INT:
                    writer.WriteLine("byte.writeInt(" + pre + dataName + ");", 3);
                    break;
                case ProtoKeywordType.UINT:
                    writer.WriteLine("byte.writeUInt(" + pre + dataName + ");", 3);
                    break;
                case ProtoKeywordType.LONG:
                    writer.WriteLine("byte.writeLong(" + pre + dataName + ");", 3);
                    break;
                case ProtoKeywordType.STRING:
                    writer.WriteLine("byte.writeUTF(" + pre + dataName + ");", 3);
                    break;
                case ProtoKeywordType.TYPEOF:
                    // Nested classes serialize themselves through their own toBytes on the same
                    // buffer.
                    writer.WriteLine(pre + dataName + ".toBytes(byte);", 3);
                    break;
                case ProtoKeywordType.LIST:
                    // Lists are prefixed with their length as an unsigned short, then each element
                    // writes itself; GenerateDecodeData reads the same prefix to know how many
                    // elements follow.
                    writer.WriteLine("byte.writeUShort(" + pre + dataName + ".length);", 3);
                    writer.WriteLine("for (let i = 0; i < " + pre + dataName + ".length; i++) {", 3);
                    writer.WriteLine(pre + dataName + "[i].toBytes(byte);", 4);
                    writer.WriteLine("}", 3);
                    break;
                default:
                    break;
            }
        }

        public static void GenerateDecodeData(CodeSetting setting, Writer writer, ProtocolData pData, bool isThis)
        {
            string dataName = DataName(pData);
            // Unlike encoding, the local form needs let to declare the variable, while members
            // keep the this. prefix.
            string pre = isThis ? "this." : "let ";
            string typeName = "";
            switch (pData.Type)
            {
                case ProtoKeywordType.ENUM:
                    switch (setting.AppConfig.EnumSupport)
                    {
                        case EnumSupport.BYTE:
                            writer.WriteLine(pre + dataName + " = byte.readByte() as E_ProtoEnum" + ";", 3);
                            break;
                        case EnumSupport.SBYTE:
                            writer.WriteLine(pre + dataName + " = byte.readUByte() as E_ProtoEnum" + ";", 3);
                            break;
                        case EnumSupport.SHORT:
                            writer.WriteLine(pre + dataName + " = byte.readShort() as E_ProtoEnum" + ";", 3);
                            break;
                        case EnumSupport.USHORT:
                            writer.WriteLine(pre + dataName + " = byte.readUShort() as E_ProtoEnum" + ";", 3);
                            break;
                        case EnumSupport.INT:
                            writer.WriteLine(pre + dataName + " = byte.readInt() as E_ProtoEnum" + ";", 3);
                            break;
                        default:
                            break;
                    }
                    break;
                case ProtoKeywordType.BOOL:
                    // Any byte other than 1, such as 2, decodes as false.
                    writer.WriteLine(pre + dataName + " = byte.readByte() == 1;", 3);
                    break;
                case ProtoKeywordType.BYTE:
                    writer.WriteLine(pre + dataName + " = byte.readByte();", 3);
                    break;
                case ProtoKeywordType.SBYTE:
                    writer.WriteLine(pre + dataName + " = byte.readUByte();", 3);
                    break;
                case ProtoKeywordType.SHORT:
                    writer.WriteLine(pre + dataName + " = byte.readShort();", 3);
                    break;
                case ProtoKeywordType.USHORT:
                    writer.WriteLine(pre + dataName + " = byte.readUShort();", 3);
                    break;
                case ProtoKeywordType.INT:
                    writer.WriteLine(pre + dataName + " = byte.readInt();", 3);
                    break;
                case ProtoKeywordType.UINT:
                    writer.WriteLine(pre + dataName + " = byte.readUInt();", 3);
                    break;
                case ProtoKeywordType.LONG:
                    writer.WriteLine(pre + dataName + " = byte.readLong();", 3);
                    break;
                case ProtoKeywordType.STRING:
                    writer.WriteLine(pre + dataName + " = byte.readUTF();", 3);
                    break;
                case ProtoKeywordType.TYPEOF:
                    // Class resolution matches GenerateSendArgsData: PModName if set, otherwise
                    // the field's own module.
                    if (pData.PModName == null)
                    {
                        typeName = TSCommon.ClsName(pData.ModName, pData.PClassName);
                    }
                    else
                    {
                        typeName = TSCommon.ClsName(pData.PModName, pData.PClassName);
                    }
                    // The field receives whatever fromBytes returns when called on the new
                    // instance.
                    writer.WriteLine(pre + dataName + " = new " + typeName + "().fromBytes(byte);", 3);
                    break;
                case ProtoKeywordType.LIST:
                    typeName = "";
                    if (pData.PModName == null)
                    {
                        typeName = TSCommon.ClsName(pData.ModName, pData.PClassName);
                    }
                    else
                    {
                        typeName = TSCommon.ClsName(pData.PModName, pData.PClassName);
                    }

                    writer.WriteLine(pre + dataName + " = new Array<" + typeName + ">();", 3);
                    // The count is always a local named after the field, e.g. Items_ListSize, even
                    // when the list is a member; distinct field names keep these locals from
                    // clashing.
                    writer.WriteLine("let " + dataName + "Size = byte.readUShort();", 3);
                    writer.WriteLine("for (let i = 0; i < " + dataName + "Size; i++) {", 3);
                    // The assignment target cannot reuse pre, whose local form contains let, so
                    // only the this. prefix is kept; elements are assigned by index into the array
                    // created above.
                    writer.WriteLine((isThis ? "this." : "") + dataName + "[i] = new " + typeName + "().fromBytes(byte); ", 4);
                    writer.WriteLine("}", 3);
                    break;
                default:
                    break;
            }
        }
    }
}
