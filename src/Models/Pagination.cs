using System;

namespace Models
{
    /// <summary>
    /// Where a server list stands: the next page to fetch, its sort and filter, and what the last
    /// fetched page reported. displayName is the label of the sort, filter or search.
    /// </summary>
    [Serializable]
    public class Pagination
    {
        /// <summary>The next page to fetch, from 0.</summary>
        public int page;
        public bool last;
        public int totalElements;
        public Sort sort;
        public string filter;
        public string displayName;

        /// <summary>
        /// A fresh pagination at page 0. DEFAULT has no sort, no filter and an empty label.
        /// </summary>
        public static Pagination GetPagination(PaginationType type)
        {
            Pagination pagination = new Pagination { page = 0, last = false, displayName = "" };
            switch (type)
            {
                case PaginationType.DEFAULT:
                    break;
                case PaginationType.NAME:
                    pagination.sort = new Sort { property = "name", direction = "asc" };
                    pagination.displayName = "AZ";
                    break;
                case PaginationType.OFFLINE:
                    pagination.displayName = "Offline";
                    break;
                case PaginationType.TRENDING:
                    pagination.sort = new Sort { property = "likedCount", direction = "desc" };
                    pagination.displayName = "Trending";
                    break;
                case PaginationType.VIEWCOUNT:
                    pagination.sort = new Sort { property = "viewCount", direction = "desc" };
                    pagination.displayName = "Most viewed";
                    break;
                case PaginationType.PUBLISHDATE:
                    pagination.sort = new Sort { property = "lastPublish", direction = "desc" };
                    pagination.displayName = "Newest";
                    break;
                default:
                    // A category: EDUCATION filters on "category:Education".
                    string name = type.ToString();
                    string category = name.Substring(0, 1) + name.Substring(1).ToLowerInvariant();
                    pagination.filter = "category:" + category;
                    pagination.displayName = category;
                    break;
            }
            return pagination;
        }
    }
}
