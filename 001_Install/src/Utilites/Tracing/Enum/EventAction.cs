namespace Install.Utilites.Tracing.Enum
{
    /// <summary>
    /// Analytics event action; its name is the GA4 event name. The US_ ones are the uninstaller's.
    /// </summary>
    enum EventAction
    {
        None,
        launch_setup,
        Start_Download,
        Download_Failed,
        Download_Try_Again,
        Download_Close,
        Install_Failed,
        Install_Finished,
        Start_Application,
        Exception,
        Close,
        Cancel_Close,
        US_Launch_App,
        US_Start_Uninstall,
        US_Uninstall_Finished,
        US_Close
    }
}
