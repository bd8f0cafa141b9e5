/*
 * Checks a server's version number against the built-in one and, when the server's is higher,
 * opens a web page, starts an updater next to the executable and ends the process. CheckUpdate
 * drives this: GetUrlText fetches the version text, and Execute starts the updater with a download
 * address and the running executable's file name joined by a pipe. A failed fetch or an unparsable
 * reply shows an error and also exits.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Globalization;

namespace MailSend.Update
{
    public class TUpdate
    {
        /// <summary>
        /// Update runs only when the server value is strictly greater: 6.2 triggers it, 6.1 does
        /// not.
        /// </summary>
        public const double Var=6.1;

        public static void CheckUpdate(int AppID, string WebUrl)
        {
            

            string verText = GetUrlText(new Uri("http://www.vendor.example/validate/ver.asp?softid=emailqunfa"), Encoding.Default, 30);
            // Invariant culture makes "6.2" parse the same under any locale; a parsable version
            // not above Var simply returns.
            double ver;if (verText!=null&&verText!=""&&double.TryParse(verText,NumberStyles.Float,CultureInfo.InvariantCulture,out ver)){if(ver > Var)
            {
              MessageBox.Show(string.Format("软件已升级到 {0} 版，点击确定后软件将自动升级到最新版本。",verText));
              // Errors are swallowed so the updater still launches.
              try{System.Diagnostics.Process.Start(WebUrl);}catch{ }
              Execute(Application.StartupPath+"\\update.exe","http://download.downloads.example/yjqf_update.rar|" + Path.GetFileName( Application.ExecutablePath), null);
              Environment.Exit(0);
            }}else{
                MessageBox.Show("不能连接到服务器,请联系管理员", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Environment.Exit(0);
            }
        }
        
        /// <summary>
        /// Returns the body only for "text/" content types; any exception yields null.
        /// </summary>
        private static string GetUrlText(Uri Uri, Encoding Coding, int TimeOut) {
			WebResponse Response = null;
			Stream ResponseStream = null;
			StreamReader StreamReader = null;
		
			try {
				WebRequest request = WebRequest.Create(Uri);
				// TimeOut is in seconds: 30 becomes 30000 ms.
				request.Timeout = TimeOut * 1000;
				Response = request.GetResponse();
				if(!Response.ContentType.ToLower().StartsWith("text/"))
					return null;
				ResponseStream = Response.GetResponseStream();
				StreamReader = new StreamReader(ResponseStream, Coding);
				return StreamReader.ReadToEnd();
			} catch(WebException) {
				return null;
			} catch(IOException) {
				return null;
			} catch {
				return null;
			} finally {
				if(StreamReader != null) StreamReader.Close();
				if(ResponseStream != null) ResponseStream.Close();
				if(Response != null) Response.Close();
			}
		}
        private static void Execute(string cmd, string arg, string confirm)
        {
            try
            {
                //创建进程
                Process myProcess = new Process();

                //设置要启动的进程programname是要执行的.exe文件名

                myProcess.StartInfo.FileName =cmd;

                //添加参数

                myProcess.StartInfo.Arguments=arg;

                //是否使用操作系统shell启动

                myProcess.StartInfo.UseShellExecute =false;

                //接受来自调用程序的输入信息

                myProcess.StartInfo.RedirectStandardInput = true;

                //由调用程序获取输出信息

                myProcess.StartInfo.RedirectStandardOutput = true;

                //重定向标准错误输出

                myProcess.StartInfo.RedirectStandardError = true;

                //不显示程序窗口

                myProcess.StartInfo.CreateNoWindow = true;
                myProcess.Start();
                
                // Close releases the handle without waiting, so the updater outlives
                // Environment.Exit.
                myProcess.Close();

            }

            catch { }
        }
    }
}
