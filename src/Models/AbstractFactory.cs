using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// Makes the empty list of a kind, at the first page with no sort or filter.
    /// </summary>
    public static class AbstractFactory
    {
        /// <summary>
        /// localScenarios is used only by DOWNLOADED, which shows the local list as one page.
        /// </summary>
        public static ScrollData GetFactory(ListType type, List<Scenario> localScenarios)
        {
            ScrollData data;
            switch (type)
            {
                case ListType.PUBLIC:
                    data = new PublicScenarioData();
                    break;
                case ListType.MYSCENARIO:
                    data = new AssignedScenarioData();
                    break;
                case ListType.MYPUBLISHEDSCENARIO:
                    data = new MyScenarioData();
                    break;
                default:
                    data = new LocalScenarioData(localScenarios);
                    break;
            }
            data.listType = type;
            return data;
        }
    }
}
