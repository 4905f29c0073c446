namespace Models
{
    /// <summary>
    /// The scenario lists the scenarios screen can show.
    /// </summary>
    public enum ListType
    {
        DOWNLOADED,
        PUBLIC,
        MYPUBLISHEDSCENARIO,
        MYSCENARIO
    }
}
