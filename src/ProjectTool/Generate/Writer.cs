/*
 * Wraps a StreamWriter that writes generated source text as UTF-8 without a byte order mark, adds
 * tab indentation, and tracks an approximate length of the current line, which every line-ending
 * call resets to zero.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ProjectHelper.Generate
{
    /// <summary>
    /// 代码写入工具
    /// </summary>
    class Writer : IDisposable
    {
        /// <summary>
        /// StreamWriter
        /// </summary>
        private StreamWriter _WriterStream;
        /// <summary>
        /// 当前行长度
        /// </summary>
        private int _LineLenth;

        public Writer(string path, string file)
        {
            //完整文件文件路径
            string fullPath = Path.GetFullPath(path);
            // The directory is created if missing, and the file is overwritten rather than
            // appended to.
            string fileName = Path.Combine(fullPath, file);

            //创建目录
            Directory.CreateDirectory(fullPath);

            //无BOM文件,避免导入文件时Windows与Linux平台编译不通过情况
            UTF8Encoding utf8WithoutBom = new UTF8Encoding(false);

            //创建StreamWriter
            _WriterStream = new StreamWriter(fileName, false, utf8WithoutBom);
        }

        /// <summary>
        /// 写文本
        /// </summary>
        /// <param name="str"></param>
        public void Write(string str)
        {
            _WriterStream.Write(str);
            _LineLenth += str.Length;
        }

        /// <param name="str"></param>
        /// <param name="space"></param>
        public void Write(string str, int space)
        {
            // A null string writes nothing and leaves the line length unchanged; otherwise each
            // tab is counted as four columns, so Write("ab", 2) adds 10 to LineLength.
            int lineAppLen = (str != null) ? str.Length : 0;
            if (str != null)
            {
                for (int i = 0; i < space; i++)
                {
                    str = "\t" + str;
                }
                _WriterStream.Write(str);
                _LineLenth += (lineAppLen + (space * 4));
            }
        }

        /// <summary>
        /// 写换行文本
        /// </summary>
        public void WriteLine()
        {
            _WriterStream.WriteLine();
            _LineLenth = 0;
        }

        /// <param name="str"></param>
        public void WriteLine(string str)
        {
            _WriterStream.WriteLine(str);
            _LineLenth = 0;
        }

        /// <param name="str"></param>
        /// <param name="space"></param>
        public void WriteLine(string str, int space)
        {
            // A null string writes nothing, not even the line break, and the line length is not
            // reset.
            if (str != null)
            {
                for (int i = 0; i < space; i++)
                {
                    str = "\t" + str;
                }
                _WriterStream.WriteLine(str);
                _LineLenth = 0;
            }
        }

        /// <summary>
        /// 结束行
        /// </summary>
        public void EndLine()
        {
            // Writes the stream's own NewLine, giving the same result as WriteLine() with no
            // argument.
            _WriterStream.Write(_WriterStream.NewLine);
            _LineLenth = 0;
        }

        /// <summary>
        /// 当前行长度
        /// </summary>
        public int LineLength
        {
            get { return _LineLenth; }
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Dispose()  
        { 
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            // Close is what flushes the text to disk; Dispose and the finalizer only suppress
            // finalization and do not touch the stream.
            _WriterStream.Close();
            _WriterStream.Dispose();
            Dispose();
        }

        /// <summary>
        /// 析构
        /// </summary>
        ~Writer()
        {
            Dispose();
        }
    }
}
