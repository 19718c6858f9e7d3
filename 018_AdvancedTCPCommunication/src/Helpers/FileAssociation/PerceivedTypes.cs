namespace Helpers.FileAssociation
{
    /// <summary>
    /// Sequential values, not flags; an uninitialized field reads as None.
    /// </summary>
    public enum PerceivedTypes
    {
        None = 0,
        Image = 1,
        Text = 2,
        Audio = 3,
        Video = 4,
        Compressed = 5,
        System = 6
    }
}
