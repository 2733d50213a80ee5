/*
 * Parses a directory of plain-text protocol files, one module per file, into modules, classes,
 * APIs and enum constants, and reports success or the first error through Result instead of
 * throwing. The constructor drives all of it. It reads the files in ordinal name order through
 * AnalyzeFile and AnalyzeLine, and the _Mod, _Cls, _Api and _Where fields carry the current
 * context from one line to the next. Class references are only recorded while parsing and are
 * checked once every file is read, so a file can name a class declared later. After that,
 * InheritData puts parent fields in front of each class's own, and AddClass gathers the classes
 * reachable from API request and response fields. AddClass relies on the merged field lists, so
 * these passes must run in this order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JsonConfig;
using ProtocolAnalyzer.Enum;

namespace ProtocolAnalyzer.Spec
{
    /// <summary>
    /// 协议文档:目录下每个文件为一个模块
    /// </summary>
    class ProtocolDoc
    {
        /// <summary>
        /// 当前位置:文件与行
        /// </summary>
        private string _Where;
        /// <summary>
        /// 当前模块
        /// </summary>
        private ProtocolMod _Mod;
        /// <summary>
        /// 当前类
        /// </summary>
        private ProtocolClass _Cls;
        /// <summary>
        /// 当前接口
        /// </summary>
        private ProtocolApi _Api;
        /// <summary>
        /// 类声明位置:模块.类名 -> 位置
        /// </summary>
        private Dictionary<string, string> _ClassWhereList = new Dictionary<string, string>();
        /// <summary>
        /// 被引用的类:模块.类名 -> 位置
        /// </summary>
        private List<KeyValuePair<string, string>> _RefList = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// 正在继承父类字段的类
        /// </summary>
        private List<ProtocolClass> _InheritList = new List<ProtocolClass>();

        /// <summary>
        /// 分析协议目录,错误写入Result
        /// </summary>
        /// <param name="dir">协议目录</param>
        /// <param name="config">项目配置(未使用)</param>
        /// <param name="reserve">保留参数(未使用)</param>
        public ProtocolDoc(string dir, AppConfig config, bool reserve)
        {
            try
            {
                if (!Directory.Exists(dir))
                {
                    throw new Exception("协议目录:" + dir + "不存在 !!");
                }
                string[] files = Directory.GetFiles(dir);
                // Sorting by ordinal makes module order, class ids and enum order follow the file
                // names whatever the culture. For example, bag.txt is parsed before login.txt, so
                // bag.item gets class id 1.
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    AnalyzeFile(file);
                }
                //验证引用的类
                foreach (KeyValuePair<string, string> pair in _RefList)
                {
                    // References are checked only after every file is parsed, so forward and
                    // cross-module references resolve. The message carries the location of the
                    // line that made the reference.
                    if (!ClassList.ContainsKey(pair.Key))
                    {
                        throw new Exception(pair.Value + ",类:" + pair.Key + "不存在 !!");
                    }
                }
                //父类字段在前
                List<ProtocolClass> doneList = new List<ProtocolClass>();
                // doneList keeps each class from being merged twice when it was already reached as
                // the parent of an earlier class.
                foreach (ProtocolClass cls in ClassList.Values)
                {
                    InheritData(cls, doneList);
                }
                //请求与返回用到的类
                foreach (ProtocolMod mod in ModList.Values)
                {
                    foreach (ProtocolApi api in mod.ApiList)
                    {
                        // The ClassList lookups inside AddClass rely on the reference check above
                        // having passed.
                        AddClass(InClassList, api.InDataList);
                        AddClass(OutClassList, api.OutDataList);
                    }
                }
                // Finish becomes true only when every step above ran without throwing.
                Result.Finish = true;
            }
            catch (Exception e)
            {
                // Any exception, including a file read error, ends the analysis. ModList and the
                // other lists keep whatever was filled in before the failure.
                Result.Finish = false;
                Result.Msg = e.Message;
            }
        }

        /// <summary>
        /// 模块列表:模块名 -> 模块,按文件名顺序
        /// </summary>
        public Dictionary<string, ProtocolMod> ModList { set; get; } = new Dictionary<string, ProtocolMod>();

        /// <summary>
        /// 类列表:模块.类名 -> 类
        /// </summary>
        public Dictionary<string, ProtocolClass> ClassList { set; get; } = new Dictionary<string, ProtocolClass>();

        /// <summary>
        /// 请求用到的类
        /// </summary>
        public Dictionary<string, ProtocolClass> InClassList { set; get; } = new Dictionary<string, ProtocolClass>();

        /// <summary>
        /// 返回用到的类
        /// </summary>
        public Dictionary<string, ProtocolClass> OutClassList { set; get; } = new Dictionary<string, ProtocolClass>();

        /// <summary>
        /// 全部模块的枚举常量
        /// </summary>
        public Dictionary<string, int> EnumList { set; get; } = new Dictionary<string, int>();

        /// <summary>
        /// 分析结果
        /// </summary>
        public ProtocolResult Result { set; get; } = new ProtocolResult();

        /// <summary>
        /// 分析一个协议文件
        /// </summary>
        /// <param name="file"></param>
        private void AnalyzeFile(string file)
        {
            // The module name is the file name without its extension, so bag.txt and bag.proto
            // both map to module bag and the second one is rejected as a duplicate.
            _Mod = new ProtocolMod() { Name = Path.GetFileNameWithoutExtension(file) };
            // Clearing the current class and API stops field lines at the top of a file from
            // attaching to the last class or API of the previous file.
            _Cls = null;
            _Api = null;
            // This is set before the duplicate check, so that error names the file without a line.
            _Where = "协议文件:" + Path.GetFileName(file);
            if (ModList.ContainsKey(_Mod.Name))
            {
                throw new Exception(_Where + ",模块:" + _Mod.Name + "重复 !!");
            }
            ModList.Add(_Mod.Name, _Mod);
            string[] lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                _Where = "协议文件:" + Path.GetFileName(file) + ",第" + (i + 1) + "行";
                string line = lines[i];
                // Everything from the first // onward is dropped, wherever it appears in the line.
                int index = line.IndexOf("//");
                if (index >= 0)
                {
                    line = line.Substring(0, index);
                }
                // Spaces and tabs separate words. Blank and comment-only lines give no words and
                // are skipped, but they still count toward line numbers.
                string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                {
                    AnalyzeLine(words);
                }
            }
        }

        /// <summary>
        /// 分析一行
        /// </summary>
        /// <param name="words"></param>
        private void AnalyzeLine(string[] words)
        {
            //enum NAME = 0
            if (words[0] == "enum" && words.Length == 4 && words[2] == "=")
            {
                // The value is parsed before the duplicate check, so a bad number is reported
                // first.
                int value = ToInt(words[3]);
                // Enum names must be unique across all modules, because the check uses the
                // document-wide EnumList.
                CheckName(EnumList.ContainsKey(words[1]), words[1]);
                EnumList.Add(words[1], value);
                _Mod.EnumList.Add(words[1], value);
            }
            //class NAME 或 class NAME : PARENT
            else if (words[0] == "class" && (words.Length == 2 || (words.Length == 4 && words[2] == ":")))
            {
                _Api = null;
                // Ids are given in parse order starting at 1. With bag.txt holding item and
                // login.txt holding role then hero, the ids are 1, 2 and 3.
                _Cls = new ProtocolClass() { Id = ClassList.Count + 1, Name = words[1], ModName = _Mod.Name };
                string key = _Mod.Name + "." + words[1];
                CheckName(ClassList.ContainsKey(key), key);
                if (words.Length == 4)
                {
                    // The parent is only recorded here. Whether it exists is checked after all
                    // files are read.
                    string[] parent = RefClass(words[3]);
                    _Cls.PModName = parent[0];
                    _Cls.PClassName = parent[1];
                }
                ClassList.Add(key, _Cls);
                _ClassWhereList.Add(key, _Where);
            }
            //api ID NAME
            else if (words[0] == "api" && words.Length == 3)
            {
                // Clearing _Cls ends the current class, so the lines that follow must start with
                // in or out.
                _Cls = null;
                _Api = new ProtocolApi() { Id = ToInt(words[1]), Name = words[2], ModName = _Mod.Name };
                // API names are checked for duplicates within the current module only.
                CheckName(_Mod.ApiList.Exists(api => api.Name == words[2]), words[2]);
                _Mod.ApiList.Add(_Api);
            }
            //类字段
            else if (_Cls != null)
            {
                // Inside a class, any line not starting with enum, class or api is taken as a
                // field.
                AddData(_Cls.DataList, words, 0, _Cls.Id);
            }
            //接口字段:in/out开头
            else if (_Api != null && (words[0] == "in" || words[0] == "out"))
            {
                // start 1 skips the in/out word. ClsId 0 marks a field that belongs to an API
                // rather than to a class.
                AddData(words[0] == "in" ? _Api.InDataList : _Api.OutDataList, words, 1, 0);
            }
            else
            {
                // This is reached by field lines before any class or API, or by an API line
                // without in/out, e.g. "int id" right after "api 2001 get_items".
                throw new Exception(_Where + ",无法识别:" + string.Join(" ", words) + " !!");
            }
        }

        /// <summary>
        /// 添加字段:TYPE NAME 或 typeof/list CLASS NAME
        /// </summary>
        private void AddData(Dictionary<string, ProtocolData> dataList, string[] words, int start, int clsId)
        {
            int count = words.Length - start;
            // A type word must be lowercase and must match a ProtoKeywordType name once
            // uppercased, so "int" passes and "Int" does not. A lone word such as "byte" fails
            // because count is 1.
            bool isType = count > 1 && words[start] == words[start].ToLower() && System.Enum.IsDefined(typeof(ProtoKeywordType), words[start].ToUpper());
            // When isType is false the ENUM value is not used, because the check below throws.
            ProtoKeywordType type = isType ? (ProtoKeywordType)System.Enum.Parse(typeof(ProtoKeywordType), words[start].ToUpper()) : ProtoKeywordType.ENUM;
            bool isClass = type == ProtoKeywordType.TYPEOF || type == ProtoKeywordType.LIST;
            // Class types take a class name and a field name ("typeof gift present", count 3).
            // Other types take just a name ("int id", count 2). The field name is always the last
            // word.
            if (!isType || count != (isClass ? 3 : 2))
            {
                throw new Exception(_Where + ",无法识别:" + string.Join(" ", words) + " !!");
            }
            ProtocolData data = new ProtocolData() { Name = words[words.Length - 1], Type = type, ModName = _Mod.Name, ClsId = clsId };
            if (isClass)
            {
                string[] cls = RefClass(words[start + 1]);
                data.PModName = cls[0];
                data.PClassName = cls[1];
            }
            // Field names must be unique within one class or one in/out list. Clashes with
            // inherited fields are checked later, in InheritData.
            CheckName(dataList.ContainsKey(data.Name), data.Name);
            dataList.Add(data.Name, data);
        }

        /// <summary>
        /// 引用类:name 或 module.name,返回{模块,类名}
        /// </summary>
        private string[] RefClass(string name)
        {
            // "bag.item" gives {bag, item} and "role" gives {current module, role}. Splitting into
            // at most two parts keeps anything after the first dot in the class name.
            string[] cls = name.Contains(".") ? name.Split(new char[] { '.' }, 2) : new string[] { _Mod.Name, name };
            // The current location is stored so that an unknown class is reported at the line that
            // named it, e.g. "typeof gift present" is reported with key bag.gift.
            _RefList.Add(new KeyValuePair<string, string>(cls[0] + "." + cls[1], _Where));
            return cls;
        }

        /// <summary>
        /// 父类字段在前,再本类字段
        /// </summary>
        private void InheritData(ProtocolClass cls, List<ProtocolClass> doneList)
        {
            string key = cls.ModName + "." + cls.Name;
            // _InheritList holds the chain of classes being merged right now, and meeting one
            // again means a cycle. This check must come before the doneList check, because a class
            // on the chain is already in doneList and would otherwise return quietly. For "class a
            // : b" and "class b : a", merging a reaches b, then a again, and throws with a's
            // declaration line.
            if (_InheritList.Contains(cls))
            {
                throw new Exception(_ClassWhereList[key] + ",类:" + key + "循环继承 !!");
            }
            if (doneList.Contains(cls))
            {
                return;
            }
            doneList.Add(cls);
            if (cls.PClassName != null)
            {
                // The indexer cannot miss, because every reference was validated before this pass.
                ProtocolClass parent = ClassList[cls.PModName + "." + cls.PClassName];
                _InheritList.Add(cls);
                // The parent is merged first, so its list already holds its own ancestors' fields.
                InheritData(parent, doneList);
                _InheritList.Remove(cls);
                // Copying the parent's list puts its fields first. The ProtocolData objects are
                // shared rather than cloned, so inherited fields keep the ClsId of the class that
                // declared them.
                Dictionary<string, ProtocolData> dataList = new Dictionary<string, ProtocolData>(parent.DataList);
                foreach (KeyValuePair<string, ProtocolData> pair in cls.DataList)
                {
                    if (dataList.ContainsKey(pair.Key))
                    {
                        // A child field with the same name as an inherited one is reported at the
                        // child's class line.
                        throw new Exception(_ClassWhereList[key] + ",名称:" + pair.Key + "重复 !!");
                    }
                    dataList.Add(pair.Key, pair.Value);
                }
                cls.DataList = dataList;
            }
        }

        /// <summary>
        /// 添加字段用到的类,及其字段用到的类
        /// </summary>
        private void AddClass(Dictionary<string, ProtocolClass> classList, Dictionary<string, ProtocolData> dataList)
        {
            foreach (ProtocolData data in dataList.Values)
            {
                string key = data.PModName + "." + data.PClassName;
                // Checking the key before recursing keeps each class once and stops endless
                // recursion when classes refer to each other. Fields of other types are skipped.
                if ((data.Type == ProtoKeywordType.TYPEOF || data.Type == ProtoKeywordType.LIST) && !classList.ContainsKey(key))
                {
                    classList.Add(key, ClassList[key]);
                    // This recurses into the merged DataList, so classes used by inherited fields
                    // are included too. It therefore needs InheritData to have run.
                    AddClass(classList, ClassList[key].DataList);
                }
            }
        }

        /// <summary>
        /// 整数
        /// </summary>
        private int ToInt(string word)
        {
            int value;
            // A leading sign is accepted. Values outside the int range fail like non-numbers and
            // give the same message.
            if (!int.TryParse(word, out value))
            {
                throw new Exception(_Where + "," + word + "不是整数 !!");
            }
            return value;
        }

        /// <summary>
        /// 名称重复
        /// </summary>
        private void CheckName(bool exists, string name)
        {
            if (exists)
            {
                // Every duplicate, whether enum, class, API or field, gets this message prefixed
                // with the current file and line.
                throw new Exception(_Where + ",名称:" + name + "重复 !!");
            }
        }
    }
}
