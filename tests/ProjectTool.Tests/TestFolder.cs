/*
 * Gives each test its own temporary folder with a proto subfolder and a uniquely named MySQL
 * database, and removes both on Dispose. Tests write protocol documents with WriteDoc, then call
 * Config to write the mapping files and a JSON project config whose directories all point inside
 * the folder, and get back the AppConfig the program loads. Sql creates and uses the database on
 * demand, and Read returns generated output.
 */
using System;
using System.IO;
using JsonConfig;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;

namespace ProjectTool.Tests
{
    /// <summary>
    /// 测试用临时目录:协议文档,配置,映射文件与数据库,用后删除
    /// </summary>
    class TestFolder : IDisposable
    {
        /// <summary>
        /// 两个模块的协议文档:bag 与 login
        /// </summary>
        public const string BagDoc = @"// 背包
enum BAG_FULL = 1
class item
int id
string name
api 2001 get_items
out list item items
out bool ok
api 2002 clear
";
        /// <summary>
        /// Refers to bag.item, a type from the BagDoc module.
        /// </summary>
        public const string LoginDoc = @"enum LOGIN_OK = 0
enum LOGIN_FAIL = 2
class role
int id
class hero : role        // 父类不写模块
typeof bag.item weapon
enum state
api 1001 login
in string account
in typeof hero hero
out enum result
out list bag.item items
api 1002 heartbeat
";

        /// <summary>
        /// Set only by Sql, so Dispose connects to MySQL only when a test actually used the
        /// database.
        /// </summary>
        private bool _HasDatabase;

        /// <summary>
        /// No database is named here, so CREATE and DROP DATABASE can run before the database
        /// exists.
        /// </summary>
        private const string _Server = "Server=127.0.0.1;Port=3306;Uid=projecttool;Pwd=projecttool;";

        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "projecttool_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Twelve GUID hex characters keep the name short (15 characters with the prefix) while
        /// still unique per instance.
        /// </summary>
        public string Database { get; } = "pt_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public TestFolder()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "proto"));
        }

        /// <summary>
        /// 写协议文件:proto/文件名
        /// </summary>
        public string WriteDoc(string file, string text)
        {
            File.WriteAllText(Path.Combine(Dir, "proto", file), text);
            // Returns the proto directory rather than the file path.
            return Path.Combine(Dir, "proto");
        }

        /// <summary>
        /// 写项目配置与两个映射文件,返回程序读到的配置
        /// </summary>
        public AppConfig Config(string protoType, string mysqlMapping = "{}", string protoMapping = "[]")
        {
            File.WriteAllText(Path.Combine(Dir, "mysql.json"), mysqlMapping);
            File.WriteAllText(Path.Combine(Dir, "proto.json"), protoMapping);
            string path = Path.Combine(Dir, "项目配置.config");
            // Property names, including the ProtoMaping spelling, are the keys AppConfig reads;
            // the output directories are not created here.
            File.WriteAllText(path, JsonConvert.SerializeObject(new
            {
                ProtoType = protoType,
                ProtoMaping = Path.Combine(Dir, "proto.json"),
                MysqlMapping = Path.Combine(Dir, "mysql.json"),
                ProtoDir = Path.Combine(Dir, "proto"),
                TSCodeDir = Path.Combine(Dir, "ts"),
                RouterCodeDir = Path.Combine(Dir, "router"),
                HrlCodeDir = Path.Combine(Dir, "hrl"),
                MysqlCodeDir = Path.Combine(Dir, "db"),
                EnumCodeDir = Path.Combine(Dir, "enum"),
                MysqlHost = "127.0.0.1",
                MysqlPort = 3306,
                MysqlUsername = "projecttool",
                MysqlPassword = "projecttool",
                MysqlDatabase = Database,
                ApiSupport = "USHORT",
                EnumSupport = "BYTE",
                IsSupportLong = false,
                EnumRange = "doc"
            }));
            // Built after the file is written, so it reads exactly these values.
            return new AppConfig(path);
        }

        /// <summary>
        /// 在本测试的数据库中执行SQL(数据库不存在则创建)
        /// </summary>
        public void Sql(string sql)
        {
            _HasDatabase = true;
            // The database is created and selected before the caller's SQL, so unqualified table
            // names land in this test's database.
            Execute("CREATE DATABASE IF NOT EXISTS `" + Database + "`; USE `" + Database + "`; " + sql);
        }

        /// <summary>
        /// 读生成的文件:相对目录
        /// </summary>
        public string Read(string file)
        {
            return File.ReadAllText(Path.Combine(Dir, file));
        }

        public void Dispose()
        {
            if (_HasDatabase)
            {
                Execute("DROP DATABASE IF EXISTS `" + Database + "`;");
            }
            // Runs after the DROP; if the DROP throws, the folder is left behind.
            Directory.Delete(Dir, true);
        }

        private static void Execute(string sql)
        {
            using (MySqlConnection conn = new MySqlConnection(_Server))
            {
                conn.Open();
                // Opens a new connection per call, which the using block closes.
                new MySqlCommand(sql, conn).ExecuteNonQuery();
            }
        }
    }
}
