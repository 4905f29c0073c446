using System;
using System.Collections;

namespace Models
{
    /// <summary>
    /// Server list of the public scenarios of the user's organisation, page by page.
    /// </summary>
    [Serializable]
    public class PublicScenarioData : ScrollData
    {
        public override IEnumerator LoadScenarios(Action method = null)
        {
            return LoadPage(api => api.GetPublicScenarios(pagination), method);
        }
    }
}
