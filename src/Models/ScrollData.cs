using System;
using System.Collections;
using System.Collections.Generic;
using Proyecto26;
using RSG;
using Services;

namespace Models
{
    /// <summary>
    /// One scenario list of the scenarios screen: the scenarios loaded so far and where the
    /// paging stands. LocalScenariosControl stores the last one shown, so every field must be
    /// serialisable; the token is never kept here.
    /// </summary>
    [Serializable]
    public abstract class ScrollData
    {
        public List<Scenario> Scenarios = new List<Scenario>();
        public Pagination pagination = Pagination.GetPagination(PaginationType.DEFAULT);
        public ListType listType;

        /// <summary>The pagination whose next page is on its way, if any.</summary>
        [NonSerialized]
        private Pagination loadingPage;

        /// <summary>
        /// Loads the next page, appends it to Scenarios, then calls method.
        /// </summary>
        public virtual IEnumerator LoadScenarios(Action method = null)
        {
            method?.Invoke();
            yield break;
        }

        /// <summary>
        /// Fetches the page that pagination points at with a client built from the current
        /// user's token, appends it and moves pagination on, then calls method (after a failure
        /// too, so the screen stops waiting). A second call while that page is on its way does
        /// nothing; an answer that arrives after the pagination was replaced (a new sort, filter
        /// or search) is dropped.
        /// </summary>
        protected IEnumerator LoadPage(Func<ResourceService, IPromise<ResponseHelper>> request, Action method)
        {
            Pagination requested = pagination;
            if (loadingPage == requested)
            {
                yield break;
            }
            loadingPage = requested;
            bool done = false;
            ResourceService api = new ResourceService(UserControl.control.user.token);
            request(api).Then(response =>
            {
                if (pagination == requested)
                {
                    Scenarios.AddRange(api.LoadPageFromResponse(response, requested));
                }
                Finish(requested);
                done = true;
            }, error =>
            {
                api.ParseError(error as RequestException);
                Finish(requested);
                done = true;
            });
            while (!done)
            {
                yield return null;
            }
            if (pagination == requested)
            {
                method?.Invoke();
            }
        }

        private void Finish(Pagination requested)
        {
            if (loadingPage == requested)
            {
                loadingPage = null;
            }
        }
    }
}
