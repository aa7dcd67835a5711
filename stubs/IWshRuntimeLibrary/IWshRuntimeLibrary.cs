// Stand-in for the Windows Script Host object model's interop assembly (IWshRuntimeLibrary), which no
// package serves: the two COM interfaces that InstallTool.CreateShortcut calls, with only the members it
// uses. They are dispatch interfaces, so on Windows the WScript.Shell object answers them by DISPID.
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport, Guid("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WshShell
    {
        [DispId(1002)]
        object CreateShortcut(string PathLink);
    }

    [ComImport, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        [DispId(1000)]
        string Arguments { get; set; }

        [DispId(1001)]
        string Description { get; set; }

        [DispId(1003)]
        string IconLocation { get; set; }

        [DispId(1005)]
        string TargetPath { get; set; }

        [DispId(1006)]
        int WindowStyle { get; set; }

        [DispId(1007)]
        string WorkingDirectory { get; set; }

        [DispId(2001)]
        void Save();
    }
}
