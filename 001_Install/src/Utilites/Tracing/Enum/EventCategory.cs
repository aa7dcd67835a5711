namespace Install.Utilites.Tracing.Enum
{
    /// <summary>
    /// Analytics event category.
    /// </summary>
    enum EventCategory
    {
        Download_Install_Desktop
    }
}
