/*
 * Console entry point for the project tool. It checks the current time reported by a web server
 * against a fixed cutoff, loads the project config, and allows a single running instance. It then
 * runs a text menu that launches server and/or client code generation. The menu re-displays itself
 * after each run until q is entered. Any error from config loading or generation is printed before
 * the program waits for a key and ends.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using JsonConfig;
using JsonConfig.Enum;


namespace ProjectHelper
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // If the time lookup fails, GetNetDateTime returns an empty string,
                // Convert.ToDateTime throws, and the outer catch ends the program without any
                // message; the same happens when the reported time is past the cutoff.
                DateTime dt = Convert.ToDateTime(GetNetDateTime());
                DateTime EndTime = new DateTime(2019,6,1); //可使用时间
                if(dt.CompareTo(EndTime)>0)
                {
                    throw new Exception("invalid");
                }

                try
                {
                    AppConfig appConfig = new AppConfig("项目配置.config");
                    bool createdNew;
                    // The named mutex, keyed on the product name, is created only by the first
                    // instance; GC.KeepAlive holds it until Main ends so a later instance still
                    // sees it.
                    Mutex instance = new Mutex(true, Application.ProductName, out createdNew);
                    if (createdNew)
                    {
                        InitConsole();
                        ShowInfo(appConfig);
                    }
                    else
                    {
                        Application.Exit();
                    }
                    GC.KeepAlive(instance);
                }
                catch(Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine("按任意键结束!!");
                    Console.ReadKey();
                }
            }
            catch
            {
                Application.Exit();
            }
        }

        private static void InitConsole()
        {
            Console.Title = "项目工具";
        }

        private static void ShowInfo(AppConfig appConfig)
        {
            Console.WriteLine("请选择以下操作:"); 
            Console.WriteLine("  1 - 生成全部代码");
            Console.WriteLine("  2 - 生成服务端代码");
            Console.WriteLine("  3 - 生成客户端代码");
            Console.WriteLine("  q - 退出");
            Console.Write("> "); 

            string cmd = Console.ReadLine().Trim();
            switch (cmd)
            {
                case "1":
                    Console.Clear();
                    // Option 1 runs server generation before client generation; an exception from
                    // either skips the rest and lands in the catch in Main.
                    GenerateSrvCode(appConfig);
                    GenerateCliCode(appConfig);
                    Continue(appConfig);
                    break;
                case "2":
                    Console.Clear();
                    GenerateSrvCode(appConfig);
                    Continue(appConfig);
                    break;
                case "3":
                    Console.Clear();
                    GenerateCliCode(appConfig);
                    Continue(appConfig);
                    break;
                case "q":
                    break;
                default:
                    Console.Clear();
                    // Unknown input clears the screen and shows the menu again; this branch and
                    // Continue both call back into ShowInfo, so each action adds one level of
                    // recursion.
                    ShowInfo(appConfig);
                    break;
            }
        }
        /// <summary>
        /// 生成服务端代码
        /// </summary>
        /// <param name="appConfig"></param>
        private static void GenerateSrvCode(AppConfig appConfig)
        {
            Generate.ServerCode.Start(appConfig);
        }

        /// <summary>
        /// 生成客户端代码
        /// </summary>
        /// <param name="appConfig"></param>
        private static void GenerateCliCode(AppConfig appConfig)
        {
            Generate.ClientCode.Start(appConfig);
        }

        private static void Continue(AppConfig appConfig)
        {
            Console.WriteLine("按任意键继续!!");
            Console.ReadKey();
            Console.Clear();
            ShowInfo(appConfig);
        }

        public static string GetNetDateTime()
        {
            System.Net.WebRequest request = null;
            System.Net.WebResponse response = null;
            System.Net.WebHeaderCollection headerCollection = null;
            string datetime = string.Empty;

            try
            {
                request = System.Net.WebRequest.Create("https://www.baidu.com");
                // The request waits at most 3000 ms, and only the Date response header is used.
                request.Timeout = 3000;
                request.Credentials = System.Net.CredentialCache.DefaultCredentials;
                response = request.GetResponse();
                headerCollection = response.Headers;

                foreach (var h in headerCollection.AllKeys)
                {

                    if (h == "Date")
                    {
                        datetime = headerCollection[h];
                    }

                }
                return datetime;
            }
            catch (Exception)
            {
                // Any failure returns whatever was read so far, normally the empty string.
                return datetime;
            }
            finally
            {
                if (request != null)
                {
                    request.Abort();
                }
                if (response != null)
                {
                    response.Close();
                }
                if (headerCollection != null)
                {
                    headerCollection.Clear();
                }
            }
        }
    }
}
