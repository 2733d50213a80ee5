/*
 * Generates the Erlang module router_decode.erl, which turns incoming message binaries into Erlang
 * argument lists. Start shares one Writer across the generators: the header comes first, then
 * either protobuf-backed api clauses or hand-built api, class and value clauses, and the writer is
 * closed last. The field helpers thread the binary through numbered variables _Bin0, _Bin1 and so
 * on. Each decoded field consumes its bytes and hands the remainder to the next field, and
 * WriteValue1 reproduces the variable names that WriteValue2 binds.
 */
using JsonConfig.Item;
using ProtocolAnalyzer.Enum;
using ProtocolAnalyzer.Spec;
using System;
using System.Linq;
namespace ProjectHelper.Generate.Router
{
	//消息路由器－解码器
	class RouterDecode
	{
		/// <summary>
		/// The header must be written before any clause because Erlang needs the -module and
		/// -export attributes ahead of function definitions. The branch here has to agree with the
		/// export test in GenerateHeader.
		/// </summary>
		public static void Start(CodeSetting setting)
		{
			Writer writer = new Writer(setting.AppConfig.RouterCodeDir, "router_decode.erl");
			GenerateHeader(setting, writer);
			// In protobuf mode, decoding is delegated to each module's decode_msg, so the class
			// and value clauses are neither generated nor exported.
			if(setting.AppConfig.ProtoType == JsonConfig.Enum.ProtoType.PROTOBUF)
			{
				GenerateApi2(setting, writer);
			}
			else
			{
				GenerateApi(setting, writer);
				GenerateClass(setting, writer);
				GenerateValue(setting, writer);
			}
			writer.Close();
		}

		//generate--------------------------------------------------------------------------------
		static void GenerateHeader(CodeSetting setting, Writer writer)
		{
			writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
			writer.WriteLine("%% Author : code_tool@mail.example");
			writer.WriteLine("%% Created by : Chen Lei");
			writer.WriteLine("%% Description : 消息反序列化,本文件项目工具生成,无需修改");
			writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
			writer.WriteLine("-module(router_decode).");
			writer.WriteLine();
			writer.WriteLine("-export([api/3]).\t\t\t\t%%-----Api解码");
			// The exports must match what Start generates. Exporting class/4 or value/2 without
			// emitting them would stop the Erlang module from compiling.
			if(setting.AppConfig.ProtoType != JsonConfig.Enum.ProtoType.PROTOBUF)
			{
				writer.WriteLine("-export([class/4]).\t\t\t\t%%-----Class解码");
				writer.WriteLine("-export([value/2]).\t\t\t\t%%-----Value解码");
			}
		}

		//generate--------------------------------------------------------------------------------
		static void GenerateApi(CodeSetting setting, Writer writer)
		{
			writer.WriteLine();
			writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
			writer.WriteLine("%% @doc");
			writer.WriteLine("%% API解码");
			writer.WriteLine("%% @end");
			writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
			// Each api gets one clause. For input fields int a and string b, the body is
			// {Int_a,_Bin1} = value(int,_Bin0), {String_b,_Bin2} = value(string,_Bin1), followed
			// by [Int_a,String_b];.
			foreach(var modPair in setting.ProtoDoc.ModList)
			{
				foreach(var api in modPair.Value.ApiList)
				{
					writer.WriteLine("api(" + modPair.Value.Name + ", " + api.Name + ", _Bin0) ->");
					int num = 0;
					foreach(var data in api.InDataList)
					{
						WriteValue2(data.Value, writer, num);
						num ++;
					}
					// The counter is reused to place commas, so a comma follows every element
					// except the last.
					num = 0;
					// An api with no input fields returns an empty list without reading _Bin0.
					if(api.InDataList.Count == 0)
					{
						writer.WriteLine("[];", 1);
					}
					else
					{
						writer.Write("[", 1);
						foreach(var data in api.InDataList)
						{
							num ++;
							WriteValue1(data.Value, writer);
							if(num < api.InDataList.Count)
							{
								writer.Write(",");
							}
						}
						writer.WriteLine("];");
					}
					writer.WriteLine();
				}
			}
			// Erlang tries clauses in order, so this wildcard clause must stay last. Any
			// module/api pair not generated above exits with nonexistent_api.
			writer.WriteLine("api (_, _, _) -> ");
			writer.WriteLine("exit(nonexistent_api).", 1);
		}

		//generate--------------------------------------------------------------------------------
		static void GenerateApi2(CodeSetting setting, Writer writer)
		{
			writer.WriteLine();
			writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
			writer.WriteLine("%% @doc");
			writer.WriteLine("%% API解码");
			writer.WriteLine("%% @end");
			writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
			foreach(var mapping in setting.ProtoMapping.MappingList)
			{
				// Api is expected in the form module:api. A value without a colon leaves items
				// with one element, and items[1] throws.
				var items = mapping.Api.Split(':');
				writer.WriteLine("api(" + items[0] + ", " + items[1] + ", _Bin0) ->");
				// An empty In means the api takes no input message, so the clause returns []
				// without decoding.
				if(mapping.In != "")
				{
					// The decoded tuple's first element is dropped (for an Erlang record, that
					// element is its name). The remaining fields are returned as a list in
					// declaration order.
					writer.WriteLine("Result = " + items[0] + ":decode_msg(_Bin0," +  mapping.In + "),", 1);
					writer.WriteLine("tuple_to_list(erlang:delete_element(1,Result));", 1);
				}
				else
				{
					writer.WriteLine("[];", 1);
				}
				writer.WriteLine();
			}
			writer.WriteLine("api (_, _, _) -> ");
			writer.WriteLine("exit(nonexistent_api).", 1);
		}

		//generate--------------------------------------------------------------------------------
		static void GenerateClass(CodeSetting setting, Writer writer)
		{
			writer.WriteLine();
			writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
			writer.WriteLine("%% @doc");
			writer.WriteLine("%% Class解码");
			writer.WriteLine("%% @end");
			writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
			// typeof decodes exactly one instance by calling the five-argument class with a count
			// of 1 and then unwrapping the single-element list.
			writer.WriteLine("class (Module, ClassName, Arg, typeof) ->");
			writer.WriteLine("{[Result],_Bin1} = class(Module,ClassName,Arg,1,[]),", 1);
			writer.WriteLine("{Result,_Bin1};", 1);
			// list reads a 16-bit unsigned count before decoding that many instances. For example,
			// Arg starting <<0,3>> decodes three instances from the bytes that follow.
			writer.WriteLine("class (Module, ClassName, Arg, list) ->");
			writer.WriteLine("<<Length:16/unsigned,Arg1/binary>> = Arg,", 1);
			writer.WriteLine("class(Module,ClassName,Arg1,Length,[]).", 1);
			writer.WriteLine();
			// Each class gets two clauses. The zero-count clause must come first, because the
			// Length variable would also match 0; it returns the accumulated list together with
			// the unread binary.
			foreach(var classPair in setting.ProtoDoc.InClassList)
			{
				writer.WriteLine("class (" + classPair.Value.ModName + ", " + classPair.Value.Name + ", _Bin0, 0, Result) -> {Result,_Bin0};");
				writer.WriteLine("class (" + classPair.Value.ModName + ", " + classPair.Value.Name + ", _Bin0, Length, Result) ->");
				// After this loop, index equals the field count, so the recursive call receives
				// the binary left after the last field. With two fields, that is _Bin2.
				int index = 0;
				foreach(var data in classPair.Value.DataList)
				{
					WriteValue2(data.Value, writer, index);
					index ++;
				}
				// New instances are appended to the end of Result, so the list keeps the order
				// they were read from the binary.
				writer.Write("class(" + classPair.Value.ModName + "," + classPair.Value.Name + ",_Bin" + index + ",Length - 1,Result ++ [{", 1);
				index = 0;
				foreach(var data in classPair.Value.DataList)
				{
					index ++;
					WriteValue1(data.Value, writer);
					if(index < classPair.Value.DataList.Count)
					{
						writer.Write(",");
					}
				}
				writer.WriteLine("}]);");
				writer.WriteLine();
			}
			// This wildcard must stay last. It catches module/class pairs that have no generated
			// clauses.
			writer.WriteLine("class (_, _, _, _, _) -> ");
			writer.WriteLine("exit(nonexistent_class).", 1);
		}

		//generate--------------------------------------------------------------------------------
		static void GenerateValue(CodeSetting setting, Writer writer)
		{
			writer.WriteLine();
			writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
			writer.WriteLine("%% @doc");
			writer.WriteLine("%% Value解码");
			writer.WriteLine("%% @end");
			writer.WriteLine("%%--------------------------------------------------------------------------------------------------------------");
			// An enum is read with whichever integer clause EnumSupport selects, so the encoder
			// must use the same width.
			writer.WriteLine("value (enum,Bin0) ->");
			switch(setting.AppConfig.EnumSupport)
			{
				case JsonConfig.Enum.EnumSupport.BYTE:
					writer.WriteLine("value(byte,Bin0);", 1);
					break;
				case JsonConfig.Enum.EnumSupport.SBYTE:
					writer.WriteLine("value(sbyte,Bin0);", 1);
					break;
				case JsonConfig.Enum.EnumSupport.SHORT:
					writer.WriteLine("value(short,Bin0);", 1);
					break;
				case JsonConfig.Enum.EnumSupport.USHORT:
					writer.WriteLine("value(ushort,Bin0);", 1);
					break;
				case JsonConfig.Enum.EnumSupport.INT:
					writer.WriteLine("value(int,Bin0);", 1);
					break;
			}
			writer.WriteLine();
			// A bool occupies one byte, and any nonzero value decodes as true.
			writer.WriteLine("value (bool, Bin0) ->");
			writer.WriteLine("<<Arg:8/unsigned,Bin1/binary>> = Bin0,", 1);
			writer.WriteLine("{Arg > 0,Bin1};", 1);
			writer.WriteLine();
			writer.WriteLine("value (byte, Bin0) ->");
			writer.WriteLine("<<Arg:8/unsigned,Bin1/binary>> = Bin0,", 1);
			writer.WriteLine("{Arg,Bin1};", 1);
			writer.WriteLine();
			writer.WriteLine("value (sbyte, Bin0) ->");
			writer.WriteLine("<<Arg:8/signed,Bin1/binary>> = Bin0,", 1);
			writer.WriteLine("{Arg,Bin1};", 1);
			writer.WriteLine();
			// Multi-byte integers use Erlang's default big-endian bit syntax. For example, <<1,0>>
			// read as short gives 256.
			writer.WriteLine("value (short, Bin0) ->");
			writer.WriteLine("<<Arg:16/signed,Bin1/binary>> = Bin0,", 1);
			writer.WriteLine("{Arg,Bin1};", 1);
			writer.WriteLine();
			writer.WriteLine("value (ushort, Bin0) ->");
			writer.WriteLine("<<Arg:16/unsigned,Bin1/binary>> = Bin0,", 1);
			writer.WriteLine("{Arg,Bin1};", 1);
			writer.WriteLine();
			writer.WriteLine("value (int, Bin0) ->");
			writer.WriteLine("<<Arg:32/signed,Bin1/binary>> = Bin0,", 1);
			writer.WriteLine("{Arg,Bin1};", 1);
			writer.WriteLine();
			writer.WriteLine("value (uint, Bin0) ->");
			writer.WriteLine("<<Arg:32/unsigned,Bin1/binary>> = Bin0,", 1);
			writer.WriteLine("{Arg,Bin1};", 1);
			writer.WriteLine();
			writer.WriteLine("value (long, Bin0) ->");
			// Without 64-bit support, long and ulong travel as decimal text with an 8-bit length
			// prefix. For example, <<3,"123",Rest>> decodes to {123,Rest}.
			if(setting.AppConfig.IsSupportLong)
			{
				writer.WriteLine("<<Arg:64/signed,Bin1/binary>> = Bin0,", 1);
				writer.WriteLine("{Arg,Bin1};", 1);
			}
			else
			{
				writer.WriteLine("{Str,Bin1} = value(string,8,Bin0),", 1);
				writer.WriteLine("{list_to_integer(Str),Bin1};", 1);
			}
			writer.WriteLine();
			writer.WriteLine("value (ulong, Bin0) ->");
			if(setting.AppConfig.IsSupportLong)
			{
				writer.WriteLine("<<Arg:64/unsigned,Bin1/binary>> = Bin0,", 1);
				writer.WriteLine("{Arg,Bin1};", 1);
			}
			else
			{
				writer.WriteLine("{Str,Bin1} = value(string,8,Bin0),", 1);
				writer.WriteLine("{list_to_integer(Str),Bin1};", 1);
			}
			writer.WriteLine();
			// float and double are always sent as text with an 8-bit length. list_to_float only
			// accepts float syntax such as "1.5"; "1" raises badarg.
			writer.WriteLine("value (float, Bin0) ->");
			writer.WriteLine("{Str,Bin1} = value(string,8,Bin0),", 1);
			writer.WriteLine("{list_to_float(Str),Bin1};", 1);
			writer.WriteLine();
			writer.WriteLine("value (double, Bin0) ->");
			writer.WriteLine("{Str,Bin1} = value(string,8,Bin0),", 1);
			writer.WriteLine("{list_to_float(Str),Bin1};", 1);
			writer.WriteLine();
			// A plain string uses a 16-bit length prefix.
			writer.WriteLine("value (string, Bin0) ->");
			writer.WriteLine("value(string,16,Bin0).", 1);
			writer.WriteLine();
			// Bit is the width of the length prefix, and ArgLen bytes of text follow it. With Bit
			// 16, <<0,2,"hi",Rest>> gives {"hi",Rest}. This three-argument form is only called
			// from within the module.
			writer.WriteLine("value (string, Bit, Bin0) ->");
			writer.WriteLine("<<ArgLen:Bit/unsigned,ArgStr:ArgLen/binary,Bin1/binary>> = Bin0,", 1);
			writer.WriteLine("Arg = binary_to_list(ArgStr),", 1);
			writer.WriteLine("{Arg,Bin1}.", 1);
		}

		//help--------------------------------------------------------------------------------
		static void WriteValue1(ProtocolData data, Writer writer)
		{
			// Writes the Erlang variable name for a field: a capitalized type prefix plus the
			// field name. The capital letter is what makes it a variable in Erlang. The names must
			// match those WriteValue2 binds, and a type with no case writes nothing.
			switch(data.Type)
			{
				case ProtoKeywordType.ENUM:
					{
						writer.Write("Enum_" + data.Name);
						break;
					}
				case ProtoKeywordType.BOOL:
					{
						writer.Write("Bool_" + data.Name);
						break;
					}
				case ProtoKeywordType.BYTE:
					{
						writer.Write("Byte_" + data.Name);
						break;
					}
				case ProtoKeywordType.SBYTE:
					{
						writer.Write("Sbyte_" + data.Name);
						break;
					}
				case ProtoKeywordType.SHORT:
					{
						writer.Write("Short_" + data.Name);
						break;
					}
				case ProtoKeywordType.USHORT:
					{
						writer.Write("Ushort_" + data.Name);
						break;
					}
				case ProtoKeywordType.INT:
					{
						writer.Write("Int_" + data.Name);
						break;
					}
				case ProtoKeywordType.UINT:
					{
						writer.Write("Uint_" + data.Name);
						break;
					}
				case ProtoKeywordType.LONG:
					{
						writer.Write("Long_" + data.Name);
						break;
					}
				case ProtoKeywordType.ULONG:
					{
						writer.Write("Ulong_" + data.Name);
						break;
					}
				case ProtoKeywordType.FLOAT:
					{
						writer.Write("Float_" + data.Name);
						break;
					}
				case ProtoKeywordType.DOUBLE:
					{
						writer.Write("Double_" + data.Name);
						break;
					}
				case ProtoKeywordType.STRING:
					{
						writer.Write("String_" + data.Name);
						break;
					}
				case ProtoKeywordType.TYPEOF:
					{
						writer.Write("TypeOf_" + data.Name);
						break;
					}
				case ProtoKeywordType.LIST:
					{
						writer.Write("List_" + data.Name);
						break;
					}
			}
		}

		//help--------------------------------------------------------------------------------
		static void WriteValue2(ProtocolData data, Writer writer, int index)
		{
			// Writes one match line that reads from _Bin<index> and binds _Bin<index+1>. For a
			// short field hp at index 1, this produces {Short_hp,_Bin2} = value(short,_Bin1),.
			switch(data.Type)
			{
				case ProtoKeywordType.ENUM:
					{
						writer.WriteLine("{Enum_" + data.Name + ",_Bin" + (index + 1) + "} = value(enum,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.BOOL:
					{
						writer.WriteLine("{Bool_" + data.Name + ",_Bin" + (index + 1) + "} = value(bool,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.BYTE:
					{
						writer.WriteLine("{Byte_" + data.Name + ",_Bin" + (index + 1) + "} = value(byte,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.SBYTE:
					{
						writer.WriteLine("{Sbyte_" + data.Name + ",_Bin" + (index + 1) + "} = value(sbyte,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.SHORT:
					{
						writer.WriteLine("{Short_" + data.Name + ",_Bin" + (index + 1) + "} = value(short,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.USHORT:
					{
						writer.WriteLine("{Ushort_" + data.Name + ",_Bin" + (index + 1) + "} = value(ushort,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.INT:
					{
						writer.WriteLine("{Int_" + data.Name + ",_Bin" + (index + 1) + "} = value(int,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.UINT:
					{
						writer.WriteLine("{Uint_" + data.Name + ",_Bin" + (index + 1) + "} = value(uint,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.LONG:
					{
						writer.WriteLine("{Long_" + data.Name + ",_Bin" + (index + 1) + "} = value(long,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.ULONG:
					{
						writer.WriteLine("{Ulong_" + data.Name + ",_Bin" + (index + 1) + "} = value(ulong,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.FLOAT:
					{
						writer.WriteLine("{Float_" + data.Name + ",_Bin" + (index + 1) + "} = value(float,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.DOUBLE:
					{
						writer.WriteLine("{Double_" + data.Name + ",_Bin" + (index + 1) + "} = value(double,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.STRING:
					{
						writer.WriteLine("{String_" + data.Name + ",_Bin" + (index + 1) + "} = value(string,_Bin" + index + "),", 1);
						break;
					}
				case ProtoKeywordType.TYPEOF:
					{
						// Nested class fields call class with the referenced module and class
						// names. typeof reads a single instance, while list reads a count-prefixed
						// sequence.
						writer.WriteLine("{TypeOf_" + data.Name + ",_Bin" + (index + 1) + "} = class(" + data.PModName + ","
							+ data.PClassName + ",_Bin" + index + ",typeof),", 1);
						break;
					}
				case ProtoKeywordType.LIST:
					{
						writer.WriteLine("{List_" + data.Name + ",_Bin" + (index + 1) + "} = class(" + data.PModName + ","
							+ data.PClassName + ",_Bin" + index + ",list),", 1);
						break;
					}
			}
		}
	}
}
