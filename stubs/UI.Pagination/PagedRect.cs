// Stand-in for the PagedRect asset (UI.Pagination): plain replacement so the project's code runs outside Unity.
using UnityEngine;
using UnityEngine.Events;

namespace UI.Pagination
{
    /// <summary>The paged view: moving to the next page raises PageChangedEvent(new page, previous page).</summary>
    public class PagedRect : MonoBehaviour
    {
        [System.Serializable]
        public class PageChangedEventType : UnityEvent<Page, Page> { }

        public PageChangedEventType PageChangedEvent = new PageChangedEventType();

        private Page currentPage;

        public void NextPage()
        {
            Page previous = currentPage;
            currentPage = new GameObject("Page").AddComponent<Page>();
            currentPage.transform.SetParent(transform, false);
            PageChangedEvent.Invoke(currentPage, previous);
        }
    }
}
