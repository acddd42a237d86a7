namespace dorrono.unity.CircleMenu.MenuItems
{
    /// <summary>
    /// Loading comes first, so a new item does not read as Loaded and still loads its children.
    /// </summary>
    public enum ESubItemsStatus
    {
        Loading,
        Loaded,
        Error
    }
}
