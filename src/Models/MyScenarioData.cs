using System;
using System.Collections;

namespace Models
{
    /// <summary>
    /// Server list of the scenarios the user (an author) published, page by page.
    /// </summary>
    [Serializable]
    public class MyScenarioData : ScrollData
    {
        public override IEnumerator LoadScenarios(Action method = null)
        {
            return LoadPage(api => api.GetMyScenarios(pagination), method);
        }
    }
}
