/*
 * Checks ProtocolDoc on the two-module sample documents: the order of modules, classes and enums,
 * the API fields, inheritance merging, the request and response class sets, and errors that arrive
 * through Result instead of as exceptions.
 */
using System.Linq;
using ProtocolAnalyzer.Enum;
using ProtocolAnalyzer.Spec;
using Xunit;

namespace ProjectTool.Tests
{
    public class ProtocolDocTests
    {
        [Fact]
        public void AnalysesTwoModules()
        {
            using (TestFolder folder = new TestFolder())
            {
                folder.WriteDoc("login.txt", TestFolder.LoginDoc);
                // login.txt is written first, yet bag comes first in ModList because files are
                // read in ordinal name order. The directory is taken from WriteDoc's return value.
                ProtocolDoc doc = new ProtocolDoc(folder.WriteDoc("bag.txt", TestFolder.BagDoc), null, false);

                // Msg is passed as the failure message so that a parse error shows in the test
                // output.
                Assert.True(doc.Result.Finish, doc.Result.Msg);
                Assert.Equal(new[] { "bag", "login" }, doc.ModList.Keys);
                Assert.Equal(new[] { "bag.item", "login.role", "login.hero" }, doc.ClassList.Keys);
                Assert.Equal(new[] { 1, 2, 3 }, doc.ClassList.Values.Select(c => c.Id));
                Assert.Equal(new[] { "BAG_FULL", "LOGIN_OK", "LOGIN_FAIL" }, doc.EnumList.Keys);
                Assert.Equal(2, doc.ModList["login"].EnumList["LOGIN_FAIL"]);

                ProtocolApi[] apis = doc.ModList["login"].ApiList.ToArray();
                Assert.Equal(new[] { 1001, 1002 }, apis.Select(a => a.Id));
                Assert.Equal("login", apis[0].ModName);
                Assert.Equal(new[] { "account", "hero" }, apis[0].InDataList.Keys);
                // Response fields keep document order: an enum field, then a list of bag.item.
                Assert.Equal(new[] { ProtoKeywordType.ENUM, ProtoKeywordType.LIST }, apis[0].OutDataList.Values.Select(d => d.Type).ToArray());
                Assert.Equal("bag", apis[0].OutDataList["items"].PModName);
                Assert.Equal("item", apis[0].OutDataList["items"].PClassName);
                Assert.Empty(apis[1].InDataList);
                Assert.Empty(apis[1].OutDataList);
            }
        }

        [Fact]
        public void InheritanceClassListsAndModuleNames()
        {
            using (TestFolder folder = new TestFolder())
            {
                folder.WriteDoc("login.txt", TestFolder.LoginDoc);
                ProtocolDoc doc = new ProtocolDoc(folder.WriteDoc("bag.txt", TestFolder.BagDoc), null, false);
                ProtocolClass hero = doc.ClassList["login.hero"];

                //父类字段在前,ClsId为声明的类
                Assert.Equal(new[] { "id", "weapon", "state" }, hero.DataList.Keys);
                // id is declared in role (class id 2), while weapon and state are hero's own
                // (class id 3).
                Assert.Equal(new[] { 2, 3, 3 }, hero.DataList.Values.Select(d => d.ClsId));
                //父类不写模块时模块名为本模块
                Assert.Equal("login", hero.PModName);
                Assert.Equal("role", hero.PClassName);
                Assert.Equal("bag", hero.DataList["weapon"].PModName);
                //bag.item只在hero内被引用
                Assert.Equal(new[] { "login.hero", "bag.item" }, doc.InClassList.Keys);
                Assert.Equal(new[] { "bag.item" }, doc.OutClassList.Keys);
            }
        }

        [Fact]
        public void FaultsGoToResult()
        {
            using (TestFolder folder = new TestFolder())
            {
                // The blank third line still counts, so the unknown class bag.gift is reported at
                // the fourth line.
                string dir = folder.WriteDoc("bag.txt", "class item\nint id\n\ntypeof gift present\n");
                ProtocolDoc doc = new ProtocolDoc(dir, null, false);
                Assert.False(doc.Result.Finish);
                Assert.Contains("bag.txt,第4行", doc.Result.Msg);
                Assert.Contains("bag.gift", doc.Result.Msg);

                folder.WriteDoc("bag.txt", "api 2001 get_items\nint id\n");
                // A fresh ProtocolDoc is built after each rewrite, since all parse state lives in
                // the instance.
                doc = new ProtocolDoc(dir, null, false);
                Assert.False(doc.Result.Finish);
                // "int id" under an api line lacks the in/out prefix.
                Assert.Contains("bag.txt,第2行", doc.Result.Msg);

                //循环继承
                folder.WriteDoc("bag.txt", "class a : b\nclass b : a\nint id\n");
                doc = new ProtocolDoc(dir, null, false);
                Assert.False(doc.Result.Finish);
                Assert.Contains("循环继承", doc.Result.Msg);
            }
        }
    }
}
