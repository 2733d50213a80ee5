/*
 * Writes Erlang -define macros for protocol enums, but only when ProtoType is USER_DEFINE; for
 * other types nothing is written. With EnumRange "doc", GenerateDoc puts every entry of
 * ProtoDoc.EnumList into one enum.hrl, prefixing each name with E_. Any other EnumRange makes
 * GenerateFile write one file per entry in ModList, named after the lower-cased module name, with
 * the enum names left unprefixed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JsonConfig.Enum;
using JsonConfig.Item;
using JsonConfig;
using ProtocolAnalyzer;
using ProtocolAnalyzer.Spec;

namespace ProjectHelper.Generate.Enum
{
    /// <summary>
    /// Enumm Hrl
    /// </summary>
    class EnumHrl
    {
        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="setting"></param>
        public static void Start(CodeSetting setting)
        {
            if (setting.AppConfig.ProtoType == ProtoType.USER_DEFINE)
            {
                if (setting.AppConfig.EnumRange == "doc")
                {
                    GenerateDoc(setting);
                }
                else
                {
                    GenerateFile(setting);
                }
            }
        }

        /// <summary>
        /// 生成Doc
        /// </summary>
        private static void GenerateDoc(CodeSetting setting)
        {
            Writer global = new Writer(setting.AppConfig.EnumCodeDir, "enum.hrl");
            foreach (KeyValuePair<string, int> entry in setting.ProtoDoc.EnumList)
            {
                // An entry ("OK", 0) becomes -define(E_OK,0).
                global.WriteLine("-define(E_" + entry.Key + "," + entry.Value + ").");
            }
            global.Close();
        }

        /// <summary>
        /// 生成文件
        /// </summary>
        private static void GenerateFile(CodeSetting setting)
        {
            foreach (KeyValuePair<string,ProtocolMod> mod in setting.ProtoDoc.ModList)
            {
                // Each module gets its own Writer, closed before the next one opens; a module
                // without enums still yields a file with no lines.
                Writer writer = new Writer(setting.AppConfig.EnumCodeDir, mod.Value.Name.ToLower()+".hrl");
                foreach (KeyValuePair<string, int> entry in mod.Value.EnumList)
                {
                    writer.WriteLine("-define(" + entry.Key + "," + entry.Value + ").");
                }
                writer.Close();
            }
        }
    }
}
