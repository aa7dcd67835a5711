// Stand-in for 7-Zip's command line (7z.exe), which no package serves. It does the one command that
// ZIP_7z.DeCompress runs, `x "<archive>" -o"<folder>" -r -bsp1`: it extracts every entry of a 7z
// archive with its folders through SharpCompress, prints an `N%` line after each file and
// `Everything is Ok` at the end, and exits non-zero with an error line when it cannot.
using System;
using System.IO;
using System.Linq;
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;

namespace SevenZip
{
    static class Program
    {
        static int Main(string[] args)
        {
            string output = args.FirstOrDefault(a => a.StartsWith("-o"));
            if (args.Length < 3 || args[0] != "x" || output == null)
            {
                Console.Error.WriteLine("ERROR: only x <archive> -o<folder> is supported");
                return 7;
            }
            try
            {
                using (var archive = SevenZipArchive.Open(args[1]))
                {
                    var files = archive.Entries.Where(entry => !entry.IsDirectory).ToList();
                    int done = 0;
                    archive.EntryExtractionEnd += (sender, e) =>
                    {
                        if (!e.Item.IsDirectory)
                            Console.WriteLine($"{++done * 100 / files.Count}%");
                    };
                    archive.WriteToDirectory(output.Substring(2), new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                }
                Console.WriteLine("Everything is Ok");
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ERROR: " + e.Message);
                return 2;
            }
        }
    }
}
