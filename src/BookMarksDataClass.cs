/*
 * Plain data holders for scenario bookmarks, in two forms. The native form keeps answers and
 * question info in dictionaries keyed by string. The sharable form keeps answered questions as a
 * list and runtime variables as id, value and sys records. Both carry a scenario id, a publish
 * date, the last scene id and a string-to-int map, mapRuntime, which starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
using TalnoFen;

public class BookMarkScenarioDataNative
{
    public string scenarioId;
    public string publishDate;
    public BookMarkStateDataNative bookMarkStateData;
}
public class BookMarkStateDataNative
{
    public bool bManualScore;
    public int manualScore;
    public bool bCompleteSent;
    public string lastSceneId;
    public Dictionary<string, bool> questionAnswers;
    public Dictionary<string, QuestionsInfo> questionInfoDict;
    public Dictionary<string, int> mapRuntime = new Dictionary<string, int>();
    public List<VariableData> runTimeVars = new List<VariableData>();
}

public class BookMarkScenarioDataSharable
{
    public string scenarioId;
    public string publishDate;
    public bool completeSent;
    public string lastSceneId;
    public List<QuestionsInfo> questionsAnswered;
    public Dictionary<string, int> mapRuntime = new Dictionary<string, int>();
    public List<BookmarkVariable> runtimeVariables = new List<BookmarkVariable>();
    
}

public class BookmarkVariable
{
    public string id;
    public string value;
    public bool sys;
}

public class QuestionsInfo
{
    public string scene;
    public string quest;
    public string choice;
}
