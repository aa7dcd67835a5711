/*
 * Opens a URL through the shell's default handler, ignoring empty input and swallowing any launch
 * failure.
 */
using System;

namespace Install.Utilites
{
    class URLTool
    {
        public static void OpenUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;

            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception)
            {
            }
        }
    }
}
