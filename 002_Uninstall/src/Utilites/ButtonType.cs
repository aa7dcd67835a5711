namespace Uninstall.Utilites
{
    /// <summary>
    /// Which button a page shows with a changed image; None shows none.
    /// </summary>
    public enum ButtonType
    {
        None
    }
}
