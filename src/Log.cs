/*
 * Appends a line stamped with the local time to a per-day file, named Err plus yyyyMMdd, in a Log
 * folder beside the executable, creating the folder when needed. Any exception, such as an
 * unwritable folder, is swallowed, so logging never fails the caller.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace PelteLin
{

    public class Log
    {
        public static void Write(string strLog)
        {
            try
            {
                string path = Application.StartupPath + "\\Log";
                string filename = "Err" + DateTime.Now.ToString("yyyyMMdd") + ".log";
                filename = path + "\\" + filename;  //获取日志详细路径

                if (!Directory.Exists(path))        //不存在该文件夹就新建一个
                    Directory.CreateDirectory(path);

                FileStream fs;
                if (File.Exists(filename))        //判断该文件是否存在
                    fs = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.Write);
                else
                    fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Write);

                StreamWriter sr = new StreamWriter(fs);
                sr.WriteLine("[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]: " + strLog);
                sr.Close();
                fs.Close();
            }
            catch
            {
            }
        }
    }//end Log

}
