/*
 * Writes one TypeScript source file per protocol class for user-defined protocols, and does
 * nothing when protobuf is configured. Each file is a module mygame block holding an exported
 * class with its field declarations, a toBytes writer and a fromBytes reader. The per-field encode
 * and decode statements come from TSCommon. When a class has a parent, the generated class extends
 * it and both methods call the parent's version first, so the parent's fields are handled before
 * this class's own.
 */
using System;
using JsonConfig;
using JsonConfig.Enum;
using PC = ProtocolAnalyzer.Spec;
using PE = ProtocolAnalyzer.Enum;


namespace ProjectHelper.Generate.TS
{
    class NetCls
    {
        public static void Start(CodeSetting setting)
        {
            // ProtoDoc is only set by the user-defined branch of ClientCode.Start, so this guard
            // also keeps an unset ProtoDoc from being read.
            if (setting.AppConfig.ProtoType == ProtoType.USER_DEFINE)
            {
                /* 只读取非动态类型 */
                foreach (var pCls in setting.ProtoDoc.ClassList)
                {
                    GenerateClass(setting, pCls.Value);
                }
            }
        }

        private static void GenerateClass(CodeSetting setting, PC.ProtocolClass pCls)
        {
            // The file name and the class name come from the same TSCommon.ClsName call, so each
            // file is named after the class it declares; an existing file with that name is
            // overwritten.
            Writer nClassWriter = new Writer(setting.AppConfig.TSCodeDir, TSCommon.ClsName(pCls.ModName, pCls.Name) + ".ts");
            GenerateClassHeader(setting, pCls, nClassWriter);
            nClassWriter.WriteLine();

            GenerateDataList(pCls, nClassWriter);
            nClassWriter.WriteLine();

            GenerateToBytes(setting, pCls, nClassWriter);
            nClassWriter.WriteLine();

            GenerateFromBytes(setting, pCls, nClassWriter);
            // Each section writes only its own method, so this line closes the class at depth 1
            // and the next closes the module.
            nClassWriter.WriteLine("}", 1);
            nClassWriter.WriteLine("}");

            nClassWriter.Close();
        }

        /// <summary>
        /// 类头
        /// </summary>
        /// <param name="pCls">协议类</param>
        private static void GenerateClassHeader(CodeSetting setting, PC.ProtocolClass pCls, Writer writer)
        {
            writer.WriteLine("module mygame {");
            writer.WriteLine();

            // Three cases: no parent, a parent in the same module (PModName null, so the class's
            // own ModName is used), or a parent in another module.
            if (pCls.PClassName == null)
            {
                writer.WriteLine("export class " + TSCommon.ClsName(pCls.ModName, pCls.Name) + " {", 1);
            }
            else if (pCls.PModName == null)
            {
                writer.WriteLine("export class " + TSCommon.ClsName(pCls.ModName, pCls.Name) + " extends " + TSCommon.ClsName(pCls.ModName, pCls.PClassName) + "{", 1);
            }
            else
            {
                writer.WriteLine("export class " + TSCommon.ClsName(pCls.ModName, pCls.Name) + " extends " + TSCommon.ClsName(pCls.PModName, pCls.PClassName) + "{", 1);
            }
        }


        /// <summary>
        /// 数据节点区
        /// </summary>
        /// <param name="pCls">协议类</param>
        private static void GenerateDataList(PC.ProtocolClass pCls, Writer writer)
        {
            foreach (var pData in pCls.DataList)
            {
                // Only entries whose ClsId equals this class's Id are declared; toBytes and
                // fromBytes use the same filter, so declared fields, writes and reads cover the
                // same set in the same order.
                if (pData.Value.ClsId == pCls.Id)
                {
                    GenerateData(pData.Value, writer);
                }
            }
        }

        /// <summary>
        /// 生成数据节点
        /// </summary>
        /// <param name="pData">协议数据</param>
        private static void GenerateData(PC.ProtocolData pData, Writer writer)
        {
            switch (pData.Type)
            {
                //枚举
                case PE.ProtoKeywordType.ENUM:
                    // Indent level 2 puts fields and methods inside the class, which itself sits
                    // at level 1 in the module.
                    writer.WriteLine("public " + TSCommon.DataName(pData) + ": E_ProtoEnum;", 2);
                    break;

                //布尔
                case PE.ProtoKeywordType.BOOL:
                    writer.WriteLine("public " + TSCommon.DataName(pData) + ": boolean;", 2);
                    break;

                //一字节整
                case PE.ProtoKeywordType.BYTE:
                    writer.WriteLine("public " + TSCommon.DataName(pData) + ": number;", 2);
                    break;
                case PE.ProtoKeywordType.SBYTE:
                    writer.WriteLine("public " + TSCommon.DataName(pData) + ": number;", 2);
                    break;

                //二字节整
                case PE.ProtoKeywordType.SHORT:
                    writer.WriteLine("public " + TSCommon.DataName(pData) + ": number;", 2);
                    break;
                case PE.ProtoKeywordType.USHORT:
                    writer.WriteLine("public " + TSCommon.DataName(pData) + ": number;", 2);
                    break;

                //四字节整
                case PE.ProtoKeywordType.INT:
                    writer.WriteLine("public " + TSCommon.DataName(pData) + ": number;", 2);
                    break;
                case PE.ProtoKeywordType.UINT:
                    writer.WriteLine("public " + TSCommon.DataName(pData) + ": number;", 2);
                    break;
                case PE.ProtoKeywordType.LONG:
                    // LONG maps to MyLong rather than number, while every smaller integer type
                    // maps to number.
                    writer.WriteLine("public " + TSCommon.DataName(pData) + ": MyLong;", 2);
                    break;

                //字符串
                case PE.ProtoKeywordType.STRING:
                    writer.WriteLine("public " + TSCommon.DataName(pData) + ": string;", 2);
                    break;

                //无符号长整与浮点
                case PE.ProtoKeywordType.ULONG:
                // ULONG, FLOAT and DOUBLE get no field declaration at all, and any type not listed
                // in this switch is skipped the same way.
                case PE.ProtoKeywordType.FLOAT:
                case PE.ProtoKeywordType.DOUBLE:
                    break;

                //复合类型
                case PE.ProtoKeywordType.TYPEOF:
                    // A null PModName means the referenced class is in this field's own module;
                    // LIST uses the same rule for its element type.
                    if (pData.PModName == null)
                    {
                        writer.WriteLine("public " + TSCommon.DataName(pData) + ": " + TSCommon.ClsName(pData.ModName, pData.PClassName) + ";", 2);
                    }
                    else
                    {
                        writer.WriteLine("public " + TSCommon.DataName(pData) + ": " + TSCommon.ClsName(pData.PModName, pData.PClassName) + ";", 2);
                    }
                    break;
                //数组
                case PE.ProtoKeywordType.LIST:
                    if (pData.PModName == null)
                    {
                        writer.WriteLine("public " + TSCommon.DataName(pData) + ": Array<" + TSCommon.ClsName(pData.ModName, pData.PClassName) + ">;", 2);
                    }
                    else
                    {
                        writer.WriteLine("public " + TSCommon.DataName(pData) + ": Array<" + TSCommon.ClsName(pData.PModName, pData.PClassName) + ">;", 2);
                    }
                    break;
            }
        }

        /// <summary>
        /// 序列化方法区
        /// </summary>
        /// <param name="pCls">协议类</param>
        private static void GenerateToBytes(CodeSetting setting, PC.ProtocolClass pCls, Writer writer)
        {
            GenerateToBytesHeader(pCls, writer);

            foreach (var pData in pCls.DataList)
            {
                if (pData.Value.ClsId == pCls.Id)
                {
                    TSCommon.GenerateEncodeData(setting, writer, pData.Value, true);
                }
            }

            writer.WriteLine("}", 2);
        }

        /// <summary>
        /// 序列化方法头
        /// </summary>
        /// <param name="cls">协议类</param>
        private static void GenerateToBytesHeader(PC.ProtocolClass cls, Writer writer)
        {
            writer.WriteLine("public toBytes(byte: MyByte): void {", 2);
            if (cls.PClassName != null)
            {
                // The parent writes its fields first, so the reader also calls super.fromBytes
                // first to keep the byte order matching.
                writer.WriteLine("super.toBytes(byte);", 3);
            }
        }

        /// <summary>
        /// 反序列化方法区
        /// </summary>
        /// <param name="pCls">协议类</param>
        private static void GenerateFromBytes(CodeSetting setting, PC.ProtocolClass pCls, Writer writer)
        {
            GenerateFromBytesHeader(pCls, writer);

            foreach (var pData in pCls.DataList)
            {
                if (pData.Value.ClsId == pCls.Id)
                {
                    TSCommon.GenerateDecodeData(setting, writer, pData.Value, true);
                }
            }

            // fromBytes returns the instance so a decoded object can be used directly from the
            // call.
            writer.WriteLine("return this;", 3);
            writer.WriteLine("}", 2);
        }

        /// <summary>
        /// 反序列化方法头
        /// </summary>
        /// <param name="pCls">协议类</param>
        private static void GenerateFromBytesHeader(PC.ProtocolClass pCls, Writer writer)
        {
            writer.WriteLine("public fromBytes(byte: MyByte): " + TSCommon.ClsName(pCls.ModName, pCls.Name) + " {", 2);
            if (pCls.PClassName != null)
            {
                writer.WriteLine("super.fromBytes(byte);", 3);
            }
        }
    }
}
