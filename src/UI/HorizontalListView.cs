using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The scenario carousel. Each scenario becomes one item cloned from itemPrefab under content,
    /// laid out left to right, itemWidth + spacing apart. Scrolling moves content sideways.
    /// </summary>
    public class HorizontalListView : MonoBehaviour
    {
        public RectTransform content;
        public GameObject itemPrefab;
        public float itemWidth = 300f;
        public float spacing = 20f;

        /// <summary>
        /// The scenarios shown, in item order. It is the list's own copy, so Count says how many
        /// items exist.
        /// </summary>
        public List<Scenario> Data { get; private set; } = new List<Scenario>();

        private readonly List<ClientViewsHolder> items = new List<ClientViewsHolder>();
        private Coroutine scrolling;
        private int currentIndex;

        /// <summary>
        /// Receives the whole list loaded so far and adds only the scenarios past the ones already
        /// shown. For example, with 10 shown and 15 given, items 10 to 14 are added.
        /// </summary>
        public void AddScenarios(List<Scenario> scenarios)
        {
            for (int i = Data.Count; i < scenarios.Count; i++)
            {
                GameObject item = Instantiate(itemPrefab, content);
                item.name = itemPrefab.name + " " + i;
                // Active before binding: the item's OnItemEvent starts the thumbnail coroutine.
                item.SetActive(true);
                item.transform.localPosition = new Vector3(i * (itemWidth + spacing), 0, 0);

                ClientViewsHolder holder = new ClientViewsHolder();
                holder.root = item.GetComponent<RectTransform>();
                holder.ItemIndex = i;
                holder.CollectViews();
                holder.UpdateViews(scenarios[i]);

                Data.Add(scenarios[i]);
                items.Add(holder);
            }
        }

        /// <summary>
        /// Scrolls so that the item at itemIndex sits at normalizedOffset of the view width (0 is
        /// the left edge), aligned by normalizedPivot of the item width. The index is clamped to
        /// the items that exist.
        /// </summary>
        public void SmoothScrollTo(int itemIndex, float duration, float normalizedOffset, float normalizedPivot)
        {
            if (scrolling != null)
            {
                StopCoroutine(scrolling);
                scrolling = null;
            }
            currentIndex = Mathf.Clamp(itemIndex, 0, Mathf.Max(0, Data.Count - 1));
            RectTransform view = GetComponent<RectTransform>();
            float viewWidth = view != null ? view.rect.width : 0f;
            float targetX = -currentIndex * (itemWidth + spacing) + normalizedOffset * viewWidth - normalizedPivot * itemWidth;
            if (!gameObject.activeInHierarchy || duration <= 0f)
            {
                SetContentX(targetX);
                return;
            }
            scrolling = StartCoroutine(ScrollRoutine(targetX, duration));
        }

        /// <summary>
        /// Goes back to the first item at once, dropping any scroll in progress.
        /// </summary>
        public void ResetPagination()
        {
            if (scrolling != null)
            {
                StopCoroutine(scrolling);
                scrolling = null;
            }
            currentIndex = 0;
            SetContentX(0f);
        }

        /// <summary>
        /// Destroys every item and empties Data, so the next AddScenarios starts from the first
        /// scenario.
        /// </summary>
        public void RemoveAll()
        {
            foreach (ClientViewsHolder holder in items)
            {
                if (holder.root != null)
                {
                    Destroy(holder.root.gameObject);
                }
            }
            items.Clear();
            Data.Clear();
        }

        private IEnumerator ScrollRoutine(float targetX, float duration)
        {
            float startX = content.localPosition.x;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                yield return null;
                elapsed += Time.deltaTime;
                SetContentX(Mathf.Lerp(startX, targetX, elapsed / duration));
            }
            SetContentX(targetX);
            scrolling = null;
        }

        private void SetContentX(float x)
        {
            Vector3 position = content.localPosition;
            position.x = x;
            content.localPosition = position;
        }
    }
}
