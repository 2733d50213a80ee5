/*
 * Checks ServerCode.Start, which writes Erlang router, enum, record and database files, in both
 * protocol-document and protobuf-mapping modes. It also checks the database mapping rules and
 * their error messages. Each test seeds a schema and documents into a TestFolder and reads the
 * generated text back, so the assertions pin down exact output fragments.
 */
using System;
using JsonConfig;
using JsonConfig.Enum;
using ProjectHelper.Generate;
using Xunit;

namespace ProjectTool.Tests
{
    public class ServerCodeTests
    {
        /// <summary>
        /// 数据库规则用到的表
        /// </summary>
        private const string _Tables = @"
CREATE TABLE player_info (player_id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY, name VARCHAR(32) NOT NULL DEFAULT '' COMMENT '名字') COMMENT='玩家';
CREATE TABLE player_item (player_id BIGINT NOT NULL, item_id INT NOT NULL, num INT, PRIMARY KEY (player_id, item_id));
CREATE TABLE player_item_log (id INT, player_id BIGINT);
CREATE TABLE guild_member (player_id BIGINT PRIMARY KEY);
CREATE TABLE global_config (id INT PRIMARY KEY);
CREATE TABLE no_key (a INT);
CREATE TABLE mail (mail_id INT PRIMARY KEY, receiver BIGINT);
CREATE TABLE sign_item (id INT PRIMARY KEY, name VARCHAR(32), val INT, descr VARCHAR(32));
INSERT INTO sign_item VALUES (1, 'sword', 101, '剑'), (2, 'shield', 102, '盾');";

        /// <summary>
        /// The mapping as the generator reads it. ingore marks tables as ignored, and split names a
        /// table with its split column. unsplit lists tables that are not split. sign turns the
        /// rows of a table into macros, using the given key, value, desc, prefix and common
        /// columns.
        /// </summary>
        private const string _Mapping = @"{ ""ingore"": [""global_config""], ""split"": [{""table"": ""mail"", ""column"": ""receiver""}], ""unsplit"": [""player_info""],
  ""sign"": [{""table"": ""sign_item"", ""key"": ""name"", ""value"": ""val"", ""desc"": ""descr"", ""prefix"": ""item"", ""common"": ""物品""}] }";

        [Fact]
        public void ProtocolDocumentMode()
        {
            using (TestFolder folder = new TestFolder())
            {
                folder.WriteDoc("bag.txt", TestFolder.BagDoc);
                folder.WriteDoc("login.txt", TestFolder.LoginDoc);
                folder.Sql("CREATE TABLE player_info (player_id BIGINT PRIMARY KEY, name VARCHAR(32));");
                // Document mode: APIs and classes come from bag.txt and login.txt instead of a
                // mapping file.
                ServerCode.Start(folder.Config("USER_DEFINE"));

                string decode = folder.Read("router/router_decode.erl");
                Assert.Contains("api(login, login, _Bin0) ->", decode);
                // A field whose type is another module's class decodes through class with that
                // class's own module, here bag for weapon.
                Assert.Contains("{TypeOf_hero,_Bin2} = class(login,hero,_Bin1,typeof),", decode);
                Assert.Contains("{TypeOf_weapon,_Bin2} = class(bag,item,_Bin1,typeof),", decode);
                // value/2 is exported in document mode, while the protobuf test expects it to be
                // absent.
                Assert.Contains("-export([value/2]).", decode);
                string encode = folder.Read("router/router_encode.erl");
                Assert.Contains("api (login, heartbeat) ->", encode);
                Assert.Contains("{ListBin_items,ListLen_items} = class(bag,item,List_items,list),", encode);
                Assert.Contains("class(bag, item, Arg) ->", encode);
                Assert.Contains("-export([class/4]).", encode);
                string lib = folder.Read("router/router_lib.erl");
                // mfid maps a module and function to the API id, and mfname maps an id back.
                Assert.Contains("mfid (login, login) -> 1001;", lib);
                Assert.Contains("mfname (2002) -> {bag,clear};", lib);
                Assert.Contains("{_Result,NewState} = api_login:login(_Args1,State),", lib);
                Assert.Contains("-define(E_LOGIN_FAIL,2).", folder.Read("enum/enum.hrl"));
                Assert.Contains("-record(pk_player_info,{player_id}).", folder.Read("hrl/database.hrl"));
                // Columns are numbered from 1, so name, the second column of player_info, is at
                // position 2.
                Assert.Contains("column_str (player_info, 2) -> \"`name`\";", folder.Read("db/database_lib.erl"));
            }
        }

        [Fact]
        public void ProtobufMappingMode()
        {
            using (TestFolder folder = new TestFolder())
            {
                // The second entry has no in or out, so both default to empty strings. The
                // assertions check that this yields no empty decode_msg call and still yields
                // api/2.
                ServerCode.Start(folder.Config("PROTOBUF", "{}", @"[{""id"": 1001, ""api"": ""login:login"", ""in"": ""login_req"", ""out"": ""login_resp""},
                    {""id"": 1002, ""api"": ""login:heartbeat""}]"));

                string decode = folder.Read("router/router_decode.erl");
                Assert.Contains("Result = login:decode_msg(_Bin0,login_req),", decode);
                Assert.Contains("api(login, heartbeat, _Bin0) ->", decode);
                Assert.DoesNotContain("decode_msg(_Bin0,)", decode);
                //没有生成 class/value 函数,也不导出
                Assert.DoesNotContain("-export([class/4]).", decode);
                Assert.DoesNotContain("-export([value/2]).", decode);
                string encode = folder.Read("router/router_encode.erl");
                Assert.DoesNotContain("-export([class/4]).", encode);
                Assert.DoesNotContain("-export([value/2]).", encode);
                Assert.Contains("api (login, login, Arg) ->", encode);
                Assert.Contains("Bin = login:encode_msg(Arg),", encode);
                // With the default API id setting, the id is encoded in 16 bits.
                Assert.Contains("1001:16/unsigned,", encode);
                //没有返回消息的接口也有 api/2
                Assert.Contains("api (login, heartbeat) ->\n\t<<\n\t\t1002:16/unsigned\n\t>>;", encode.Replace("\r\n", "\n"));
                string lib = folder.Read("router/router_lib.erl");
                Assert.Contains("mfname (1002) -> {login, heartbeat};", lib);
                // heartbeat has no request message, so only State is passed.
                Assert.Contains("{_Result,NewState} = api_login:heartbeat(State),", lib);
                Assert.Contains("OutBin = router_encode:api(login,login,_Result),", lib);
            }
        }

        [Fact]
        public void ByteApiIdIsUnsigned()
        {
            using (TestFolder folder = new TestFolder())
            {
                AppConfig config = folder.Config("PROTOBUF", "{}", @"[{""id"": 200, ""api"": ""login:login"", ""in"": ""login_req""}]");
                // 200 does not fit a signed byte, whose maximum is 127, which is why the expected
                // pattern reads it as 8/unsigned.
                config.ApiSupport = ApiSupport.BYTE;
                ServerCode.Start(config);
                string lib = folder.Read("router/router_lib.erl");
                Assert.Contains("request (<<200:8/unsigned,_Args0/binary>>, State) ->", lib);
                Assert.Contains("mfargs (<<Api:8/unsigned,Args0/binary>>) ->", lib);

                // Repeats the check in document mode, which is expected to give the same 8-bit
                // unsigned pattern.
                folder.WriteDoc("login.txt", "api 200 login\n");
                config = folder.Config("USER_DEFINE");
                config.ApiSupport = ApiSupport.BYTE;
                ServerCode.Start(config);
                Assert.Contains("request (<<200:8/unsigned,_Args0/binary>>, State) ->", folder.Read("router/router_lib.erl"));
            }
        }

        [Fact]
        public void DatabaseRules()
        {
            using (TestFolder folder = new TestFolder())
            {
                folder.Sql(_Tables);
                // No protocol document is written here, and the assertions cover only the database
                // output shaped by _Mapping.
                ServerCode.Start(folder.Config("PROTOBUF", _Mapping));
                string lib = folder.Read("db/database_lib.erl");

                //忽略初始化:player_*_log 与 ingore
                Assert.Contains("is_ingore (player_item_log) -> true;", lib);
                //没有主键但保留的表:主键列表与主键记录为空
                Assert.Contains("pk_column_pos_list (player_item_log) -> [];", lib);
                // global_config is ignored because the mapping lists it under ingore.
                Assert.Contains("is_ingore (global_config) -> true;", lib);
                //没有主键的表被去掉
                Assert.DoesNotContain("no_key", lib);
                //split / unsplit / 默认按 player_id 分表
                Assert.Contains("spilit_pos (mail) -> 2;", lib);
                Assert.Contains("spilit_pos (pk_mail) -> notpk;", lib);
                Assert.Contains("spilit_pos (pk_player_item) -> 0;", lib);
                // player_item has a player_id column and no mapping entry, and it is split.
                // player_info is listed under unsplit, and guild_member is expected not to be
                // split either.
                Assert.Contains("has_spilit (player_item) -> true;", lib);
                Assert.DoesNotContain("has_spilit (player_info)", lib);
                Assert.DoesNotContain("has_spilit (guild_member)", lib);
                // player_id, the first column, is player_info's auto-increment column.
                Assert.Contains("increment_column_pos (player_info) -> 1;", lib);
                //sign 表的行成为宏
                string hrl = folder.Read("hrl/database.hrl");
                // A sign row becomes a macro named from the prefix item plus the key sword,
                // uppercased, with the value 101.
                Assert.Contains("-define(ITEM_SWORD,101).", hrl);
                Assert.Contains("%%-----物品 - 盾", hrl);
                // A table kept without a primary key gets an empty key record.
                Assert.Contains("-record(pk_player_item_log,{}).", hrl);
            }
        }

        [Fact]
        public void MappingFaultsThrow()
        {
            using (TestFolder folder = new TestFolder())
            {
                folder.Sql("CREATE TABLE mail (mail_id INT PRIMARY KEY, receiver BIGINT);");
                AppConfig config = folder.Config("PROTOBUF", @"{ ""ingore"": [""nope""] }");
                Exception e = Assert.Throws<Exception>(() => ServerCode.Start(config));
                // Messages are compared exactly, so any change in their wording breaks these
                // checks.
                Assert.Equal("数据库映射配置节点:ingore,表名:nope不存在 !!", e.Message);

                config = folder.Config("PROTOBUF", @"{ ""split"": [{""table"": ""mail"", ""column"": ""receiver""}], ""unsplit"": [""mail""] }");
                e = Assert.Throws<Exception>(() => ServerCode.Start(config));
                // One table listed under both split and unsplit is rejected.
                Assert.Equal("数据库映射配置节点:split,unsplit,表mail冲突 !!", e.Message);
            }
        }
    }
}
