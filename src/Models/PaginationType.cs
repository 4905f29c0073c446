namespace Models
{
    /// <summary>
    /// The sorts and filters of the filter screen; Pagination.GetPagination turns one into a
    /// pagination. EDUCATION to OTHER are the categories.
    /// </summary>
    public enum PaginationType
    {
        DEFAULT,
        NAME,
        OFFLINE,
        TRENDING,
        VIEWCOUNT,
        PUBLISHDATE,
        EDUCATION,
        TRAVEL,
        FOOD,
        SPORTS,
        GAMING,
        ENTERTAINMENT,
        SHOPPING,
        TECH,
        NEWS,
        VEHICLES,
        OTHER
    }
}
