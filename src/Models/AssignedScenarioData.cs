using System;
using System.Collections;

namespace Models
{
    /// <summary>
    /// Server list of the scenarios assigned to the user, page by page.
    /// </summary>
    [Serializable]
    public class AssignedScenarioData : ScrollData
    {
        public override IEnumerator LoadScenarios(Action method = null)
        {
            return LoadPage(api => api.GetAssignedScenarios(pagination), method);
        }
    }
}
