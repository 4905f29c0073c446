/*
 * Unit tests of the Iris rule engine, the scenario parser and small services. J turns
 * single-quoted JSON into real JSON. Load writes a scenario with a fixed set of variables to a
 * file, loads it with Iris.Load and makes s1 current. Fire runs one action. Passes uses variable 9
 * as a probe: it sets it to "no", then fires a set to "yes" gated by the given conditions, and
 * reports whether the set fired. Calc puts a start value in variable 2 and applies one operation.
 * Further tests cover scoring, token replacement, drop zones, local scenario storage, HUD sizes
 * and pagination presets.
 */
using System;
using System.IO;
using System.Linq;
using Models;
using Services;
using SimpleJSON;
using TalnoFen;
using UnityEngine;
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Every apostrophe becomes a double quote, so no value used through J can contain an
    /// apostrophe.
    /// </summary>
    static string J(string s) => s.Replace('\'', '"');
    /// <summary>
    /// thisObj is handed to fireActions as the acting object; the dropped conditions are judged for
    /// it.
    /// </summary>
    static void Fire(string json, string thisObj = null) => Iris.fireActions(new[] { new ActionData(JSON.Parse(J(json))) }, thisObj);

    /// <summary>
    /// Variable 9 is the probe. count is 5, word is "Fire Safety" and limit is 70; tokens reach
    /// them by name, for example %count%.
    /// </summary>
    const string Vars = "{'id':'9','name':'hit','value':'no'},{'id':'1','name':'count','value':'5'},{'id':'2','name':'word','value':'Fire Safety'},{'id':'4','name':'limit','value':'70'}";

    /// <summary>Loads the scenario through Iris.Load; no frames run, so the first scene's fade never ends.</summary>
    static void Load(App app, string scenes, string project = "'isscored':true,'passinggrade':60")
    {
        // A random file name in the app folder, so each Load reads its own file.
        string path = Path.Combine(app.Dir, Path.GetRandomFileName());
        File.WriteAllText(path, J("{'projectdata':{" + project + ",'variables':[" + Vars + "]},'scenes':[" + scenes + "]}"));
        // The tagged fade object is created before loading. No frames run later, so its fade stays
        // unfinished.
        var fade = new GameObject("FadeTransition");
        fade.tag = "FadeTransition";
        fade.AddComponent<SceneFadeTransition>();
        Iris.Load(path, null, false);
        Iris.setCurrSceneById("s1");
    }

    const string Scenes = "{'id':'s1','objects':[{'id':'h','type':'hotspot','actions':[]}]},{'id':'s2','objects':[]}";

    /// <summary>
    /// target and object2 are added only when given. C("equal", "1", "5") gives
    /// {'condition':'equal','object':'1','target':'5'}.
    /// </summary>
    static string C(string condition, string obj, string target = null, string obj2 = null) =>
        "{'condition':'" + condition + "','object':'" + obj + "'" + (target == null ? "" : ",'target':'" + target + "'")
        + (obj2 == null ? "" : ",'object2':'" + obj2 + "'") + "}";

    static string Mod(string id, string op, string value, string more = "", string thisObj = null)
    {
        Fire("{'action':'modifyvariable','target':'" + id + "','modtype':'" + op + "','value':'" + value + "'" + more + "}", thisObj);
        // Reads the value back by id, so callers see the result after any arithmetic or token
        // replacement.
        return Iris.GetVariableById(id).value;
    }

    /// <summary>True when a modifyvariable action gated by these conditions fires.</summary>
    static bool Passes(string conditions, bool or = false, string thisObj = null)
    {
        // Reset without conditions first, so a "yes" from an earlier call can't make a failing
        // gate look like a pass.
        Mod("9", "set", "no");
        // The bool goes in as "True" or "False".
        return Mod("9", "set", "yes", ",'bOr':'" + or + "','conditions':[" + conditions + "]", thisObj) == "yes";
    }

    static string Calc(string start, string op, string value)
    {
        Mod("2", "set", start);
        return Mod("2", op, value);
    }

    [Fact]
    public void FlagConditionsFollowTheObjectsRuntimeStateAndDropsAndAnUnknownObjectFailsEvenNegated()
    {
        using (var app = new App(null))
        {
            Load(app, Scenes);
            // visited and shown both test the FSHOWN bit. Each of the other kinds has its own
            // flag.
            var kinds = new[] { ("visited", Iris.FSHOWN), ("shown", Iris.FSHOWN), ("selected", Iris.FCLICKED),
                ("correct", Iris.FCORRECT), ("answered", Iris.FANSWERED), ("played", Iris.FPLAYED) };
            foreach (var (kind, flag) in kinds)
            {
                // The flags are cleared before each kind, so a bit set for an earlier kind can't
                // satisfy this one.
                Iris.resetRuntimeFlag("h");
                Assert.False(Passes(C(kind, "h")), kind);
                Assert.True(Passes(C("not" + kind, "h")), kind);
                Iris.setRuntimeFlag("h", flag);
                Assert.True(Passes(C(kind, "h")), kind);
                Assert.False(Passes(C("not" + kind, "h")), kind);
            }
            // An id with no runtime entry fails even for a negated condition.
            Assert.False(Passes(C("notvisited", "ghost")));

            // ddState maps a dragged item to the zone it sits on. With crate on shelf, dropped
            // holds only when crate is the acting object, and containsobj holds only for the
            // shelf.
            Iris.ddState["crate"] = "shelf";
            Assert.True(Passes(C("dropped", "shelf"), thisObj: "crate"));
            Assert.False(Passes(C("dropped", "shelf"), thisObj: "box"));
            Assert.False(Passes(C("notdropped", "shelf"), thisObj: "crate"));
            Assert.True(Passes(C("notdropped", "shelf"), thisObj: "box"));
            Assert.True(Passes(C("containsobj", "shelf", obj2: "crate")));
            Assert.False(Passes(C("containsobj", "table", obj2: "crate")));
        }
    }

    [Fact]
    public void ComparisonsUseTheScoreForObjectZeroNumbersForVariablesAndExactOrCaseFreeText()
    {
        using (var app = new App(null))
        {
            Load(app, Scenes);
            // Object "0" stands for the score, now 70: greater than 69 holds, greater than 70 does
            // not, and 70 equals the limit variable.
            Fire("{'action':'setscore','target':'70'}");
            Assert.True(Passes(C("greater", "0", "69")));
            Assert.False(Passes(C("greater", "0", "70")));
            Assert.True(Passes(C("gtequal", "0", "70")));
            Assert.False(Passes(C("less", "0", "70")));
            Assert.True(Passes(C("ltequal", "0", "70")));
            // %LIMIT% resolves to limit although its case differs.
            Assert.True(Passes(C("equal", "0", "%LIMIT%")));
            Assert.False(Passes(C("notequal", "0", "70")));

            // count is 5. less than 10 holds, so the comparison is numeric (as text "5" would sort
            // after "10"). gtequal treats 5.0 as 5, but equal does not.
            Assert.True(Passes(C("less", "1", "10")));
            Assert.True(Passes(C("gtequal", "1", "5.0")));
            Assert.False(Passes(C("equal", "1", "5.0")));
            // "Fire Safety" is not a number, so greater fails.
            Assert.False(Passes(C("greater", "2", "1")));

            // equal is case-sensitive, while contains and notcontains ignore case. "e.S" is not
            // found although "Fire Safety" has "e S", and "(" does not break the check, so the
            // text is matched literally and not as a pattern.
            Assert.True(Passes(C("equal", "2", "Fire Safety")));
            Assert.False(Passes(C("equal", "2", "fire safety")));
            Assert.True(Passes(C("contains", "2", "SAFE")));
            Assert.False(Passes(C("contains", "2", "e.S")));
            Assert.False(Passes(C("notcontains", "2", "safe")));
            Assert.True(Passes(C("notcontains", "2", "(")));
        }
    }

    [Fact]
    public void AndNeedsEveryConditionOrNeedsAnyAndNoConditionsAlwaysFire()
    {
        using (var app = new App(null))
        {
            Load(app, Scenes);
            string t = C("equal", "1", "5"), f = C("equal", "1", "6");
            // An empty conditions list fires.
            Assert.True(Passes(""));
            // AND needs every condition. With or: true, one true condition is enough, and two
            // false ones still fail.
            Assert.True(Passes(t + "," + t));
            Assert.False(Passes(t + "," + f));
            Assert.False(Passes(f + "," + t));
            Assert.True(Passes(t + "," + f, or: true));
            Assert.False(Passes(f + "," + f, or: true));
        }
    }

    [Fact]
    public void VariableActionsDoIntegerFloatOrTextArithmeticAndLeaveWhatDoesNotApply()
    {
        using (var app = new App(null))
        {
            Load(app, Scenes);
            // Numbers add as integers or decimals, text is appended, and tokens resolve first: 2 +
            // %count% = 7.
            Assert.Equal("5", Calc("2", "add", "3"));
            Assert.Equal("3.5", Calc("2.5", "add", "1"));
            Assert.Equal("abcde", Calc("abc", "add", "de"));
            Assert.Equal("7", Calc("2", "add", "%count%"));
            // Subtracting text removes it only from the end: "abcdef" minus "def" is "abc", but
            // minus "abc" leaves it unchanged.
            Assert.Equal("abc", Calc("abcdef", "subtract", "def"));
            Assert.Equal("abcdef", Calc("abcdef", "subtract", "abc"));
            Assert.Equal("-2", Calc("5", "subtract", "7"));
            // 4 × 2.5 prints as "10". Multiplying text leaves it unchanged.
            Assert.Equal("10", Calc("4", "multiply", "2.5"));
            Assert.Equal("abc", Calc("abc", "multiply", "2"));
            // Division keeps two decimals (10 / 3 gives "3.33"). Dividing by 0 leaves the value
            // unchanged.
            Assert.Equal("3.33", Calc("10", "divide", "3"));
            Assert.Equal("10", Calc("10", "divide", "0"));
            // Rounding goes half to even: 2.5 gives 2 and 3.5 gives 4.
            Assert.Equal("2", Calc("2.5", "round", ""));
            Assert.Equal("4", Calc("3.5", "round", ""));
            // set replaces every token in the value: "%count% left of %limit%" becomes "5 left of
            // 70".
            Assert.Equal("5 left of 70", Calc("x", "set", "%count% left of %limit%"));

            var v = new VariableData("8", "v", "2", "%v%");
            // The variable starts at 2. %count% resolves to 5, so adding gives 7 and subtracting
            // returns to 2.
            v.AddValue("%count%");
            Assert.Equal("7", v.value);
            v.SubtractValue("%count%");
            Assert.Equal("2", v.value);
        }
    }

    [Fact]
    public void TokensOfVariablesTimersOfEverySceneAndTheScoreAreReplacedIgnoringCase()
    {
        using (var app = new App(null))
        {
            // A count-up timer sits in s1 and a countdown timer in s2. Tokens for both resolve
            // while s1 is current.
            Load(app, "{'id':'s1','objects':[{'id':'up','type':'timer','varid':'6','style':{'time':30,'countDown':false},'actions':[]}]},"
                + "{'id':'s2','objects':[{'id':'down','type':'timer','varid':'3','style':{'time':60,'countDown':true},'actions':[]}]}");
            // The countdown starts at its full 60 and the count-up timer at 0.
            Assert.Equal("60 s, 0 s", Iris.GetVariableValue("%Timer3% s, %timer6% s"));
            // An unknown token such as %nope% stays as written, and %SCORE% is 0 before any score
            // action.
            Assert.Equal("You scored 0, Fire Safety %nope%", Iris.GetVariableValue("You scored %SCORE%, %Word% %nope%"));
            Fire("{'action':'setscore','target':'75'}");
            Assert.Equal("You scored 75", Iris.GetVariableValue("You scored %score%"));
            // The lookup finds a timer token in any case, but not one for a timer that does not
            // exist.
            Assert.True(Iris.TextContainsVariable("at %TIMER3%"));
            Assert.False(Iris.TextContainsVariable("at %Timer5%"));
        }
    }

    [Fact]
    public void ScoreIsThePercentOfCorrectAnswersUntilAScoreActionTakesOverAndPassingNeedsAnAnswer()
    {
        using (var app = new App(null))
        {
            string q = "{'id':'qN','type':'question','txt':'?','actions':[[],[]]}";
            // Three questions q1, q2 and q3, each with two choice action lists.
            Load(app, "{'id':'s1','objects':[" + string.Join(",", new[] { "1", "2", "3" }.Select(n => q.Replace("N", n))) + "]}");
            Assert.Equal(0, Iris.calcScore());
            Iris.questionAnswers["q1"] = true;
            Iris.questionAnswers["q2"] = true;
            // Two of three correct gives 66, the percentage cut down to a whole number. That
            // reaches the passing grade of 60.
            Assert.Equal(66, Iris.calcScore());
            Assert.True(Iris.isPassed());
            Assert.True(Passes("{'condition':'pass'}"));
            Iris.questionAnswers["q2"] = false;
            // One of three gives 33, which fails, so the notpass condition holds.
            Assert.Equal(33, Iris.calcScore());
            Assert.False(Iris.isPassed());
            Assert.True(Passes("{'condition':'notpass'}"));

            // Score actions replace the percentage: 50 + 30 = 80.
            Fire("{'action':'addscore','target':'50'}");
            Fire("{'action':'addscore','target':'30'}");
            Assert.Equal(80, Iris.calcScore());
            Assert.True(Iris.isPassed());
            Iris.questionAnswers.Clear();
            // With no answers recorded, 80 still does not pass. setscore then replaces the score
            // outright.
            Assert.False(Iris.isPassed());
            Fire("{'action':'setscore','target':'10'}");
            Assert.Equal(10, Iris.calcScore());

            // With isscored false, a correct answer still does not pass.
            Load(app, "{'id':'s1','objects':[" + q.Replace("N", "1") + "]}", "'isscored':false");
            Iris.questionAnswers["q1"] = true;
            Assert.False(Iris.isPassed());
        }
    }

    [Fact]
    public void ScenarioParserFillsAbsentKeysWithDefaultsAndRegistersNestedObjects()
    {
        string json = J("{'projectdata':{'xapiendpoint':'http://lrs/','variables':[{'id':'1','name':'count','value':'5'}]},'scenes':["
            + "{'id':'s1','objects':[{'id':'g','type':'group','actions':[],'objects':[{'id':'c','type':'hotspot','actions':[]}]},"
            + "{'id':'h','type':'hotspot','bTrans':true,'actionsHide':[{'action':'hide','target':'c'}],'rotation':{'x':3.14159265,'y':1.57079633,'z':0},"
            + "'actions':[{'action':'show','target':'c','timeout':2000,'bOr':true,'conditions':[{'condition':'visited','object':'s1'}]}]},"
            + "{'id':'f','type':'image','fixed':true,'opacity':0.5,'rotation':1.57079633,'actions':[]},"
            + "{'id':'q','type':'question','txt':'Q?','correctchoice':1,'actions':[[{'action':'addscore','target':'5'}],[]]}],"
            + "'timers':[{'time':1500,'actions':[{'action':'hide','target':'h'}]}]},"
            + "{'id':'s2','duration':-5,'default_yaw':90,'objects':[],'actionsShow':[{'action':'play'}]}]}");
        var s = new ScenarioData(JSON.Parse(json));
        // Credentials absent from projectdata stay null.
        Assert.Equal(new[] { "http://lrs/", null, null }, new[] { s.xapiendpoint, s.lrsUser, s.lrsPassword });
        // The token for a variable is its name between percent signs.
        Assert.Equal("%count%", s.variables.Single().substitutionName);

        SceneData one = s.sceneLookupTable["s1"], two = s.sceneLookupTable["s2"];
        // A missing duration and s2's -5 both become 60000. A missing actionsShow becomes an empty
        // array, not null.
        Assert.Equal((60000f, 0f, 0, 1500f), (one.duration, one.default_yaw, one.actionsShow.Length, one.timers[0].time));
        Assert.Equal((60000f, 90f, TalnoFen.Action.PLAY), (two.duration, two.default_yaw, two.actionsShow[0].action));

        ObjectData c = s.objectLookupTable["c"], g = s.objectLookupTable["g"], h = s.objectLookupTable["h"],
            f = s.objectLookupTable["f"], q = s.objectLookupTable["q"];
        // Objects nested in a group are entered in the same lookup table, with the group as
        // parent.
        Assert.Same(g, c.parent);
        Assert.Equal((0, 1, 0), (c.distance, h.distance, f.distance));
        // Opacity defaults to 1. bTrans makes it 0, and an explicit 0.5 is kept.
        Assert.Equal((1f, 0f, 0.5f), (g.opacity, h.opacity, f.opacity));
        // Rotations are read in radians and kept in degrees: x 3.14159265 gives 180 and y
        // 1.57079633 gives -90. The single number on f goes to z as -90.
        Assert.Equal(180f, h.rotation.x, 2);
        Assert.Equal(-90f, h.rotation.y, 2);
        Assert.Equal(-90f, f.rotation.z, 2);
        Assert.Equal((TalnoFen.Action.HIDE, "c"), (h.actionsHide[0].action, h.actionsHide[0].target));

        ActionData show = h.actions[0], add = q.questionChoiceActions[0][0];
        Assert.Equal((2000, true, Condition.VISITED, "s1"), (show.timeout, show.bOr, show.conditions[0].condition, show.conditions[0].objectid));
        // Action defaults: timeout -1, bOr false and conditions null.
        Assert.Equal((-1, false, TalnoFen.Action.ADDSCORE), (add.timeout, add.bOr, add.action));
        Assert.Null(add.conditions);
        // A question's choice actions go to questionChoiceActions, so its actions field stays
        // null. correctchoice defaults to -1.
        Assert.Null(q.actions);
        Assert.Equal((1, -1, "question-card-lettered"), (q.correctchoice, h.correctchoice, q.appearance.name));

        // Two scenes with the same id make the parser throw.
        Assert.Throws<ArgumentException>(() => new ScenarioData(JSON.Parse(J("{'projectdata':{},'scenes':[{'id':'s1'},{'id':'s1'}]}"))));
    }

    [Fact]
    public void EachSceneKeepsOnlyItsOwnDropZonesAndBackWhileASceneLoadsStillAsksToConfirm()
    {
        using (var app = new App(World.BUNDLED_ENTRY))
        {
            Func<string, bool> ready = id => Iris.currentScene?.id == id && Iris.mapRuntime.TryGetValue(id, out int f) && (f & Iris.FSHOWN) != 0;
            app.Until(() => ready("s1"), 20, "the lobby");
            app.Do("click To the loading dock");
            app.Until(() => ready("s2"), 15, "the loading dock");
            // s2 has no drop zones. Back in s1, only the shelf is registered again, so zones from
            // earlier visits are not kept.
            Assert.Empty(Iris.dropZones);
            app.Do("click Back to the lobby");
            app.Until(() => Iris.currentObjects["o_shelf"] is ImagePlane shelf && Iris.dropZones.Contains(shelf), 15, "the lobby again");
            Assert.All(Iris.dropZones, zone => Assert.Same(Iris.currentObjects["o_shelf"], zone));

            // Back pauses the scenario while the next scene's objects are still being made.
            app.Do("click To the loading dock");
            // Fewer than 3 objects means s2 is still being built when Back is pressed, and the
            // confirm dialog must still appear.
            app.Until(() => Iris.currentScene.id == "s2" && GameObject.Find("ObjectRoot") != null && Iris.currentObjects.Count < 3, 15, "the dock loading");
            app.Do("button Back");
            app.Until(() => GameObject.Find("ConfirmDialog") != null, 5, "the confirm dialog");
        }
    }

    [Fact]
    public void LocalScenariosAreAddedOncePerIdFoundByIdAndDeletedOneOrAll()
    {
        using (var app = new App(null))
        {
            Assert.Empty(LocalScenariosManager.Load());
            LocalScenariosManager.Add(new Scenario { id = 1, name = "One" });
            LocalScenariosManager.Add(new Scenario { id = 2, name = "Two" });
            // A second Add with id 1 is ignored. The list stays at two and the first name is kept.
            Assert.Equal(2, LocalScenariosManager.Add(new Scenario { id = 1, name = "Again" }).Count);
            Assert.Equal("One", LocalScenariosManager.FindById(1).name);
            Assert.Null(LocalScenariosManager.FindById(3));

            LocalScenariosManager.DeleteLocalScenario(new Scenario { id = 1 });
            // Deleting an id that is not stored does nothing.
            LocalScenariosManager.DeleteLocalScenario(new Scenario { id = 7 });
            Assert.Equal(new[] { 2 }, LocalScenariosManager.Load().Select(x => x.id).ToArray());
            LocalScenariosManager.Delete();
            Assert.Empty(LocalScenariosManager.Load());
        }
    }

    [Fact]
    public void HudSizeComesFromTheExactModelThenALowercaseSamsungPrefixThenAFreshDefault()
    {
        // An exact model name gets its own sizes.
        Assert.Equal(0.47f, HudSizes.GetDimensions("Oculus Pacific").top);
        // A lowercase "samsung" prefix gets the same instance as GearVR. "Samsung" with a capital
        // S falls through to a new default each call.
        Assert.Same(HudSizes.GetDimensions("Oculus GearVR"), HudSizes.GetDimensions("samsung SM-G950F"));
        HudSizes.HudDim other = HudSizes.GetDimensions("Samsung SM-G950F");
        Assert.Equal((0.45f, 0.5f, 0.5f), (other.top, other.bottom, other.width));
        Assert.NotSame(other, HudSizes.GetDimensions("Samsung SM-G950F"));
    }

    [Fact]
    public void EachPaginationTypeGivesItsSortOrCategoryFilterAndLabelFromTheFirstPage()
    {
        string Of(PaginationType type)
        {
            Pagination p = Pagination.GetPagination(type);
            // The prefix "not first " appears only when the preset does not start at page 0 with
            // last unset.
            return (p.page == 0 && !p.last ? "" : "not first ") + (p.sort == null ? "-" : p.sort.property + "," + p.sort.direction)
                + " " + (p.filter ?? "-") + " '" + p.displayName + "'";
        }
        // DEFAULT and OFFLINE set no sort or filter. EDUCATION filters by "category:Education" and
        // has no sort.
        Assert.Equal("- - ''", Of(PaginationType.DEFAULT));
        Assert.Equal("name,asc - 'AZ'", Of(PaginationType.NAME));
        Assert.Equal("- - 'Offline'", Of(PaginationType.OFFLINE));
        Assert.Equal("likedCount,desc - 'Trending'", Of(PaginationType.TRENDING));
        Assert.Equal("viewCount,desc - 'Most viewed'", Of(PaginationType.VIEWCOUNT));
        Assert.Equal("lastPublish,desc - 'Newest'", Of(PaginationType.PUBLISHDATE));
        Assert.Equal("- category:Education 'Education'", Of(PaginationType.EDUCATION));
    }
}
