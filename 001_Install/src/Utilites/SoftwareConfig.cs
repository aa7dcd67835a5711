/*
 * Holds the installer's fixed constants and the settings it reads at startup. A single lazily
 * created instance works out the default install folder. The static properties are filled from
 * command-line arguments by HandleStartupArg, which then passes version and source values to the
 * tracing service and loads a language resource. Version, GAVersion, GASource and Language stay
 * null until HandleStartupArg has run.
 */
using Install.Utilites.Tracing;
using System;
using System.IO;
using System.Windows;

namespace Install.Utilites
{
    internal class SoftwareConfig
    {
        public const string Publisher = "Callerix Inc.";
        public const string Company = "Callerix";
        public const string SoftwareName = "FocuSee";
        public const string StartupExeName = "FocuSee.exe";
        public const string UninstallExeName = "uninstall.exe";


        public const string URLGuide = "https://vendor.example/guide/focusee/";
        public const string URLAbout = "https://vendor.example/focusee";
        public const string URLUpdateInfo = "https://vendor.example/focusee";

        static object _lockInit = new object();
        static SoftwareConfig _instance;

        public static string Version { get; private set; }
        public static string GAVersion { get; private set; }
        public static string GASource { get; private set; }
        public static string Language { get; private set; }

        public string DefaultInstallPath { get; private set; }

        private SoftwareConfig()
        {
            // On a 64-bit OS this picks the 32-bit Program Files folder (ProgramFilesX86);
            // otherwise it uses ProgramFiles. The result is that folder followed by Company and
            // SoftwareName.
            var programFolder = Environment.GetFolderPath(Environment.Is64BitOperatingSystem ? Environment.SpecialFolder.ProgramFilesX86 : Environment.SpecialFolder.ProgramFiles);
            DefaultInstallPath = Path.Combine(programFolder, Company, SoftwareName);
        }

        public static SoftwareConfig Instance
        {
            get
            {
                // This is double-checked locking. The outer check skips the lock once the instance
                // exists, and the inner check stops two threads that both saw null from each
                // building an instance.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new SoftwareConfig();
                        }
                    }
                }
                return _instance;
            }
        }

        public static void HandleStartupArg(StartupEventArgs args)
        {
            // Each argument is matched by prefix, and the rest of it becomes the value; for
            // example, "ver:2.3.1" sets Version to "2.3.1". A repeated prefix overwrites the
            // earlier value, and arguments with no known prefix are ignored.
            foreach (string strItem in args.Args)
            {
                if (strItem.StartsWith("ver:"))
                {
                    Version = strItem.Substring(4, strItem.Length - 4);
                }
                else if (strItem.StartsWith("gv:"))
                {
                    GAVersion = strItem.Substring(3, strItem.Length - 3);
                }
                else if (strItem.StartsWith("gs:"))
                {
                    GASource = strItem.Substring(3, strItem.Length - 3);
                }
                else if (strItem.StartsWith("lan:"))
                {
                    Language = strItem.Substring(4, strItem.Length - 4);
                }
            }
            // These defaults also replace empty values, such as from a bare "ver:".
            if (string.IsNullOrEmpty(Version))
                Version = "1.0.0";
            if (string.IsNullOrEmpty(GAVersion))
                GAVersion = "1.0.0.0";
            if (string.IsNullOrEmpty(GASource))
                GASource = "Official";
            if (string.IsNullOrEmpty(Language))
                Language = "en-US";
            // This runs after the defaults, so tracing never receives a null value.
            TracingService.Instance.SetParameters(Version, GAVersion, GASource);
            var strLan = Language;
            string fileLan = "en";
            // The first substring match in this order wins; for example, "fr-CA" gives "fr".
            // Because the match needs the hyphen, a bare "de" falls back to "en".
            if (strLan.Contains("ar-"))
                fileLan = "ar";
            else if (strLan.Contains("de-"))
                fileLan = "de";
            else if (strLan.Contains("es-"))
                fileLan = "es";
            else if (strLan.Contains("fr-"))
                fileLan = "fr";
            else if (strLan.Contains("ja-"))
                fileLan = "ja";
            else if (strLan.Contains("it-"))
                fileLan = "it";
            else if (strLan.Contains("pt-"))
                fileLan = "pt";
            LanguageTool.Instance.LoadResource(fileLan);
        }

    }
}
