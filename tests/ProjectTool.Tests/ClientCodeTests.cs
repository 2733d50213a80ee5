/*
 * Checks three things: TypeScript generation through ClientCode.Start; that a malformed protocol
 * document surfaces as a thrown exception naming its file and line; and that the console menu
 * loops until quit. Each test builds its documents and configuration in a TestFolder that is
 * disposed at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using JsonConfig;
using ProjectHelper.Generate;
using Xunit;

namespace ProjectTool.Tests
{
    /// <summary>
    /// Tests in this collection run one at a time, which matters because the menu test swaps the
    /// process-wide Console.In and Console.Out.
    /// </summary>
    [Collection("Console")]
    public class ClientCodeTests
    {
        [Fact]
        public void WritesTypeScript()
        {
            using (TestFolder folder = new TestFolder())
            {
                folder.WriteDoc("bag.txt", TestFolder.BagDoc);
                folder.WriteDoc("login.txt", TestFolder.LoginDoc);
                ClientCode.Start(folder.Config("USER_DEFINE"));

                // The full list of generated files is compared after an ordinal sort, so the order
                // depends on neither the file system nor the culture.
                Assert.Equal(new[] { "NetCls_Bag_Item.ts", "NetCls_Login_Hero.ts", "NetCls_Login_Role.ts", "NetEnum.ts", "NetProcess.ts", "NetProto_Bag.ts", "NetProto_Login.ts" },
                    Directory.GetFiles(Path.Combine(folder.Dir, "ts")).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
                string netEnum = folder.Read("ts/NetEnum.ts");
                Assert.Contains("LOGIN_HEARTBEAT = 1002,", netEnum);
                Assert.Contains("COUNT = 4", netEnum);
                Assert.Contains("LOGIN_FAIL = 2", netEnum);
                string process = folder.Read("ts/NetProcess.ts");
                Assert.Contains("let type = byte.readUShort();", process);
                Assert.Contains("NetProto_Login.recvLogin(byte);", process);
                // heartbeat has no response fields, so no receive dispatch is expected for it.
                Assert.DoesNotContain("recvHeartbeat", process);
                string hero = folder.Read("ts/NetCls_Login_Hero.ts");
                Assert.Contains("export class NetCls_Login_Hero extends NetCls_Login_Role{", hero);
                Assert.Contains("super.toBytes(byte);", hero);
                // The inherited id field is handled by the parent class and is not repeated in the
                // subclass.
                Assert.DoesNotContain("Id_Int", hero);
                string login = folder.Read("ts/NetProto_Login.ts");
                Assert.Contains("for (let i = 0; i < Items_ListSize; i++) {", login);
                Assert.Contains("public static sendLogin (Account_String: string, Hero_Typeof: NetCls_Login_Hero): void {", login);
                // The API id is written as an unsigned 16-bit value ahead of the fields.
                Assert.Contains("byte.writeUShort(1001);", login);
                Assert.Contains("Hero_Typeof.toBytes(byte);", login);
            }
        }

        [Fact]
        public void FaultyDocumentThrows()
        {
            using (TestFolder folder = new TestFolder())
            {
                // The third document line is a type word with no field name, so the error must
                // name bag.txt and that line.
                folder.WriteDoc("bag.txt", "class item\nint id\nbyte\n");
                AppConfig config = folder.Config("USER_DEFINE");
                // ClientCode.Start throws instead of returning a result, and the exception type
                // must be exactly Exception.
                Exception e = Assert.Throws<Exception>(() => ClientCode.Start(config));
                Assert.Contains("bag.txt,第3行", e.Message);
            }
        }

        [Fact]
        public void MenuRunsJobsUntilQuit()
        {
            using (TestFolder folder = new TestFolder())
            {
                folder.WriteDoc("bag.txt", TestFolder.BagDoc);
                folder.Sql("CREATE TABLE player_info (player_id BIGINT PRIMARY KEY);");
                AppConfig config = folder.Config("USER_DEFINE");
                // ShowInfo is private and static in ProjectHelper.Program, so it is reached by
                // reflection through the assembly that holds ServerCode.
                MethodInfo showInfo = typeof(ServerCode).Assembly.GetType("ProjectHelper.Program").GetMethod("ShowInfo", BindingFlags.NonPublic | BindingFlags.Static);
                TextReader oldIn = Console.In;
                TextWriter oldOut = Console.Out;
                StringWriter output = new StringWriter();
                try
                {
                    // The input is an unknown choice, then one job, then quit, so the menu prompt
                    // appears three times.
                    Console.SetIn(new StringReader("x\n1\nq\n"));
                    Console.SetOut(output);
                    showInfo.Invoke(null, new object[] { config });
                }
                finally
                {
                    // The streams are restored in finally so later tests keep the real console
                    // even if the menu throws.
                    Console.SetIn(oldIn);
                    Console.SetOut(oldOut);
                }

                Assert.Equal(3, Regex.Matches(output.ToString(), "请选择以下操作:").Count);
                Assert.Contains("按任意键继续!!", output.ToString());
                // The job picked by 1 writes both database and TypeScript output.
                Assert.True(File.Exists(Path.Combine(folder.Dir, "db", "database_lib.erl")));
                Assert.True(File.Exists(Path.Combine(folder.Dir, "ts", "NetProto_Bag.ts")));
            }
        }
    }
}
