/*
 * Drives the 7z.exe unpacked next to the application to pack and unpack archives, running it
 * hidden with redirected output. Compress and DeCompress repeat their command `time` times for
 * nested archives, and CompressDirectory packs one folder in a chosen format. All three go through
 * RunProcess, which turns progress lines into ProgressEvent, forwards stderr to ErrorEvent and
 * judges success from the output and exit code. KillProcess stops only 7z processes started from
 * that same executable, while Completeness and ExecuteCmd instead run a 7z.exe from an x86_7z
 * subfolder through cmd.exe.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Install.Utilites.ZIP
{
    public class ZIP_7z
    {
        /// <summary>
        /// 7Z
        /// </summary>
        public const string Format_7Z = "-t7z";
        /// <summary>
        /// GZIP
        /// </summary>
        public const string Format_GZIP = "-tgzip";
        /// <summary>
        /// Zip
        /// </summary>
        public const string Format_ZIP = "-tzip";
        /// <summary>
        /// BZIP2
        /// </summary>
        public const string Format_BZIP2 = "-tbzip2 ";
        /// <summary>
        /// TAR
        /// </summary>
        public const string Format_TAR = "-ttar";
        /// <summary>
        /// ISO
        /// </summary>
        public const string Format_ISO = "-tiso";
        /// <summary>
        /// udf
        /// </summary>
        public const string Format_UDF = "-tudf";

        /// <summary>
        /// Carries percent values parsed from 7z's -bsp1 progress lines; it is raised on the
        /// output-reading thread, not the UI thread.
        /// </summary>
        public event Action<double> ProgressEvent;
        /// <summary>
        /// Carries each stderr line, including the null that arrives when the stream closes.
        /// </summary>
        public event Action<string> ErrorEvent;


        /// <summary>
        /// 压缩文件夹(单次压缩文件为：7Z格式)
        /// </summary>
        /// <param name="filePath">被压文件</param>
        /// <param name="tagDirPath">压缩存放目录</param>
        /// <returns></returns>
        /// 
        public bool Compress(string filePath, string tagDirPath, int time)
        {
            #region 参数
            // Packs the contents of folder filePath (the "\*" wildcard) into archive tagDirPath.
            // An existing file at tagDirPath is deleted first, so 7z's add command does not add to
            // an old archive. Passes before the last run the same add command; only the last pass
            // checks the source folder, kills running copies of this 7z and reports success if the
            // archive exists. A time of 0 skips the loop and returns false.
            bool Result = false;

            if (new FileInfo(tagDirPath).Exists)
                new FileInfo(tagDirPath).Delete();
            //Zip压缩递归次数
            for (int i = 0; i < time; i++)
            {
                //最后一次压缩按指定的参数压缩
                if (i != time - 1)
                {
                    string zipCommand = string.Format("a \"{0}\" \"{1}\\*\" -bsp1", tagDirPath, filePath);
                    if (!RunProcess(zipCommand))
                    {
                        Result = false;
                        break;
                    }
                    System.Threading.Thread.Sleep(500);
                    continue;
                }
                else
                {
                    if (Directory.Exists(filePath))
                    {
                        #region 压缩过程
                        KillProcess();

                        string zipCommand = string.Format("a \"{0}\" \"{1}\\*\" -bsp1", tagDirPath, filePath);
                        if (!RunProcess(zipCommand))
                        {
                            Result = false;
                            break;
                        }
                        //等待进行完成操作
                        System.Threading.Thread.Sleep(500);
                        //如果有压缩包生成，说明压缩正确
                        if (new FileInfo(tagDirPath).Exists)
                            Result = true;
                        #endregion
                    }
                    else
                    {
                        #region 压缩文件不存在
                        Trace.TraceInformation($"Compress File Not Exsit.");
                        Result = false;
                        #endregion
                    }
                }
            }
            return Result;
            #endregion
        }
        /// <summary>
        /// 解压缩文件(单次压缩文件为：7Z格式)
        /// </summary>
        /// <param name="filePath">被压文件</param>
        /// <param name="tagDirPath">压缩存放目录</param>
        /// <returns></returns>
        /// 
        public bool DeCompress(string filePath, string tagDirPath, int time)
        {
            #region 参数
            // Extracts filePath into tagDirPath with full paths. When time is above 1, each
            // earlier pass extracts and then points filePath at the inner archive, named like the
            // outer one minus its last extension: with time 2, "pkg.tar.gz" is extracted, then
            // tagDirPath\pkg.tar. Only the last pass checks that the file exists, and a time of 0
            // returns false.
            bool Result = false;
            LogMessage.Write($"extract \"{filePath}\" to \"{tagDirPath}\"");
            for (int i = 0; i < time; i++)
            {
                if (i != time - 1)
                {
                    string zipCommand = string.Format("x \"{0}\" -o\"{1}\" -r -bsp1", filePath, tagDirPath);
                    if (!RunProcess(zipCommand))
                    {
                        Result = false;
                        break;
                    }

                    filePath = Path.Combine(tagDirPath, Path.GetFileNameWithoutExtension(filePath));
                    System.Threading.Thread.Sleep(500);
                    continue;
                }
                else
                {
                    if (File.Exists(filePath))
                    {
                        #region 解压缩
                        KillProcess();


                        string zipCommand = string.Format("x \"{0}\" -o\"{1}\" -r -bsp1", filePath, tagDirPath);
                        if (!RunProcess(zipCommand))
                        {
                            Result = false;
                            break;
                        }

                        // After a successful run, success means the target holds at least one file
                        // or subdirectory; entries that were there before extraction count too.
                        System.Threading.Thread.Sleep(500);
                        DirectoryInfo dirinfo = new DirectoryInfo(tagDirPath);
                        if ((dirinfo.GetFiles().Length + dirinfo.GetDirectories().Length) == 0)
                        {
                            Trace.TraceInformation($"DeCompress File Failed.");
                            Result = false;
                        }
                        else
                        {
                            Trace.TraceInformation($"DeCompress File Success.");
                            Result = true;
                        }
                        #endregion
                    }
                    else
                    {
                        #region 解压文件不存在
                        Trace.TraceInformation($"DeCompress File Not Exsit.");
                        Result = false;
                        #endregion
                    }
                }
            }
            return Result;
            #endregion
        }

        /// <summary>
        /// 压缩文件夹
        /// </summary>
        /// <param name="strInDirectoryPath"></param>
        /// <param name="strOutFilePath"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public bool CompressDirectory(string strInDirectoryPath, string strOutFilePath, string format)
        {
            // Packs strInDirectoryPath recursively into strOutFilePath using the type switch in
            // format, such as Format_ZIP; success needs both a good 7z run and the output file
            // existing afterwards.
            bool Result = false;
            string prameters = string.Format(" a \"{0}\" \"{1}\"  -r {2}", strOutFilePath, strInDirectoryPath, format);
            if (RunProcess(prameters))
            {
                if (File.Exists(strOutFilePath))
                {
                    Result = true;
                }
                else
                {
                    Result = false;
                }
            }
            else
            {
                Result = false;
            }
            return Result;
        }


        /// <summary>
        /// 带有进度条信息的压缩方法
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        private bool RunProcess(string arguments)
        {
            // Runs 7z.exe from the application base directory with the given arguments and waits
            // for it to exit; returns false at once if that executable is missing, and false if
            // starting or waiting throws.
            bool Result = false;
            var _7zName = "7z.exe";
            string CMDPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, _7zName);
            if (!File.Exists(CMDPath))
            {
                LogMessage.Write($"{_7zName} is not exsists");
                return Result;
            }

            Process p = new Process();
            ProcessStartInfo start = new ProcessStartInfo();
            start.FileName = CMDPath;
            start.Arguments = arguments;

            Trace.TraceInformation($"{CMDPath} {arguments}");
            start.UseShellExecute = false;

            start.WindowStyle = ProcessWindowStyle.Hidden;
            start.CreateNoWindow = true;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            p.StartInfo = start;
            bool isOk = false;
            try
            {
                // Output lines arrive asynchronously; each one is logged and checked for progress,
                // an overwrite prompt and the success line.
                p.OutputDataReceived += (s, e) =>
                {
                    Trace.TraceInformation(e.Data ?? "");
                    if (!string.IsNullOrEmpty(e.Data))
                    {
                        LogMessage.Write($"extract msg: {e.Data}");
                    }
                    // Example: the line "45% 3 - file" splits at '%' to "45", which parses to 45.0
                    // and is raised; lines without a leading number fail TryParse and are skipped.
                    if (!string.IsNullOrEmpty(e.Data) && e.Data.Contains("%")
                        && double.TryParse(e.Data.Split('%')[0], out double progress))
                    {
                        ProgressEvent?.Invoke(progress);
                    }

                    // Stops 7z when it asks whether to replace an existing file, so the run ends
                    // instead of waiting for an answer; isOk stays false here.
                    if (e.Data != null && e.Data.Contains($"Would you like to replace the existing file"))
                    {
                        KillProcess();
                    }

                    // Once 7z reports full success it is killed without waiting for its own exit,
                    // and isOk marks the run as good.
                    if (e.Data != null && e.Data.Contains($"Everything is Ok"))
                    {
                        isOk = true;
                        KillProcess();
                    }
                };
                p.ErrorDataReceived += (s, e) =>
                {
                    if (!string.IsNullOrEmpty(e.Data))
                    {
                        LogMessage.Write($"extract error msg: {e.Data}");
                    }
                    ErrorEvent?.Invoke(e.Data);
                };
                p.Start();
                // Both asynchronous reads must run after Start so that neither redirected pipe
                // fills up and stalls 7z.
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                // The parameterless WaitForExit also waits for the async output handlers to
                // finish, so isOk is settled before it is read.
                p.WaitForExit();
                // A 7z killed after "Everything is Ok" has finished; any other exit is a failure.
                Result = isOk || p.ExitCode == 0;
            }
            catch (Exception e)
            {
                LogMessage.Write($"extract failed: {e.Message}");
                Trace.TraceError("Decompress error:" + e.Message);
                Result = false;
            }
            finally
            {
                // Close releases the Process resources whether the run succeeded or threw.
                p.Close();
            }
            return Result;
        }

        /// <summary>
        /// Called before the final Compress or DeCompress run and from RunProcess's output handler;
        /// any error, such as being denied access to another process's module, ends the method
        /// silently.
        /// </summary>
        public void KillProcess()
        {
            try
            {
                string CMDPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "7z.exe");
                var process7z = Process.GetProcessesByName("7z");
                if (process7z != null && process7z.Count() > 0)
                {
                    foreach (Process process in process7z)
                    {
                        // Only the installer's own 7z.exe; another program's 7z is left running.
                        if (string.Equals(process.MainModule.FileName, CMDPath, StringComparison.OrdinalIgnoreCase))
                            process.Kill();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 判断指定的压缩文件是否是完整的木有被修改
        /// </summary>
        /// <param name="archivePath"></param>
        /// <returns></returns>
        public bool Completeness(string archivePath)
        {
            // Tests archivePath with 7z's t command, using the 7z.exe in the x86_7z subfolder, and
            // reports it intact only if the output contains "Everything is Ok".
            var _7zName = "7z.exe";
            string CMDPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "x86_7z", _7zName);
            return ExecuteCmd("\"" + CMDPath + "\" t \"" + archivePath + "\"  test").Contains("Everything is Ok");
        }

        /// <summary>
        /// 执行指定指令
        /// </summary>
        /// <param name="cmd">指令，无需cmd关键字</param>
        public string ExecuteCmd(string cmd)
        {
            // Feeds cmd to cmd.exe through standard input with "&exit" appended, so the shell
            // quits after the command, and returns everything it wrote to standard output.
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            p.StandardInput.WriteLine(cmd + "&exit");
            p.StandardInput.AutoFlush = true;
            var outputWorker = p.StandardOutput.ReadToEnd();
            Trace.TraceInformation($"7z Completeness : {outputWorker}");
            var errorOut = p.StandardError.ReadToEnd();
            Trace.TraceInformation($"7z error : {errorOut}");
            p.WaitForExit();
            p.Close();
            return outputWorker;
        }
    }
}
