/*
 * Builds the runtime model of one scene object from scenario JSON and turns text, question, timer
 * and tooltip content into images through CanvasPlugin. The JSON constructor recurses into child
 * objects, passing itself as parent. Each JSON-built object is registered in
 * scenarioData.objectLookupTable and in the scene's flat object list, children before their
 * parent. A question gets its choices only when renderQuestion runs, which creates one ObjectData
 * per rendered choice through the plain constructor. Most render paths convert pixel metrics to
 * scene units with a fixed factor and rescale the height so that a preset width is kept.
 */
using System;
using System.IO;
using SimpleJSON;
using UnityEngine;

namespace TalnoFen {
	public class ObjectData
    {

        public double offsetX;
        public double offsetY;
        /// <summary>
        /// Raw visibility flag from the JSON. isInitiallyVisible combines it with the motion path
        /// and the ancestors.
        /// </summary>
        private bool visible;
        /// <summary>
        /// 0 for fixed or grouped objects and 1 otherwise, as set by the JSON constructor. The
        /// plain constructor sets 0.
        /// </summary>
        public int distance;
        public double origHeight;
        public ObjType type;        
        public double yaw;
        public string assetId;
        public string assetName;
        public string assetColor;
        public string src;
        /// <summary>
        /// Image bytes from the most recent render call, replacing any earlier ones.
        /// </summary>
        public byte[] srcBytes;
        public string name;
        public double width;
        public string id;
        public string varid;
        public double origWidth;
        public double pitch;
        public double height;
        /// <summary>
        /// In degrees, converted from radians in the JSON with y and z negated.
        /// </summary>
        public Vector3 rotation;
        public Vector3 boundsMin;
        public Vector3 boundsMax;
        public Vector3 boundsCenter;
        public float opacity;
        public bool autoplay;
        public bool loop;
        public bool spatial;
        public bool autohide;
        public EffectsData effects;
        public ActionData[] actions;
        public ActionData[] hoverin;
        public ActionData[] hoverout;
        public ActionData[] onDrop;
        public ActionData[] onDragOut;
        public ActionData[] onBeginDrag;
        public ActionData[] actionsShow;
        public ActionData[] actionsHide;
        /// <summary>
        /// A reparsed copy of the object's own JSON, made only for question, text and timer
        /// objects. The render methods write their inputs into it before each draw, and it stays
        /// null for every other type.
        /// </summary>
        private JSONObject renderParams;
        /// <summary>
        /// One action list per choice, indexed first by choice and then by action. It is filled
        /// only for questions, which leave actions null.
        /// </summary>
        public ActionData[][] questionChoiceActions;
        public JSONNode cardRenderMetrics;
        public ObjectData[] choices;
        /// <summary>
        /// -1 unless a question's JSON gives correctchoice.
        /// </summary>
        public int correctchoice;        
        /// <summary>
        /// Set on choice objects by renderQuestion, and null on objects built from JSON.
        /// </summary>
        public ObjectData parentQuestion;
        /// <summary>
        /// Only the plain constructor sets this, to the choice's position.
        /// </summary>
        public int childIndex;
        private JSONObject tooltipRenderMetrics;
        /// <summary>
        /// Children read from the objects key. It is null when the key is absent and for questions.
        /// </summary>
        public ObjectData[] objects;
        public ObjectData parent;
        public byte[] toolTipSrc;
        public double toolTipWidth;
        public double toolTipHeight;   
        public string txt;
        public Asset clickSound;
        public Asset hoverSound;
        public float volume;
        public bool isFixed;
        /// <summary>
        /// -1 unless a timer's style.time is given.
        /// </summary>
        public int time;
        public bool countDown=false;
        public bool showMinutes=false;
        public MotionPathData motionPath;
        public string interactive;
        /// <summary>
        /// Defaults to the lettered question card when the JSON has no appearance key.
        /// </summary>
        public QuestionAppearance appearance = QuestionAppearance.FromString("question-card-lettered");
        
        internal bool isGrouped()
        {
            // True only when the direct parent is a group; ancestors further up are not checked.
            return (parent != null) && parent.type == ObjType.GROUP;
        }

        internal bool isInitiallyVisible()
        {
            // A motion path marked visInMotion makes the object start hidden whatever visible
            // says. Otherwise the object starts visible only if it and every ancestor have visible
            // set. Example: a visible child under a hidden group returns false.
            bool baseVis = motionPath != null && motionPath.visInMotion ? false : visible;
            if (baseVis)
            {
                return parent == null ? true : parent.isInitiallyVisible();
            }
            return false;
        }

        internal bool getVisible()
        {
            return visible;
        }

        internal bool audioAutoPlay()
        {
            // Returns the same visibility flag as getVisible.
            return visible;
        }

        /// <summary>
        /// The extension checks ignore letter case, so model.GLB also counts.
        /// </summary>
        public bool hasModel => src != null && src.ToLower().EndsWith(".glb");
        public bool hasSvg => src != null && src.ToLower().EndsWith(".svg");
        /// <summary>
        /// Used by renderQuestion for choices. w and h set both the current and the original size,
        /// and yaw, pitch and rotation are zero. actions, actionsShow and actionsHide are empty
        /// arrays, while hoverin, hoverout and the drag lists stay null.
        /// </summary>
        public ObjectData(
            int childIndex,
            string id,
            string name,
            string type,
            string source,
            bool vis,
            double w,
            double h,
            float opac)
        {
            this.childIndex = childIndex;
            this.visible = vis;
            this.distance = 0;
            this.origHeight = h;
            this.src = source;
            this.type = ObjType.FromString(type); 
            this.yaw = 0;
            this.name = name;
            this.width = w;
            this.id = id;
            this.origWidth = w;
            this.pitch = 0;
            this.height = h;
            this.autoplay = false;
            this.loop = false;
            this.rotation = new Vector3();
            this.opacity = opac;
            this.actions = new ActionData[]{};
            this.hoverin = null;
            this.hoverout = null;
            this.actionsShow = new ActionData[]{};
            this.actionsHide = new ActionData[]{};
            this.effects = new EffectsData();
            this.spatial = false;
            this.volume = 1.0f;
            this.isFixed = false;
            this.varid = null;
            this.time = -1;          
        }
        
        /// <summary>
        /// Reads one object node and, for a non-question node with an objects array, each child in
        /// turn. Keys that are checked against null are optional and keep their defaults, while the
        /// others are read directly.
        /// </summary>
        public ObjectData(JSONNode node, SceneData scene, ScenarioData scenarioData, ObjectData parent)
        {
            // parent has to be set first, because isGrouped, used below to compute distance, reads
            // it.
            this.parent = parent;
            id = (string) node["id"];
            if (node["varid"] != null)
            {
                varid = (string)node["varid"];
            }
            // Called with the id as soon as it is known, for every object loaded from JSON,
            // children included.
            Iris.resetRuntimeFlag(id);
            type = ObjType.FromString((string)node["type"]);
            if (node["appearance"] != null)
            {
                string appear = (string)node["appearance"];
                appearance = QuestionAppearance.FromString(appear);
            }
            this.visible = (bool)node["visible"];
            origHeight = (double)node["origHeight"];
            src = (string)node["src"];
            assetId = (string)node["assetId"];
            assetName = (string)node["assetName"];
            assetColor = (string)node["assetColor"];
            yaw = (double)node["yaw"];
            name = (string)node["name"];
            // A width left at 0 makes the render methods adopt the rendered width. Height is
            // recomputed there in every case.
            if (node["width"] != null)
            {
                width = (double) node["width"];
            }

            if (node["height"] != null)
            {
                height = (double)node["height"];
            }
            origWidth = (double)node["origWidth"];
            pitch = (double)node["pitch"];
            autoplay = (bool)node["autoplay"];
            loop = (bool)node["loop"];

            spatial = false;
            if (node["spatial"] != null)
            {
                spatial = (bool)node["spatial"];            
            }

            isFixed = false;
            if (node["fixed"] != null)
            {
                isFixed = (bool)node["fixed"];

            }

            if (node["offsetX"] != null)
            {
                offsetX = (double)node["offsetX"];
            }
            if (node["offsetY"] != null)
            {
                offsetY = (double)node["offsetY"];
            }

            if (node["interactive"] != null)
            {
                interactive = (string)node["interactive"];
            }

            // Accepts two JSON shapes: an object with x, y and z in radians, or a bare number.
            // AsObject gives null for the number, which then becomes a z rotation only. Example:
            // 1.5708 gives (0, 0, about -90).
            rotation = new Vector3();
            if (node["rotation"] != null)
            {
                JSONObject rotJSON = node["rotation"].AsObject;
                float r2d = 180.0f / (float) Math.PI;
                if (rotJSON != null)
                {
                    rotation.Set((float) rotJSON["x"] * r2d, (float) rotJSON["y"] * r2d * -1.0f,
                        (float) rotJSON["z"] * r2d * -1.0f);
                }
                else
                {
                    rotation.Set(0f, 0f, (float)node["rotation"] * r2d * -1.0f);
                }
            }
            // Once bounds exists, its min, max and center sub-keys are read without further
            // checks.
            if (node["bounds"] != null)
            {
                boundsMin = new Vector3(
                    (float)node["bounds"]["min"]["x"],
                    (float)node["bounds"]["min"]["y"],
                    (float)node["bounds"]["min"]["z"]
                );
                boundsMax = new Vector3(
                    (float)node["bounds"]["max"]["x"],
                    (float)node["bounds"]["max"]["y"],
                    (float)node["bounds"]["max"]["z"]
                );
                boundsCenter = new Vector3(
                    (float)node["bounds"]["center"]["x"],
                    (float)node["bounds"]["center"]["y"],
                    (float)node["bounds"]["center"]["z"]
                );
            }

            // Opacity is decided in this order: 1 by default, then the opacity key, then an
            // opacity effect, and last a transparent hotspot forces 0. Example: opacity 0.8 with
            // effects.opacity.opacity 0.3 ends at 0.3.
            opacity = 1.0f;
            if (node["opacity"] != null)
            {
                opacity = (float)node["opacity"];
            }
            correctchoice = -1;
            volume = 1.0f;
            if (node["volume"] != null)
            {
                volume = (float) node["volume"];
            }

            time = -1;
            countDown = false;
            showMinutes = false;

            // Has to come after both the fixed key is read and parent is assigned, since both
            // decide the value.
            distance = isFixed || isGrouped() ? 0 : 1;

            // Timer settings come from the nested style node. Once style.time exists, countDown
            // and showMinutes are read without checks.
            if (type == ObjType.TIMER && node["style"] != null && node["style"]["time"] != null)
            {
                time = (int)node["style"]["time"];
                countDown = (bool)node["style"]["countDown"];
                showMinutes = (bool)node["style"]["showMinutes"];
            }

            if (node["effects"] != null)
            {
                effects = new EffectsData(node["effects"]);
                if (effects.opacity != null)
                {
                    opacity = effects.opacity.opacity;
                }
            }
            else
            {
                effects = new EffectsData();
            }

            // A hotspot whose bTrans is true gets opacity 0, overriding the values set above.
            if (type == ObjType.HOTSPOT && node["bTrans"] == true)
            {
                opacity = 0;
            }

            if (type == ObjType.QUESTION || type == ObjType.TEXT)
            {
                txt = (string)node["txt"];
                // Serialising and reparsing gives renderParams its own copy, so later writes of
                // txt or time into it leave the source node unchanged.
                renderParams = JSON.Parse(node.ToString()).AsObject;
            }
            if (type == ObjType.TIMER)
            {
                renderParams = JSON.Parse(node.ToString()).AsObject;
            }
            
            if (node["clickSound"] != null) {
                clickSound = new Asset(node["clickSound"]);
            }
            if (node["hoverSound"] != null)
            {
                hoverSound = new Asset(node["hoverSound"]);
            }
            
            if (node["motionPath"] != null)
            {
                motionPath = new MotionPathData(node["motionPath"]);
            }

            // Each question loaded raises Iris.questionCount by one and reads per-choice action
            // lists. It skips the plain actions, show, hide, hover, drag and child lists entirely.
            if (type == ObjType.QUESTION)
            {
                Iris.questionCount++;
                if (node["correctchoice"] != null)
                {
                    correctchoice = (int) node["correctchoice"];
                }

                autohide = (bool) node["autohide"];
                // The outer array has one entry per choice, and each entry is an array of action
                // nodes. For example, actions [[a,b],[c]] gives inner lengths 2 and 1.
                questionChoiceActions = new ActionData[node["actions"].Count][];
                JSONArray choiceActions = node["actions"].AsArray;
                for (int i = 0; i < choiceActions.Count; i++)
                {
                    questionChoiceActions[i] = new ActionData[choiceActions[i].Count];
                    for (int j = 0; j < choiceActions[i].Count; j++)
                    {
                        questionChoiceActions[i][j] = new ActionData(choiceActions[i].AsArray[j]);
                    }
                }
            }
            else
            {
                // The actions key is read without a check for every non-question type. The other
                // lists are optional and stay null when their key is absent.
                JSONArray aActions = node["actions"].AsArray;
                actions = new ActionData[aActions.Count];
                for (int i = 0; i < aActions.Count; i++)
                {
                    actions[i] = new ActionData(aActions[i]);
                }

                if (node["actionsShow"] != null)
                {
                    aActions = node["actionsShow"].AsArray;
                    actionsShow = new ActionData[aActions.Count];
                    for (int i = 0; i < aActions.Count; i++)
                    {
                        actionsShow[i] = new ActionData(aActions[i]);
                    }
                }
                if (node["actionsHide"] != null)
                {
                    aActions = node["actionsHide"].AsArray;
                    actionsHide = new ActionData[aActions.Count];
                    for (int i = 0; i < aActions.Count; i++)
                    {
                        actionsHide[i] = new ActionData(aActions[i]);
                    }
                }
                if (node["hoverin"] != null)
                {
                    aActions = node["hoverin"].AsArray;
                    hoverin = new ActionData[aActions.Count];
                    for (int i = 0; i < aActions.Count; i++)
                    {
                        hoverin[i] = new ActionData(aActions[i]);
                    }
                }

                if (node["hoverout"] != null)
                {
                    aActions = node["hoverout"].AsArray;
                    hoverout = new ActionData[aActions.Count];
                    for (int i = 0; i < aActions.Count; i++)
                    {
                        hoverout[i] = new ActionData(aActions[i]);
                    }
                }

                if (node["onDrop"] != null)
                {
                    aActions = node["onDrop"].AsArray;
                    onDrop = new ActionData[aActions.Count];
                    for (int i = 0; i < aActions.Count; i++)
                    {
                        onDrop[i] = new ActionData(aActions[i]);
                    }
                }

                if (node["onDragOut"] != null)
                {
                    aActions = node["onDragOut"].AsArray;
                    onDragOut = new ActionData[aActions.Count];
                    for (int i = 0; i < aActions.Count; i++)
                    {
                        onDragOut[i] = new ActionData(aActions[i]);
                    }
                }

                if (node["onBeginDrag"] != null)
                {
                    aActions = node["onBeginDrag"].AsArray;
                    onBeginDrag = new ActionData[aActions.Count];
                    for (int i = 0; i < aActions.Count; i++)
                    {
                        onBeginDrag[i] = new ActionData(aActions[i]);
                    }
                }

                // Children are built with this object as their parent, so each child registers
                // itself before this object does below.
                if (node["objects"] != null)
                {
                    JSONArray jsonChildObjects = node["objects"].AsArray;
                    objects = new ObjectData[jsonChildObjects.Count];
                    for (int i = 0; i < jsonChildObjects.Count; i++)
                    {
                        objects[i] = new ObjectData(jsonChildObjects[i], scene, scenarioData, this);
                    }
                }
            }
            
            // Every object loaded from JSON, child or not, goes into both the id lookup table and
            // the scene's flat list.
            scenarioData.objectLookupTable.Add(this.id, this);
            scene.getSceneObjectsFlatList().Add(this);      
            
        }

        /// <summary>
        /// Resolves the path the same way as Asset.getSrc, but logs the object's name.
        /// </summary>
        public string getSrc()
        {
            string path = src == null ? null : Path.Combine(Iris.scenarioDir, src);
            Debug.Log($"getSrc -----> {name} - {path}");
            return path;
        }

        /// <summary>
        /// Needs renderParams, so only question objects can call it. It draws the card, sizes the
        /// question, and builds one choice ObjectData per returned choice image before calling
        /// done.
        /// </summary>
        public void renderQuestion(System.Action done)
        {
            // Every pixel size from CanvasPlugin is multiplied by this factor; for example, 880 px
            // gives about 1.2.
            const float pixelsToMeters = 0.001363635f;

            // txt itself is left as it is. Only the copy sent for drawing gets the output of
            // Iris.GetVariableValue, so each call starts again from the stored text.
            renderParams["txt"] = Iris.GetVariableValue(txt);

            renderParams["appearance"] = appearance.name;

            CanvasPlugin.drawQuestion(renderParams.ToString(), (json, image, choices) =>
            {
                cardRenderMetrics = JSON.Parse(json).AsObject;
                srcBytes = image;
                // A preset width is kept and the height follows the drawn aspect ratio. Example: a
                // drawing of 880 by 440 px with width 0.6 gives scale 0.5 and height 0.3. With
                // width 0, width becomes 1.2 and the scale is 1.
                if (width == 0)
                {
                    width = (float)cardRenderMetrics["width"] * pixelsToMeters;
                } 
                double scale = width / ((float) cardRenderMetrics["width"] * pixelsToMeters);
                height = (float) cardRenderMetrics["height"] * pixelsToMeters * scale;
                this.choices = new ObjectData[choices.Length];
                bool isChoiceCards = appearance == QuestionAppearance.CHOICECARDS;
                for (int i = 0; i < choices.Length; i++)
                {
                    // Choice ids are built from the question id and the index; for example,
                    // question q1 gives ~question_q1_choice_0.
                    string choiceid = "~question_" + this.id + "_choice_" + i;
                    // Each choice takes the question's width and a height from its own rect. Its
                    // opacity is 1 as a card and 0 otherwise.
                    this.choices[i] = new ObjectData(
                        i,
                        choiceid,
                        choiceid,
                        isChoiceCards ? "questionchoicecard" : "questionchoice",
                        null,
                        true,
                        width,
                        (float)cardRenderMetrics["choiceRects"][i]["height"] * pixelsToMeters * scale,
                        isChoiceCards ? 1f : 0f);
                    this.choices[i].srcBytes = choices[i];
                    // The choice text is read from the choices array of the question's JSON, at
                    // the same index as the image.
                    this.choices[i].txt = (string)renderParams.AsObject["choices"][i];
                    // Offsets are the negated pixel distance from the question's center, scaled to
                    // scene units. For example, centerx 300 against 200 at scale 1 gives an
                    // offsetX of about -0.136.
                    this.choices[i].offsetX = -((int)cardRenderMetrics["choiceRects"][i]["centerx"] -
                                                (int)cardRenderMetrics["centerx"]) * pixelsToMeters * scale;
                    this.choices[i].offsetY = -((int)cardRenderMetrics["choiceRects"][i]["centery"] -
                                                (int)cardRenderMetrics["centery"]) * pixelsToMeters * scale;
                    this.choices[i].parentQuestion = this;
                }
                
                // done runs only after every choice exists, so the caller can use choices from
                // inside it.
                done();
            });
        }
        
        internal bool hasScoreToken()
        {
            // True when txt is set and Iris.TextContainsVariable reports a variable in it.
            return txt != null && Iris.TextContainsVariable(txt);
        }

        /// <summary>
        /// Follows the same flow and sizing as renderQuestion, without choices. It needs
        /// renderParams, so only text and question objects can call it.
        /// </summary>
        public void renderText(System.Action done)
        {
            const float pixelsToMeters = 0.001363635f;

            renderParams["txt"] = Iris.GetVariableValue(txt);

            CanvasPlugin.drawText(renderParams.ToString(), (json, image) =>
            {
                cardRenderMetrics = JSON.Parse(json).AsObject;
                srcBytes = image;
                if (width == 0)
                {
                    width = (float)cardRenderMetrics["width"] * pixelsToMeters;
                } 
                double scale = width / ((float) cardRenderMetrics["width"] * pixelsToMeters);
                height = (float) cardRenderMetrics["height"] * pixelsToMeters * scale;
                done();
            });
        }

        /// <summary>
        /// Sends the time text, the maximum time text, the progress and the current width and
        /// height to the drawer. Only timer objects hold the renderParams it writes into.
        /// </summary>
        public void renderTimer(System.Action done, string time, string maxtimestr, float percent)
        {
            const float pixelsToMeters = 0.001363635f;

            renderParams["time"] = time;
            renderParams["maxtimestr"] = maxtimestr;
            renderParams["percent"] = percent;
            renderParams["barWidth"] = width;
            renderParams["barHeight"] = height;


            CanvasPlugin.drawTimer(renderParams.ToString(), (json, image) =>
            {
                cardRenderMetrics = JSON.Parse(json).AsObject;
                srcBytes = image;
                // The bar style takes both sizes straight from the drawing, unscaled. Other styles
                // keep a preset width and rescale the height, as renderText does.
                if(renderParams["timerStyle"] == "bar") {
                    width = (float)cardRenderMetrics["width"] * pixelsToMeters;
                    height = (float)cardRenderMetrics["height"] * pixelsToMeters;
                } else {
                    if (width == 0)
                    {
                        width = (float)cardRenderMetrics["width"] * pixelsToMeters;
                    } 
                    double scale = width / ((float) cardRenderMetrics["width"] * pixelsToMeters);
                    height = (float) cardRenderMetrics["height"] * pixelsToMeters * scale;
                }
                done();
            });
        }

        /// <summary>
        /// Draws the object's name in a fixed style into toolTipSrc and sizes it by the same rule
        /// as renderText. It uses the separate toolTip fields, so the main image and size stay as
        /// they are.
        /// </summary>
        public void renderTooltip(System.Action done)
        {
            const float pixelsToMeters = 0.001363635f;
            JSONObject request = new JSONObject();
            request["style"] = new JSONObject();
            request["style"]["backColor"] = "rgba(25, 25, 25, 0.7)";
            request["style"]["align"] = "center";
            request["style"]["cardStyle"] = "rounded";
            request["style"]["fontColor"] = "#ffffff";
            request["style"]["fontFamily"] = "Roboto";
            request["style"]["fontName"] = "Roboto";
            request["style"]["fontSize"] = "18pt";
            request["style"]["opacity"] = 0.5;
            request["style"]["cornerrad"] = 10;
            request["txt"] = name;
            CanvasPlugin.drawText(request.ToString(), (json, image) =>
            {
                tooltipRenderMetrics = JSON.Parse(json).AsObject;
                toolTipSrc = image;
                if (toolTipWidth == 0)
                {
                    toolTipWidth = (float)tooltipRenderMetrics["width"] * pixelsToMeters;
                } 
                double scale = toolTipWidth / ((float) tooltipRenderMetrics["width"] * pixelsToMeters);
                toolTipHeight = (float) tooltipRenderMetrics["height"] * pixelsToMeters * scale;
                done();
            });
        }

        public Vector2 getPos()
        {
            return new Vector2((float)offsetX, (float)offsetY);
        }

        public Vector2 getSize()
        {
            // A non-group returns its own width and height. A group returns the box around its
            // children, where each child spans its offset plus or minus half its size, found
            // recursively, padded by 0.1 on both axes. Example: children at x -0.5 with width 0.2
            // and at x 0.5 with width 0.4 span -0.6 to 0.7, giving a width of 1.4.
            if (type != ObjType.GROUP)
            {
                return new Vector2((float)width, (float)height);
            }

            // The start values lie beyond any expected extent, so the first child replaces them.
            float hihi = -99999f;
            float hilo = 99999f;
            float hihor = 99999f;
            float hilor = -99999f;
            foreach (ObjectData child in objects)
            {
                Vector2 childSize = child.getSize();
                Vector2 childPos = child.getPos();
                hihi = Mathf.Max(hihi, childPos.y + childSize.y / 2f);
                hilo = Mathf.Min(hilo, childPos.y - childSize.y / 2f);
                hilor = Mathf.Max(hilor, childPos.x + childSize.x / 2f);
                hihor = Mathf.Min(hihor, childPos.x - childSize.x / 2f);
            }

            Vector2 size = new Vector2(hilor - hihor, hihi-hilo);
            size.x += 0.1f;
            size.y += 0.1f;
            return size;
        }

  }
}
