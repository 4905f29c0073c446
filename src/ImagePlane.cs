/*
 * Drives one scene object: Init takes an ObjectData record, places and sizes the object, and loads
 * its content by type. That content can be a texture, an SVG sprite, a glTF model, video, audio, a
 * timer, question choices or group and layer children, and each path raises onObjectReady when it
 * finishes, often asynchronously. Show starts fades, and Update advances them each frame along
 * with every animationStack entry that has a tween, which doAnimation creates for spin, opacity,
 * grow, circle and name-card effects. animate queues requests until setInitialEffectState sets
 * modelLoaded. Pointer handlers, gated by the disableState bit flags, fire actions through
 * TalnoFen.Iris, and updateMotionPath poses the object along a timed keyframe path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Video;
using TinyTween;
using Unity.VectorGraphics;
using Shapes2D;
using UnityEngine.EventSystems;
using EazyTools.SoundManager;
using TalnoFen;
using UnityGLTF;
using System.Threading.Tasks;

public class ImagePlane : MonoBehaviour, IPointerEnterHandler, IMedia, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler
{
	//export3DWebLayer
	public const float PIXEL_SCALE_FACTOR = 0.0015f;
	/// <summary>
	/// Caps used by getInitialSizeFromMedia: media is shrunk uniformly to fit inside 1.9 by 0.95
	/// units but is never enlarged.
	/// </summary>
	public const float MAX_INITIAL_HEIGHT = 0.95f;
	public const float MAX_INITIAL_WIDTH = 1.9f;
	/// <summary>
	/// Bit flags OR-ed into disableState by the four setters below. The object counts as disabled
	/// while any bit is set: with user-disabled and drop-zone-full both set (1|4 = 5), clearing the
	/// user flag leaves 4, so it stays disabled.
	/// </summary>
	private static int USER_DISABLED = 1, SPINNING_DISABLED = 2, DROPZONE_FULL = 4, DRAGGING_DISABLED = 8;
    public Collider spinCollider;
    public GameObject dropSpot;
    public GameObject parent;
    public GameObject peripheralLayer;
    public GameObject tooltip;
    public GameObject outerCircle;
    public GameObject inner, model, modelBase;
    public SpriteRenderer svg;
    public GameObject effectLayer, effectLayerXAxis, effectLayerYAxis, effectLayerZAxis;
    public AudioClip hoverClip;
    public AudioClip clickClip;
    public AudioClip timerClip;
    public Canvas canvas;
    private string id;
    private FloatTween fadeOut = null, fadeIn = null, choiceFadeOut = null, choiceFadeIn = null;
    private VideoPlayer videoPlayer;
    private AudioSource audioSource;
    private ObjectData objData;
    private bool audioSourcePaused = false;
    private float growAnimScalePercent;
    private Vector3Tween hoverRotation = new Vector3Tween(), hoverScale = new Vector3Tween();
    private bool nameCardShowing;
    private System.Action onHideCompleted, onShowCompleted;
    private TalnoFen.Timer timer;
    /// <summary>
    /// Own opacity as last written by updateRuntimeOpacity. onOpacityChange multiplies it by the
    /// parent's value to get material alpha, and children read it as their parent value.
    /// </summary>
    private float runtimeOpacity;
    /// <summary>
    /// Animation requests made before setInitialEffectState has run; they are replayed in order
    /// once modelLoaded is set.
    /// </summary>
    private List<AnimationData> arrWaitingAnimations = new List<AnimationData>();
    /// <summary>
    /// Set by setInitialEffectState; until then animate queues requests instead of starting tweens.
    /// </summary>
    private bool modelLoaded;
    /// <summary>
    /// Base sorting order, assigned once as the current object count times 100 (for example 300
    /// with three registered objects). The SVG sprite and the circle draw at +1 and the tooltip at
    /// +2.
    /// </summary>
    private int? renderOrder = null;
    /// <summary>
    /// Guards the render-then-reinit cycle in Init for question, text and timer objects, so the
    /// second pass goes on to normal setup.
    /// </summary>
    private bool initialRenderCompleted = false;
    private bool toolTipSet;
    /// <summary>
    /// Set by SceneReady; WaitToShowModel polls it before changing model visibility.
    /// </summary>
    private bool sceneReady;
    /// <summary>
    /// Latest visibility requested through ShowModel; only the value current when the scene becomes
    /// ready is applied.
    /// </summary>
    private bool modelVis;
    /// <summary>
    /// Lets the motion path call Show once on entering its time range and once on leaving it.
    /// </summary>
    private bool shownInMotion;
    private int disableState;
    private bool isHoverering;
    /// <summary>
    /// World rotation of inner, captured after model setup; resetSpin restores it for
    /// spin-interactive objects.
    /// </summary>
    Quaternion spinReset;
    /// <summary>
    /// Box collider added to a loaded model. Once it is set, updateCanvasState toggles it instead
    /// of the canvas and destroys the canvas object.
    /// </summary>
    private BoxCollider coll;
    public event System.Action onObjectReady;
    public string getId() {
        return id;
    }
    public ObjectData getObjData() {
        return objData;
    }
    /// <summary>
    /// Restores the stored 2D offset with X negated, the same placement Init uses for grouped and
    /// choice objects. Does nothing when either offset is NaN.
    /// </summary>
    internal void resetOffsetPos() {
        if (!(Double.IsNaN(objData.offsetX) || Double.IsNaN(objData.offsetY))) {
            this.transform.localPosition = new Vector3(-(float)objData.offsetX, (float)objData.offsetY, 0);
        }
    }
    void Start()
    {
        videoPlayer = GetComponent<VideoPlayer>();
        audioSource = GetComponent<AudioSource>();
    }

	/// <summary>
	/// One running effect kept in animationStack: Update steps tween, calls onUpdate each frame,
	/// and calls onComplete once the tween reports Stopped. completedSpins counts finished turns
	/// for spin effects, and stopSpinning ends the repeat loop after the current turn.
	/// </summary>
	class runtime_animation {
		public bool stopSpinning;
		public TinyTween.ITween tween;
		public System.Action onComplete, onUpdate;
		public int completedSpins = -1;
		public AnimationData props;
	}
	/// <summary>
	/// Holds at most one entry per animation type; starting a new effect of the same type stops and
	/// replaces the old one.
	/// </summary>
	Dictionary<AnimationData.AnimType, runtime_animation> animationStack = new Dictionary<AnimationData.AnimType, runtime_animation>();
	/// <summary>
	/// Names of glTF animation states frozen at speed 0, so a later autostart request can resume
	/// them instead of restarting them.
	/// </summary>
	List<string> stoppedAnimations = new List<string>();
    // Update is called once per frame
    void Update()
    {
        // There is nothing to drive until Init has assigned the data.
        if(objData == null) {
            return;
        }
        // Hide fade: the tween value drives the volume for audio, both the direct audio volume and
        // the opacity for video, and the opacity for everything else.
        if(fadeOut != null) {
            fadeOut.Update(Time.deltaTime);
            if(objData.type == ObjType.AUDIO) {
                audioSource.volume = fadeOut.CurrentValue;
            }
            else if(objData.type == ObjType.VIDEO) {
                videoPlayer.SetDirectAudioVolume(0, fadeOut.CurrentValue);
                updateRuntimeOpacity(fadeOut.CurrentValue);
            }
            else {
                updateRuntimeOpacity(fadeOut.CurrentValue);
            }
            // When the fade finishes, the object is deactivated unless it is audio, group or
            // layer, and playing media is stopped and rewound. The pending hide callback then runs
            // once and is cleared, so Show accepts requests again.
            if(fadeOut.State == TinyTween.TweenState.Stopped) {
                fadeOut = null;
                if(!bAlwaysActive) {
                    gameObject.SetActive(false);
                }
                if(objData.type == ObjType.VIDEO && videoPlayer.isPlaying) {
                     PlayMedia(false, true); //stop.
                }
                if(objData.type == ObjType.AUDIO && audioSource.isPlaying) {
                     PlayMedia(false, true); //stop.
                }
                if(onHideCompleted != null) {
                    onHideCompleted();
                    onHideCompleted = null;
                }
            }
        }
        // Show fade; the object is reactivated each frame it runs so the fade stays visible.
        if(fadeIn != null) {
            fadeIn.Update(Time.deltaTime);
            if(!gameObject.activeSelf) {
                gameObject.SetActive(true);
            }
            updateRuntimeOpacity(fadeIn.CurrentValue);
            if(fadeIn.State == TinyTween.TweenState.Stopped) {
                fadeIn = null;
                if(onShowCompleted != null) {
                    onShowCompleted();
                }
            }
        }
        // Highlight fades for plain question choices, started by doHoverInActions and
        // doHoverOutActions.
        if(choiceFadeOut != null) {
            choiceFadeOut.Update(Time.deltaTime);
            updateRuntimeOpacity(choiceFadeOut.CurrentValue);
            if(choiceFadeOut.State == TinyTween.TweenState.Stopped) {
                choiceFadeOut = null;
            }
        }
        if(choiceFadeIn != null) {
            choiceFadeIn.Update(Time.deltaTime);
            updateRuntimeOpacity(choiceFadeIn.CurrentValue);
            if(choiceFadeIn.State == TinyTween.TweenState.Stopped) {
                choiceFadeIn = null;
            }
        }
        // Detects audio that ended on its own, meaning it is not paused yet not playing.
        // fireAudioOnDone sets the paused flag, so the actions fire once per playthrough rather
        // than every frame.
        if(objData.type == ObjType.AUDIO && !audioSourcePaused && !isPlayingAudio) {
            fireAudioOnDone("");
        }
		// Iterates a copy because onComplete handlers can remove entries from animationStack,
		// which would break enumeration of the live dictionary.
		foreach(var kvp in new Dictionary<AnimationData.AnimType, runtime_animation>(animationStack)) {
			runtime_animation runAnim = kvp.Value;
			if(runAnim.tween != null) {
				runAnim.tween.Update(Time.deltaTime);
				runAnim.onUpdate();
				if(runAnim.tween.State == TinyTween.TweenState.Stopped) {
					runAnim.onComplete();
				}
			}
		}
    }
    /// <summary>
    /// Audio is checked through the AudioSource and video through the VideoPlayer; timers and other
    /// types report false.
    /// </summary>
    internal bool IsPlayingMedia()
    {
        if (objData.type == ObjType.AUDIO && isPlayingAudio)
            return true;
        if (objData.type == ObjType.VIDEO && videoPlayer.isPlaying)
            return true;
        return false;
    }
    public bool isPlayingAudio {
        get {
            return audioSource.isPlaying;
        }
    }
    public bool isQuestionWithChoiceCards {
        get {
            return objData.type == ObjType.QUESTION && objData.appearance == QuestionAppearance.CHOICECARDS;
        }
    }
    public bool isLoadingMedia { get; private set; }

	/// <summary>
	/// Audio, group and layer objects stay active after a hide fade, and Init turns off their inner
	/// quad renderer.
	/// </summary>
	public bool bAlwaysActive {
		get {
			return this.objData.type == ObjType.AUDIO || this.objData.type == ObjType.GROUP || this.objData.type == ObjType.LAYER;
		}
	}


	public void Init(string id) {
		this.id = id;
		Debug.Log("Creating an object with id = " + id);
		TalnoFen.Iris.currentObjects.Add(id, this);
		ObjectData obj = TalnoFen.Iris.GetObjectById(id);
		Init(obj);
	}
	/// <summary>
	/// Objects with a score token re-render their texture one frame later whenever Iris raises a
	/// score change.
	/// </summary>
	public void OnScoreChange() {
		AsyncUtil.StartMyCoroutine(RenderImage());
	}
	/// <summary>
	/// Runs in up to two passes for question, text and timer objects: the first renders their image
	/// through ObjectData or the timer, then calls Init again with initialRenderCompleted set. The
	/// main pass sets sounds, sort order, placement, mesh and visibility, then loads content by
	/// type. Any exception is logged as a warning and the rest of setup is skipped.
	/// </summary>
	public void Init(ObjectData obj) {
		this.objData = obj;
		try {
            if (obj.type == ObjType.QUESTION && !this.initialRenderCompleted)
            {
                this.renderOrder = TalnoFen.Iris.currentObjects.Count * 100;
                obj.renderQuestion(delegate ()
                {
                    this.initialRenderCompleted = true;
                    this.Init(obj);

                });
                return;
            }
            if (obj.type == ObjType.TEXT && !this.initialRenderCompleted)
            {
                this.renderOrder = TalnoFen.Iris.currentObjects.Count * 100;
                obj.renderText(delegate ()
                {
                    this.initialRenderCompleted = true;
                    this.Init(obj);
                });
                return;
            }
            if (obj.type == ObjType.TIMER && !this.initialRenderCompleted)
            {
                this.renderOrder = TalnoFen.Iris.currentObjects.Count * 100;
                // The timer's update and done callbacks drive RenderTimer, the tick sound and the
                // object's actions.
                this.timer = new TalnoFen.Timer(obj.id, obj.time, obj.autoplay, this.OnTimerUpdate, this.OnTimerDone);
                this.RenderTimer(delegate
                {
                    this.initialRenderCompleted = true;
                    this.Init(obj);
                });
                return;
            }
            // The timer tick sound loads in the background; OnTimerUpdate plays nothing until the
            // clip arrives.
            if (obj.type == ObjType.TIMER && obj.src != null)
            {
                AsyncUtil.StartMyCoroutine(CreateAudioClip(obj.getSrc(), (AudioClip clip) => {
                    this.timerClip = clip;
                }));
            }
            if (obj.clickSound != null) {
                 // An assetId of "none" clears the default click clip instead of loading one; the
                 // hover sound below follows the same rule.
                 if(obj.clickSound.assetId == "none") {
                    clickClip = null;
                 } else {
                    AsyncUtil.StartMyCoroutine(CreateAudioClip(obj.clickSound.getSrc(), (AudioClip click) => {
                        clickClip = click;
                    }));
                 }
            }
            if (obj.hoverSound != null) {
                if(obj.hoverSound.assetId == "none") {
                    hoverClip = null;
                } else {
                    AsyncUtil.StartMyCoroutine(CreateAudioClip(obj.hoverSound.getSrc(), (AudioClip hover ) => {
                        hoverClip = hover;
                    }));
                }
            }

            var initSize = obj.getSize();
            float width = initSize.x, height = initSize.y;

            // Question and text objects keep the opacity from their first pass; all other types
            // start at their stored opacity.
            if (obj.type != ObjType.QUESTION && obj.type != ObjType.TEXT)
                updateRuntimeOpacity(obj.opacity);

            if (!renderOrder.HasValue) {
                renderOrder = TalnoFen.Iris.currentObjects.Count * 100;
            }
            inner.GetComponent<Renderer>().sortingOrder = renderOrder.Value;
            if (canvas != null)
                canvas.sortingOrder = renderOrder.Value;
            if (canvas != null)
                canvas.GetComponent<OVRRaycaster>().sortOrder = renderOrder.Value;
            inner.GetComponent<MeshRenderer>().enabled = !bAlwaysActive;

			// Register for runtime score changed events
			if(obj.hasScoreToken()) {
				TalnoFen.Iris.onScoreChangeHandlers += OnScoreChange;
			}

            // Choice and grouped objects sit at their 2D offset inside the parent, with X negated
            // and no rotation. Everything else is pushed out along Z by its distance, or to Z 1
            // for non-spatial audio, and given the fixed (-180, 0, 180) rotation.
            if(objData.type == ObjType.QCHOICE  || objData.type == ObjType.QCHOICECARD || objData.isGrouped()) {
                if(objData.type == ObjType.QCHOICE) {
                    inner.GetComponent<Renderer>().material.renderQueue = 4000;
                }
                if(!(double.IsNaN(objData.offsetX) || double.IsNaN(objData.offsetY))) {
                    transform.localPosition = new Vector3(-(float)objData.offsetX, (float)objData.offsetY, 0);
                }
                transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            } else {
                if(objData.type == ObjType.AUDIO && !objData.spatial) {
                    transform.localPosition = new Vector3(0f, 0f, 1);
                } else {
                    transform.localPosition = new Vector3(0f, 0f, (float)obj.distance);
                }
                transform.localEulerAngles = new Vector3(-180f, 0f, 180f);
            }

            // Without a model, only the Z component of rotation is applied, to both the quad and
            // the canvas; models get the full rotation in loadModel.
            if (!obj.hasModel) {
                inner.transform.localEulerAngles = new Vector3(0f, 0f, obj.rotation[2]); //export2DRot
                if (canvas != null) {
                    canvas.transform.localEulerAngles = new Vector3(0f, 0f, obj.rotation[2]);
                }
            }
            if (!Double.IsNaN(width) && !Double.IsNaN(height)) {
                if(canvas != null)
                    UpdateCanvasSize(width, height);
            }
            if (!Double.IsNaN(width) && !Double.IsNaN(height)) {
                outerCircle.transform.localScale = getCircleScale(width, height, 1f);
            }

            // Deactivated first so that Show sees a change of state and runs its activation or
            // fade path; if activeSelf already matched the request, Show would return early.
            gameObject.SetActive(false);
            Show(bAlwaysActive || obj.isInitiallyVisible());
            updateCanvasState();

            createMainMesh(width, height);
            string filePath = obj.getSrc();
            // Types whose content is a flat texture on the inner quad and whose size can be taken
            // from that texture.
            var imageTypeObject = (
                obj.type == ObjType.IMAGE ||
                obj.type == ObjType.HOTSPOT ||
                obj.type == ObjType.QUESTION ||
                obj.type == ObjType.TEXT ||
                obj.type == ObjType.TIMER ||
                obj.type == ObjType.QCHOICE ||
                obj.type == ObjType.QCHOICECARD
            );
            // When stored width or height is zero, takes the size from the texture through
            // getInitialSizeFromMedia (which also records origWidth and origHeight), then resizes
            // the canvas and rebuilds the quad.
            Action<Texture2D> fixZeroSize = (tex) => {
                if (imageTypeObject) {
                    if (objData.width == 0 || objData.height == 0) {
                        if (tex != null) {
                            var imgWidth = tex.width;
                            var imgHeight = tex.height;
                            var adjustedWidthHeight = getInitialSizeFromMedia(imgWidth, imgHeight);
                            width = adjustedWidthHeight.x;
                            height = adjustedWidthHeight.y;
                            if (canvas != null) {
                                UpdateCanvasSize(width, height);
                            }
                            createMainMesh(width, height);
                        }
                    }
                }
            };
            if (filePath != null || obj.srcBytes != null)
			{
				if (imageTypeObject && !obj.hasSvg && !obj.hasModel)
				{
                    // Applies the texture. Questions instantiate one child per choice and raise
                    // onObjectReady only when the last choice reports loaded; every other type
                    // raises it at the end of this callback.
                    Action<Texture2D> onImageLoaded = (Texture2D tex) =>  {
                        this.inner.GetComponent<Renderer>().material.SetTexture("_MainTex", tex);
                        if (obj.type == ObjType.QUESTION) {
                            var loaded = 0;
                            var imgPrefab = (GameObject)Resources.Load("TalnoFen/Prefabs/Image");
                            for (var i = 0; i < obj.choices.Length; i++) {
                                var choice = Instantiate(imgPrefab, inner.transform);
                                choice.GetComponent<ImagePrefab>().InitChild(obj.choices[i], delegate() {
                                    if (++loaded == obj.choices.Length) {
                                        this.onObjectReady();
                                    }
                                });
                            }
                        }

                        fixZeroSize(tex);
                        Debug.Log("Done Creating an object with id = " + this.id);
                        if (this.onObjectReady != null && this.objData.type != ObjType.QUESTION) {
                            this.onObjectReady();
                        }
                    };


                    if (obj.srcBytes != null) {
                        getTexture(obj.srcBytes, onImageLoaded);
                    } else {
                        getTexture(filePath, onImageLoaded);
                    }
				}
				else if (obj.hasSvg)
				{
					// Wraps everything between the opening svg tag and the closing tag in a g
					// element whose fill and stroke are the asset colour, so that colour applies
					// to all shapes inside before import.
					string xml = "";
					using (var reader = new StreamReader(filePath)) {
						xml = reader.ReadToEnd();
						var svgStartIndex = xml.IndexOf("<svg ");
						var svgOpenTag = xml.IndexOf('>', svgStartIndex);
						var svgCloseTag = xml.IndexOf("</svg", svgStartIndex);
						var svgTag = xml.Substring(svgOpenTag+1, svgCloseTag-svgOpenTag-1);
						svgTag = String.Format("<g fill=\"{1}\" stroke=\"{1}\">{0}</g>", svgTag, objData.assetColor);
						xml = xml.Substring(0, svgOpenTag+1) + svgTag + xml.Substring(svgCloseTag);
					}
					var sceneInfo = SVGParser.ImportSVG(new StringReader(xml));
					var tessOptions = new VectorUtils.TessellationOptions() {
						StepDistance = 100.0f,
						MaxCordDeviation = 0.5f,
						MaxTanAngleDeviation = 0.1f,
						SamplingStepSize = 0.01f
					};
					var sprite = VectorUtils.BuildSprite(VectorUtils.TessellateScene(sceneInfo.Scene, tessOptions), 667f, VectorUtils.Alignment.Center, Vector2.zero, 128);
					this.svg.sprite = sprite;
					this.svg.sortingOrder = renderOrder.Value+1;
					this.svg.flipX = true;
					// Missing width or height comes from the sprite's pixel size times
					// PIXEL_SCALE_FACTOR. The display scale is width over origWidth, or 1 when
					// origWidth is zero; for example, width 0.6 with origWidth 0.3 gives scale 2.
					var svgScale = 1d;
					if(objData.width == 0)
						objData.width = sprite.rect.width * PIXEL_SCALE_FACTOR;
					if(objData.height == 0)
						objData.height = sprite.rect.height * PIXEL_SCALE_FACTOR;
					if(objData.origWidth!=0)
						svgScale = objData.width/objData.origWidth;
					this.svg.gameObject.transform.localScale = new Vector3((float)svgScale, (float)svgScale, 1); //export3DScale
					if(obj.type == ObjType.HOTSPOT) {
                        if(this.canvas != null)
                            UpdateCanvasSize((float)objData.width, (float)objData.height);
					}
					this.onObjectReady();
				}
				else if (obj.type == ObjType.VIDEO)
				{
                    // The video and audio loaders run as coroutines and raise onObjectReady
                    // themselves.
                    AsyncUtil.StartMyCoroutine(CreateVideoPlayer(filePath, obj.autoplay, obj.loop));
				}
				else if (obj.type == ObjType.AUDIO)
				{
					// Marked paused before loading so that Update's end-of-audio check does not
					// fire actions for a source that has not started yet.
					this.audioSourcePaused = true;
                    AsyncUtil.StartMyCoroutine(CreateAudioPlayer(filePath, obj.audioAutoPlay(), obj.loop));
				}
                else if(obj.hasModel) {
                    loadModel(filePath, this.onObjectReady);
                }
			}
			else {

				// Objects with no file but with an asset id use a built-in icon from Resources;
				// the id must parse as an integer.
				if (filePath == null && obj.assetId != null) {
					if (obj.type == ObjType.IMAGE || obj.type == ObjType.HOTSPOT) {
					    AsyncUtil.StartMyCoroutine(getPredefinedAssetTexture(Int32.Parse(obj.assetId), (Texture2D tex) => {
					        this.inner.GetComponent<Renderer>().material.SetTexture("_MainTex", tex);
                            fixZeroSize(tex);
                            Debug.Log("Done Creating an object with id = " + this.id);
					        this.onObjectReady();
                        }));
                        return;
					}
				}
                // Choice-card questions have no texture of their own: they only build their choice
                // children and report ready after the last one loads.
                if(isQuestionWithChoiceCards) {
                    var loaded = 0;
                    var imgPrefab = (GameObject)Resources.Load("TalnoFen/Prefabs/Image");
                    for (var i = 0; i < obj.choices.Length; i++) {
                        var choice = Instantiate(imgPrefab, inner.transform);
                        choice.GetComponent<ImagePrefab>().InitChild(obj.choices[i], delegate() {
                            if (++loaded == obj.choices.Length) {
                                this.onObjectReady();
                            }
                        });
                    }
                }
				else if (this.objData.type == ObjType.GROUP || this.objData.type == ObjType.LAYER)
				{
					var imgPrefab = (GameObject)Resources.Load("TalnoFen/Prefabs/Image");
					if(obj.objects.Length>0) {
						this.instantiateGroupLayerChildren(imgPrefab, 0, () => {
							this.onObjectReady();
						});
					}
				}
				else
				{
					// Any other object without a source shows its untextured quad and is ready at
					// once.
					this.inner.GetComponent<Renderer>().material.SetTexture("_MainTex", null);
					this.onObjectReady();
				}
			}
		}
		catch (Exception ex) {
			Debug.LogWarning(ex);
		}
	}
	/// <summary>
	/// Loads children one at a time, each after the previous one reports done, and calls onDone
	/// when childIndex reaches the array length. Group children go under inner and are initialised
	/// from their data, so they move with the group. Layer children go under ObjectRoot and are
	/// initialised by id as independent scene objects.
	/// </summary>
	void instantiateGroupLayerChildren(GameObject prefab, int childIndex, System.Action onDone) {
		if(childIndex == this.objData.objects.Length) {
			onDone();
			return;
		}
		var childObj = this.objData.objects[childIndex];
		if(this.objData.type == ObjType.GROUP) {
			var g = Instantiate(prefab, this.inner.transform);
			g.GetComponent<ImagePrefab>().InitChild(childObj, () => {
				this.instantiateGroupLayerChildren(prefab, childIndex+1, onDone);
			});
		}
		else {
			var g = Instantiate(prefab, ObjectRoot.instance.transform);
			g.GetComponent<ImagePrefab>().Init(childObj.id, () => {
				this.instantiateGroupLayerChildren(prefab, childIndex+1, onDone);
			});
		}
	}
    /// <summary>
    /// Each of these four setters sets or clears one bit, then reapplies the collider and canvas
    /// state.
    /// </summary>
    internal void userDisable(bool disable) {
        if(disable) {
            disableState |= USER_DISABLED;
        } else {
            disableState &= ~USER_DISABLED;
        }
        updateCanvasState();
    }
    internal void draggingDisable(bool disable) {
        if(disable) {
            disableState |= DRAGGING_DISABLED;
        } else {
            disableState &= ~DRAGGING_DISABLED;
        }
        updateCanvasState();
    }
    internal void spinningDisable(bool disable) {
        if(disable) {
            disableState |= SPINNING_DISABLED;
        } else {
            disableState &= ~SPINNING_DISABLED;
        }
        updateCanvasState();
    }
    internal void setDropZoneFull (bool full) {
        if(full) {
            disableState |= DROPZONE_FULL;
        } else {
            disableState &= ~DROPZONE_FULL;
        }
        updateCanvasState();
    }
    internal bool isDisabled() {
        return disableState != 0;
    }
    /// <summary>
    /// Hotspots toggle their hit targets with the disabled state: the canvas when there is no
    /// model, otherwise the model's box collider, plus any collider on the canvas. All other types
    /// except question choices have every hit target turned off. Once the model collider exists,
    /// the canvas object is destroyed and canvas set to null, so later calls skip canvas work.
    /// </summary>
    internal void updateCanvasState() {
        var DISABLE_HOTSPOT_CASCADE = true;
        if(objData.type == ObjType.HOTSPOT) {
            if(canvas != null && (!objData.hasModel || !DISABLE_HOTSPOT_CASCADE))
                canvas.enabled = !isDisabled();
            else if(this.coll != null) {
                this.coll.enabled = !isDisabled();
            }
            if(canvas != null) {
                var collider = canvas.gameObject.GetComponent<Collider>();
                if(collider) {
                    collider.enabled = !isDisabled();
                }
            }
        }
        else if(objData.type != ObjType.QCHOICE && objData.type != ObjType.QCHOICECARD){
            if(canvas != null)
                canvas.enabled = false;
            if(this.coll != null) {
                this.coll.enabled = false;
            }
            if(canvas != null) {
                var collider = canvas.gameObject.GetComponent<Collider>();
                if(collider) {
                    collider.enabled = false;
                }
            }
        }
        if(DISABLE_HOTSPOT_CASCADE && this.coll != null && canvas != null) {
            UnityEngine.Object.Destroy(canvas.gameObject);
            if(canvas.gameObject.GetComponent<Collider>()) {
                UnityEngine.Object.Destroy(canvas.gameObject.GetComponent<Collider>());
            }
            this.canvas = null;
        }
    }

    internal void SceneReady() {
        sceneReady = true;
    }

    /// <summary>
    /// Unions the bounds of every descendant mesh and skinned mesh, scaling each size by the local
    /// scale of every ancestor up to g. Only sizes are scaled; each centre stays in its own mesh
    /// space. The loops assume g is an ancestor of every renderer found.
    /// </summary>
    private Bounds GetMaxBounds(GameObject g) {
        var b = new Bounds(Vector3.zero, Vector3.zero);
        var meshFilters = g.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter mf in meshFilters)
        {
            var mb = mf.mesh.bounds;
            
            var transform = mf.gameObject.transform.parent;
            while (transform != g.transform)
            {
                var sz = mb.size;
                sz.Scale(transform.transform.localScale);
                mb.size = sz;

                transform = transform.parent;
            }
            b.Encapsulate(mb);
        }
        var skinnedRenderers = g.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer r in skinnedRenderers)
        {
            var mb = r.localBounds;
            var transform = r.gameObject.transform.parent;
            while (transform != g.transform)
            {
                var sz = mb.size;
                sz.Scale(transform.transform.localScale);
                mb.size = sz;

                transform = transform.parent;
            }
            b.Encapsulate(mb);
        }
        return b;
    }

    /// <summary>
    /// Converts the renderer's world-space bounds centre into the model's local space.
    /// </summary>
    private Vector3 GetCenter(Renderer r, GameObject model) {
        var modelBounds = r.bounds;
        return model.transform.InverseTransformPoint(modelBounds.center);
    }

    /// <summary>
    /// On a cache hit, the placeholder glTF object is replaced by a clone of the cached prefab and
    /// the clone's box collider is removed, since a new one is added below. On a miss, the model
    /// loads from the URI and is cached. The model is then scaled so its bounds diagonal is 0.3
    /// units: bounds (0,0,0) to (2,1,2) give diagonal 3 and scale 0.1.
    /// </summary>
    async void loadModel(string filePath, System.Action onDone) {
        var modelCompoment = model.GetComponent<GLTFComponent>();
        if(TalnoFen.Iris.modelCacheHit(filePath)) {
            var modelPrefab = TalnoFen.Iris.getModelCacheModel(filePath);
            var transform = modelCompoment.gameObject.transform.parent;
            UnityEngine.Object.DestroyImmediate(modelCompoment.gameObject);
            modelCompoment = UnityEngine.Object.Instantiate(modelPrefab, transform).GetComponent<GLTFComponent>();
            model = modelCompoment.gameObject;
            UnityEngine.Object.DestroyImmediate(model.GetComponent<BoxCollider>());
        } else {
            inner.GetComponent<MeshRenderer>().enabled = false;
            modelCompoment.GLTFUri = filePath;
            modelCompoment.enabled=true;
            await modelCompoment.Load ();
            TalnoFen.Iris.addToModelCache(filePath, modelCompoment.gameObject);
        }

        var frame = inner.GetComponent<Renderer>();
        float modelSize = 0.3f;
        var boundsSize = Vector3.Distance(objData.boundsMin, objData.boundsMax);
        var boundsCenter = objData.boundsCenter;
        this.coll = model.AddComponent<BoxCollider>();
        var eventHandler = model.AddComponent<ModelEventHandler>();
        coll.size = new Vector3(objData.boundsMax.x-objData.boundsMin.x, objData.boundsMax.y-objData.boundsMin.y, objData.boundsMax.z-objData.boundsMin.z); //export3DScale
        coll.enabled = true;
        var scale = new Vector3(modelSize/boundsSize, modelSize/boundsSize, modelSize/boundsSize); //export3DScale
        model.transform.localScale = scale;
        // The bounds centre, with X negated, becomes the collider centre; scaled, it becomes the
        // negative offset that puts the model's centre at the local origin.
        var center = boundsCenter;
        center.x = -center.x;
        coll.center = center;
        center.Scale(scale);
        model.transform.localPosition = Vector3.zero - center;
        // Falls back to 1 when the current width is zero; width 0.6 with origWidth 0.3 doubles the
        // model.
        float scaleFactorToNormalize = objData.getSize().x != 0 ? objData.getSize().x/(float)objData.origWidth : 1;
        this.modelBase.transform.localScale = new Vector3(scaleFactorToNormalize, scaleFactorToNormalize, scaleFactorToNormalize); //export3DScale
        // Rotation is composed as X, then Y, then Z, and the result is saved as the pose that
        // resetSpin restores.
        inner.transform.localRotation = Quaternion.AngleAxis(objData.rotation[0], Vector3.right) * Quaternion.AngleAxis(objData.rotation[1], Vector3.up) * Quaternion.AngleAxis(objData.rotation[2], Vector3.forward); //export3DRot
        this.spinReset = inner.transform.rotation;
        if(objData.assetColor != null) {
            Color col;
            ColorUtility.TryParseHtmlString(objData.assetColor, out col);
            modelBase.GetComponentInChildren<MeshRenderer>().material.color = col;
        }
        updateCanvasState();
        onDone();
    }

    /// <summary>
    /// Formats seconds as m:ss. The left s is read before the compound assignment turns s into the
    /// remainder: for 125, 125 - 5 = 120 and 120/60 = 2, and since the remainder 5 is below 10 a
    /// zero is padded, giving "2:05".
    /// </summary>
    private string fmtMSS(int s)
    {   return (s-(s%=60))/60+(9<s?":":":0")+s; // copied from stack overflow
        // stackoverflow.com/questions/3733270/c-convert-seconds-to-minutes-and-seconds
    }
    /// <summary>
    /// Count-down timers show the remaining time: max 60 with 15 elapsed shows 45 and percent 0.75.
    /// ObjectData renders the image, then OnDrawComplete loads it onto the quad before onDone runs.
    /// When no timer exists nothing is drawn and onDone is not called.
    /// </summary>
    public void RenderTimer(System.Action onDone) {
        if (this.timer != null) {
            var obj = objData;
            var time = timer.GetTime();
            var maxTime = timer.GetMaxTime();
            var curTime = obj.countDown ? maxTime - time : time;
            float percent = (float)curTime / (float)maxTime;
            
            string cur = obj.showMinutes ? this.fmtMSS(curTime) : curTime.ToString();
            string max = obj.showMinutes ? this.fmtMSS(maxTime) : maxTime.ToString();
            objData.renderTimer(delegate() {
                this.OnDrawComplete();
                onDone();
            }, cur, max, percent);
        }
    }

    /// <summary>
    /// Autoplay is checked per type: audio uses audioAutoPlay(), while video and timer use their
    /// autoplay flag.
    /// </summary>
    internal void PlayAutoPlayMedia() {
        if ((objData.type == ObjType.AUDIO && objData.audioAutoPlay() ) ||
        (objData.type == ObjType.VIDEO && objData.autoplay ) ||
        (objData.type == ObjType.TIMER && objData.autoplay)) {
            Play();
        }
    }

	/// <summary>
	/// Returns a cached texture synchronously. Otherwise it reads the file asynchronously, decodes
	/// it, caches it under the path and then calls back, so the callback may run now or later.
	/// </summary>
	void getTexture(string filePath, System.Action<Texture2D> callback)
	{
		if (TalnoFen.Iris.textureCacheHit(filePath))
		{
			callback.Invoke(TalnoFen.Iris.getTextureCacheTexture(filePath));
		}
		else
		{
			AsyncUtil.AsyncFileRead(filePath, (bytes) =>
			{
                getTexture(bytes, (Texture2D tex) =>
                {
                    TalnoFen.Iris.addToTextureCache(filePath, tex);
                    callback.Invoke(tex);
                });
			});
		}
	}

    /// <summary>
    /// Decodes the bytes into a new ARGB32 texture; LoadImage resizes the 1x1 placeholder to the
    /// image's size.
    /// </summary>
    void getTexture(byte[] bytes, System.Action<Texture2D> callback) {
        // don't create mip maps for objects under 3d space (causes blurry textures at a distance) 
        var wantMipMaps = objData.type != ObjType.QUESTION && objData.type != ObjType.TEXT && !(objData.type == ObjType.TIMER);
        var tex = new Texture2D(1, 1, TextureFormat.ARGB32, wantMipMaps);
        ImageConversion.LoadImage(tex, bytes);
        tex.anisoLevel = 9;
        callback(tex);
    }

	/// <summary>
	/// The outer circle's diameter is the quad's diagonal plus 0.08: a 0.6 by 0.8 quad has diagonal
	/// 1.0 and gets scale 1.08.
	/// </summary>
	Vector3 getCircleScale(float width, float height, float distance)
	{	//export2DRot
		var diag = (float)Math.Sqrt(width * width + height * height);
		return new Vector3(diag + 0.08f, diag + 0.08f, distance);
	}

	/// <summary>
	/// Builds a quad centred on the origin, width by height. U runs from 1 at the left to 0 at the
	/// right, so the texture is mirrored horizontally; the two triangles share vertices 0 and 2.
	/// </summary>
	Mesh generatePlaneMesh(float width, float height)
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] {
			new Vector3 (-width / 2, -height / 2, 0), //export2DRot
			new Vector3 (width / 2, -height / 2, 0),
			new Vector3 (width / 2, height / 2, 0),
			new Vector3 (-width / 2, height / 2, 0)
		};
            mesh.uv = new Vector2[] {
			new Vector2(1, 0), new Vector2(0, 0),new Vector2(0, 1), new Vector2(1, 1)};
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };

		return mesh;
	}
	/// <summary>
	/// Models, SVGs and choice-card questions draw with other renderers, so their inner quad is
	/// left unchanged.
	/// </summary>
	void createMainMesh(float width, float height) {
		if(this.objData.hasModel || this.objData.hasSvg || isQuestionWithChoiceCards)
			return;
		var mf = this.inner.GetComponent<MeshFilter>();
		createMesh(mf, width, height);
	}
	void createMesh(MeshFilter mf, float width, float height)
	{
		mf.mesh = generatePlaneMesh(width, height);
		mf.mesh.RecalculateBounds();
		mf.mesh.RecalculateNormals();
	}
    /// <summary>
    /// Ignored while the scenario is paused and for questions and groups. Hover effects start only
    /// when the object is not disabled, but drop targets still register as the hovered drop spot.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
        if(Iris.scenarioIsPaused)
            return;
        
        if(objData.type == ObjType.QUESTION || objData.type == ObjType.GROUP) {
            return;
        }
        if(!isDisabled()) {
            isHoverering = true;
            doHoverInActions();
        }
        if(objData.interactive != null && objData.interactive.StartsWith("drop")) {
            PelrafenInteractiveComponent.setHoverDropSpot(this);
        }
    }

    /// <summary>
    /// Custom hover-in actions replace the default grow, which is 0.15 for choice cards and 0.3
    /// otherwise, making inner 1.15 or 1.3 times its size. Plain question choices also fade their
    /// highlight in. The hover clip reuses the sound manager's existing UI audio when there is one;
    /// otherwise a new one is started.
    /// </summary>
    void doHoverInActions() {
        Debug.Log("Hovering over object with id " + id);
        var isMultipleChoiceComponent = objData.parentQuestion != null && objData.parentQuestion.appearance == QuestionAppearance.CHOICECARDS;
        if(objData.hoverin != null) {
            TalnoFen.Iris.fireActions(objData.hoverin, id);
        } else if(objData.type != ObjType.QCHOICE || isMultipleChoiceComponent) {
            animate(new AnimationData(){ animType = AnimationData.AnimType.GROW, size = isMultipleChoiceComponent ? 0.15f : 0.3f });
        }
        if(objData.type == ObjType.QCHOICE && !isMultipleChoiceComponent) {
            this.choiceFadeIn = new FloatTween();
            this.choiceFadeIn.Start(0f, 1.0f, 0.3f, ScaleFuncs.QuadraticEaseInOut);
        }
        if(SoundManager.GetUISoundAudio(hoverClip)==null)
            SoundManager.PlayUISound(hoverClip);
        else
            SoundManager.GetUISoundAudio(hoverClip).Play();
        Haptics.Vibrate();
    }

    /// <summary>
    /// Hover-out runs when the object is enabled, or when a hover began before it was disabled, so
    /// a grow is still undone.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData) {
        if(Iris.scenarioIsPaused)
            return;
        if(objData.type == ObjType.QUESTION || objData.type == ObjType.GROUP) {
            return;
        }
        if(!isDisabled() || isHoverering) {
            isHoverering = false;
            doHoverOutActions();
        }
        if(objData.interactive != null && objData.interactive.StartsWith("drop")) {
            PelrafenInteractiveComponent.setHoverDropSpot(null);
        }
    }

    /// <summary>
    /// Without custom hover-out actions, an UNDO animation returns the effects to their initial
    /// state.
    /// </summary>
    void doHoverOutActions() {
        Debug.Log("No Longer over object with id " + id);
        var isMultipleChoiceComponent = objData.parentQuestion != null && objData.parentQuestion.appearance == QuestionAppearance.CHOICECARDS;
        if(objData.hoverout != null) {
            TalnoFen.Iris.fireActions(objData.hoverout, id);
        } else if (objData.type != ObjType.QCHOICE  || isMultipleChoiceComponent) {
            animate(new AnimationData(){ animType = AnimationData.AnimType.UNDO });
        }
        if(objData.type == ObjType.QCHOICE && !isMultipleChoiceComponent) {
            this.choiceFadeOut = new FloatTween();
            this.choiceFadeOut.Start(1f, 0, 0.3f, ScaleFuncs.QuadraticEaseInOut);
        }
    }

    /// <summary>
    /// Ignored while paused, for questions and groups, and during a hide fade. When enabled,
    /// hotspots set a runtime flag and send a click event. Question choices record the answer, and
    /// whether childIndex equals correctchoice, then fire that choice's action list under the
    /// question's id, and hide the question if autohide is set. Spin and drag endings run even when
    /// the object is disabled.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData) {
        if(Iris.scenarioIsPaused)
            return;
        if(objData.type == ObjType.QUESTION || objData.type == ObjType.GROUP ) {
            return;
        }
        if(fadeOut != null) {
            return;
        }

        if(!isDisabled()) {
            Debug.Log("Mouse Up on object with id " + id);
            if(objData.type == ObjType.HOTSPOT) {
                TalnoFen.Iris.setRuntimeFlag(objData.id, 2);
                TalnoFen.Iris.send("clicked", TalnoFen.Iris.currentScene.name + " - " + objData.name);
            }
            if(objData.parentQuestion != null) {
                TalnoFen.Iris.setQuestionAnswered(objData.parentQuestion.id, objData.childIndex, objData.parentQuestion.correctchoice == objData.childIndex);
            }
            TalnoFen.Iris.fireActions(objData.parentQuestion == null ? this.objData.actions : this.objData.parentQuestion.questionChoiceActions[this.objData.childIndex], objData.parentQuestion == null ? this.id : this.objData.parentQuestion.id);
            if(objData.parentQuestion != null && objData.parentQuestion.autohide) {
                (TalnoFen.Iris.currentObjects[objData.parentQuestion.id] as ImagePlane).Show(false);
            }
            if(SoundManager.GetUISoundAudio(clickClip)==null)
                SoundManager.PlayUISound(clickClip);
            else
                SoundManager.GetUISoundAudio(clickClip).Play();
            Haptics.Vibrate();
        }
        if(objData.interactive != null && objData.interactive == "spin") {
            PelrafenInteractiveComponent.endSpinDrag();
        }
        if(objData.interactive != null && objData.interactive.StartsWith("drag")) {
            PelrafenInteractiveComponent.dropDragItem();
        }
    }

    /// <summary>
    /// A disabled object ignores presses entirely. Otherwise, spin objects begin a spin drag, and
    /// objects whose interactive value is exactly "drag" become the drag item.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        if(isDisabled())
            return;
        if(Iris.scenarioIsPaused)
            return;
        if(!isDisabled()) {
            if(objData.type == ObjType.QUESTION || objData.type == ObjType.GROUP) {
                return;
            }
            Debug.Log("Mouse Down on object with id " + id);
            if(objData.interactive != null && objData.interactive == "spin") {
                PelrafenInteractiveComponent.beginSpinDrag(this);
            }
        }

        if(objData.interactive != null && objData.interactive == "drag") {
            PelrafenInteractiveComponent.setDragItem(this);
        }

    }

	/// <summary>
	/// Records the requested visibility and defers applying it until SceneReady has been called.
	/// </summary>
	void ShowModel(bool bShow)
	{
        modelVis = bShow;
		WaitToShowModel();
    }

    /// <summary>
    /// Polls every 25 ms. Each call made before the scene is ready starts its own poller, and all
    /// of them apply the latest modelVis. Showing also reapplies the initial effects.
    /// </summary>
    async void WaitToShowModel() {
        while(!sceneReady) {
            await System.Threading.Tasks.Task.Delay(25);
        }
        modelBase.SetActive(modelVis);
        gameObject.SetActive(modelVis);
        if(modelVis) {
            setInitialEffectState();
        }
    }

    /// <summary>
    /// Showing sets a runtime flag for all types except question choices. If the object is already
    /// in the requested state, or a hide with a callback is pending, only the callback runs.
    /// Otherwise the opposite fade is stopped first.
    /// </summary>
    public void Show(bool bShow, System.Action onCompleted = null, bool bDontRender = false) {
        if(bShow && objData.type != ObjType.QCHOICE && objData.type != ObjType.QCHOICECARD) {
            TalnoFen.Iris.setRuntimeFlag(objData.id, 1);
        }
        if (gameObject.activeSelf == bShow || onHideCompleted != null)
        {
            if (onCompleted != null)
                onCompleted();
            return;
        }
        var obj = objData;
        if (!bShow && fadeIn != null && fadeIn.State == TinyTween.TweenState.Running)
            fadeIn.Stop(TinyTween.StopBehavior.AsIs);
        if (bShow && fadeOut != null && fadeOut.State == TinyTween.TweenState.Running)
            fadeOut.Stop(TinyTween.StopBehavior.AsIs);
        if (bShow)
        {
            if(objData.type == ObjType.QUESTION) {
                TalnoFen.Iris.setQuestionStartTime(id);
            }
            // Models toggle through ShowModel and audio jumps to full volume. Other types activate
            // with opacity 0 and let setInitialEffectState animate up to the stored value.
            if(objData.hasModel) {
                ShowModel(true);
                if (onCompleted != null)
                    onCompleted();
            }
            else if (obj.type == ObjType.AUDIO)
            {
                audioSource.volume = 1;
                gameObject.SetActive(true);
                if (onCompleted != null)
                    onCompleted();
            }
            else
            {
                if (obj.type == ObjType.VIDEO) {
                    videoPlayer.SetDirectAudioVolume(0, 1f);
                    if(objData.autoplay)
                        PlayMedia(true, true); //reset to 1st frame.
                }
                gameObject.SetActive(true);
                if (objData.type != ObjType.LAYER)
                {
                    updateRuntimeOpacity(0);
                    setInitialEffectState(onCompleted);
                }
            }
        }
        else
        {
            // Hides start a 0.3 fade except for models, groups and layers. Groups, layers and
            // models run the callback at once; other types keep it until Update finishes the fade.
            if (objData.hasModel)
            {
                ShowModel(false);
            }
            else if (obj.type == ObjType.AUDIO)
            {
                fadeOut = new FloatTween();
                fadeOut.Start(audioSource.volume, 0, 0.3f, ScaleFuncs.QuadraticEaseOut);
            }
            else if (objData.type != ObjType.GROUP && objData.type != ObjType.LAYER)
            {
                if (obj.type == ObjType.VIDEO) {
                    // Video audio is set to full volume here; Update then lowers it with the fade
                    // value.
                    videoPlayer.SetDirectAudioVolume(0, 1f); //Better fade-out of AudioSource
                }
                fadeOut = new FloatTween();
                fadeOut.Start(runtimeOpacity, 0, 0.3f, ScaleFuncs.QuadraticEaseInOut);
            }
            if (objData.type == ObjType.GROUP || objData.type == ObjType.LAYER || objData.hasModel) {
                if (onCompleted != null)
                    onCompleted();
            } else {
                onHideCompleted = onCompleted;
            }
        }
    }

    /// <summary>
    /// Final alpha is own opacity times the parent's runtime opacity, so 0.5 under a parent at 0.8
    /// gives 0.4. It then recomputes each child present in currentObjects, so a parent fade carries
    /// down the tree. For choice-card questions, every ImagePlane in the hierarchy gets the same
    /// alpha. The parent, when set, must be present in currentObjects.
    /// </summary>
    void onOpacityChange() {
        float parentOpacity = 1f;
        if(objData.parent != null) {
            parentOpacity = (TalnoFen.Iris.currentObjects[objData.parent.id] as ImagePlane).runtimeOpacity;
        }
        var col = inner.GetComponent<Renderer>().material.color;
        inner.GetComponent<Renderer>().material.color = new Color(col.r, col.g, col.b, runtimeOpacity * parentOpacity);
        if(objData.objects!=null) {
            foreach(ObjectData child in objData.objects) {
                if(TalnoFen.Iris.currentObjects.Contains(child.id))
                    (TalnoFen.Iris.currentObjects[child.id] as ImagePlane).onOpacityChange();
            }
        }
        if(objData.type == ObjType.QUESTION && this.objData.appearance == QuestionAppearance.CHOICECARDS) {
            var choices = GetComponentsInChildren<ImagePlane>();
            foreach(var o in choices) {
                o.inner.GetComponent<Renderer>().material.color = new Color(col.r, col.g, col.b, runtimeOpacity * parentOpacity);
            }
        }
    }

    private void updateRuntimeOpacity(float newRuntimeOpacity)
    {
        runtimeOpacity = newRuntimeOpacity;
        onOpacityChange();
    }

    /// <summary>
    /// Waits for activation and then for any video or audio load before running the callback;
    /// neither wait has a time limit.
    /// </summary>
    IEnumerator WaitForMediaLoad(System.Action cb) {
        while(!gameObject.activeSelf) {
            yield return null;
        }
        while(isLoadingMedia) {
            yield return null;
        }
        cb();
    }

    /// <summary>
    /// Deferred until the media is ready, and playing also sets a runtime flag. When the player is
    /// already in the requested state, the method returns before the reset step, so rewinding
    /// happens only when the state changes. For audio the paused flag is kept here, so Update's
    /// end-of-clip check ignores deliberate pauses.
    /// </summary>
    void PlayMedia(bool bPlay, bool bReset = false) {
        AsyncUtil.StartMyCoroutine(WaitForMediaLoad(() => {
            if(bPlay) {
                TalnoFen.Iris.setRuntimeFlag(objData.id, 16);
            }
            if(objData.type == ObjType.VIDEO) {
                if(videoPlayer.isPlaying == bPlay) {
                    return;
                } else {
                    if(bPlay)
                        videoPlayer.Play();
                    else
                        videoPlayer.Pause();
                }
                if(bReset) {
                    videoPlayer.time = 0;
                }
            } else {
                if(audioSource.isPlaying == bPlay) {
                    return;
                }
                if(bPlay) {
                    audioSource.Play();
                    this.audioSourcePaused = false;
                } else {
                    this.audioSourcePaused = true;
                    audioSource.Pause();
                }
                if(bReset) {
                    audioSource.time = 0;
                }
            }
        }));
    }

    /// <summary>
    /// Maps the built-in ids -2 to -14 to icon textures under Resources; any other id falls back to
    /// the pin icon. Loads asynchronously and passes null when the asset is not a Texture2D.
    /// </summary>
    public IEnumerator getPredefinedAssetTexture( int assetId, System.Action<Texture2D> callback ) {
        string file;

        if(assetId == -2) {
            file = "TalnoFen/Images/alert";
        } else if (assetId == -3) {
            file = "TalnoFen/Images/arrowdown";
        } else if (assetId == -4) {
            file = "TalnoFen/Images/arrowleft";
        } else if (assetId == -5) {
            file = "TalnoFen/Images/arrowright";
        } else if (assetId == -6) {
            file = "TalnoFen/Images/arrowup";
        } else if (assetId == -7) {
            file = "TalnoFen/Images/close";
        } else if (assetId == -8) {
            file = "TalnoFen/Images/done";
        } else if (assetId == -9) {
            file = "TalnoFen/Images/menu";
        } else if (assetId == -10) {
            file = "TalnoFen/Images/play";
        } else if (assetId == -11) {
            file = "TalnoFen/Images/star";
        } else if (assetId == -12) {
            file = "TalnoFen/Images/restart";
        } else if (assetId == -13) {
            file = "TalnoFen/Images/stop";
        } else if (assetId == -14) {
            file = "TalnoFen/Images/pause";
        } else {
            file = "TalnoFen/Images/pin";
        }

        ResourceRequest request = Resources.LoadAsync(file);

        while (!request.isDone)
        {
            yield return null;
        }
        callback(request.asset as Texture2D);
    }

    /// <summary>
    /// Converts pixels to units, then shrinks uniformly if either cap is exceeded. 2000x1000
    /// becomes 3.0x1.5, and the factor min(0.633, 0.633) gives 1.9x0.95. 400x300 becomes 0.6x0.45
    /// and stays that size, since its factor of 2.11 is above 1. The result is also stored as
    /// origWidth and origHeight, which later scale ratios divide by.
    /// </summary>
    private Vector2 getInitialSizeFromMedia(int mediaWidth, int mediaHeight) {
        Vector2 size;
        size.x = PIXEL_SCALE_FACTOR * mediaWidth;
        size.y = PIXEL_SCALE_FACTOR * mediaHeight;
        var scaleFactor = Math.Min(MAX_INITIAL_WIDTH/size.x, MAX_INITIAL_HEIGHT/size.y);
        if(scaleFactor < 1) {
            size.x *= scaleFactor;
            size.y *= scaleFactor;
        }
        objData.origWidth = size.x;
        objData.origHeight = size.y;
        return size;
    }

    /// <summary>
    /// Hidden videos report ready immediately; visible ones report from the finally block after
    /// setup. The method waits for activation, prepares the URL, sizes from the first texture when
    /// dimensions are zero, wires loop-end to the object's actions, and plays.
    /// </summary>
    IEnumerator CreateVideoPlayer(string src, bool play, bool loop)
	{
        isLoadingMedia = true;
        try {
            if(!objData.isInitiallyVisible()) {
                this.onObjectReady();
            }
            while(!gameObject.activeSelf) {
                yield return null;
            }

			videoPlayer.enabled = true;
			audioSource.enabled = true;
			audioSource.volume = objData.volume;
			audioSource.spatialBlend = 1f;
			videoPlayer.url = src;
			videoPlayer.Prepare();
            videoPlayer.isLooping = loop;
			Debug.Log("Preparing Video");
			while (!videoPlayer.isPrepared)
			{
				yield return null;
			}
			Debug.Log("Done Preparing Video");
			if (objData.width == 0 || objData.height == 0)
			{
                Vector2 adjustedSize = getInitialSizeFromMedia(videoPlayer.texture.width, videoPlayer.texture.height);
                if(canvas != null)
				    canvas.transform.localScale = new Vector3(adjustedSize.x, adjustedSize.y, 1);
				createMainMesh(adjustedSize.x, adjustedSize.y);
			}
			videoPlayer.loopPointReached += fireVideoOnDone;
			var bPlayedFirstTime = false;
			// The first start is paused and stepped forward one frame, so a frame is shown without
			// playback running until PlayMedia plays it. isLoadingMedia is cleared by a timeout
			// after each start.
			videoPlayer.started += (VideoPlayer source) =>
			{
				if (!bPlayedFirstTime)
				{
					source.Pause();
					source.StepForward();
				}
				bPlayedFirstTime = true;
				AsyncUtil.setTimeout(300, () => {
                    isLoadingMedia = false;
                });
			};

			videoPlayer.Play();

            setInitialEffectState();
        } finally {
            if(objData.isInitiallyVisible()) {
                this.onObjectReady();
            }
        }
	}

    IEnumerator CreateAudioClip(string src, System.Action<AudioClip> onClipCreated)
    {
        var path = "file:///" + src.Replace('\\', '/');
        using (var www = new WWW(path))
        {
            while (!www.isDone)
                yield return null;

            onClipCreated(www.GetAudioClip(false, false));
        }
    }

    /// <summary>
    /// Non-autoplay audio reports ready before loading. Autoplay audio reports ready only after the
    /// clip has fully loaded, in the finally block that also clears isLoadingMedia so that
    /// PlayMedia can proceed. Spatial blend is set to 3D only for spatial objects.
    /// </summary>
    IEnumerator CreateAudioPlayer(string src, bool play, bool loop)
    {
        isLoadingMedia = true;
        try {
            audioSource.enabled = true;
            audioSource.volume = objData.volume;

            if(!objData.audioAutoPlay()) {
                this.onObjectReady();
            }

            var path = "file:///" + src.Replace('\\', '/');
            using (var www = new WWW(path))
            {
                while (!www.isDone)
                    yield return null;

                audioSource.clip = www.GetAudioClip(false, false);
                while(audioSource.clip.loadState != AudioDataLoadState.Loaded) {
                    yield return null;
                }
            }

            audioSource.loop = loop;
            if(objData.spatial)
                audioSource.spatialBlend = 1f;

            Debug.Log("Done Preparing Audio");
        } finally {
            isLoadingMedia = false;
            if(objData.audioAutoPlay()) {
                this.onObjectReady();
            }
        }
	}

    /// <summary>
    /// Ratio of current to original size on each axis; it is 1 when the size is unchanged.
    /// </summary>
    Vector3 getScale() {
        return new Vector3((float)(objData.width/objData.origWidth), (float)(objData.height/objData.origHeight), 1);
    }

    void UpdateCanvasSize(float width, float height) {
        canvas.transform.localScale = new Vector3(width, height, 1);
    }

    /// <summary>
    /// Callback after ObjectData renders a question, text or timer image. It resizes to the stored
    /// width and height, rebuilds the quad, and loads the rendered bytes (from srcBytes, otherwise
    /// from the source file) into a clamped texture. For questions, each call instantiates a choice
    /// child per choice under this transform.
    /// </summary>
    void OnDrawComplete() {
        var obj = objData;
        float width = (float)obj.width;
        float height = (float)obj.height;
        if(canvas != null)
            UpdateCanvasSize(width, height);
        createMainMesh((float)obj.width, (float)obj.height);
        byte[] bytes = obj.srcBytes;
        if(bytes == null)
            bytes = System.IO.File.ReadAllBytes(obj.getSrc());
        // don't create mip maps for objects under 3d space (causes blurry textures at a distance) 
        var wantMipMaps = obj.type != ObjType.QUESTION && obj.type != ObjType.TEXT && !(objData.type == ObjType.TIMER);
        var tex = new Texture2D(1, 1, TextureFormat.ARGB32, wantMipMaps);
        ImageConversion.LoadImage(tex, bytes);
        tex.anisoLevel = 9;
        tex.wrapMode = TextureWrapMode.Clamp;
        this.inner.GetComponent<Renderer>().material.SetTexture("_MainTex", tex);
        if(obj.type == ObjType.QUESTION) {
            for (var i = 0; i < obj.choices.Length; i++) {
                var choice = Instantiate(((GameObject)Resources.Load("TalnoFen/Prefabs/Image")), this.transform);
                choice.GetComponent<ImagePrefab>().InitChild(obj.choices[i], delegate() {});
            }
        }
    }

	/// <summary>
	/// Waits one frame, then re-renders only if the object is active: questions and text through
	/// ObjectData, everything else directly through OnDrawComplete.
	/// </summary>
	IEnumerator RenderImage() {
		yield return null;
		var obj = objData;
		if(this.gameObject.activeSelf) {
            if(obj.type == ObjType.QUESTION) {
                obj.renderQuestion(this.OnDrawComplete);
            } else if (obj.type == ObjType.TEXT) {
                obj.renderText(this.OnDrawComplete);
            }
            else {
                OnDrawComplete();
            }
		}
	}
    void fireVideoOnDone(VideoPlayer vp) {
        TalnoFen.Iris.fireActions(objData.actions, id);
    }

    /// <summary>
    /// Marks the audio as paused so that Update's end-of-clip check does not fire the actions
    /// again.
    /// </summary>
    void fireAudioOnDone(string stream) {
        this.audioSourcePaused = true;
        TalnoFen.Iris.fireActions(objData.actions, id);
    }
	/// <summary>
	/// Rebuilds the effects from the object's data, merged with a layer parent's effects. Opacity
	/// animates to the stored value, and the name card shows only when a name effect exists. Each
	/// axis either spins forever at its configured duration or, with spins -2, finishes its current
	/// turn and stops. Setting modelLoaded first makes these calls run now instead of queueing.
	/// </summary>
	public void setInitialEffectState(System.Action onComplete = null) {
        var initEffects = new EffectsData(objData.effects);
        modelLoaded = true;
        if(objData.parent != null && objData.parent.type == ObjType.LAYER) {
            initEffects.Merge(objData.parent.effects);
        }
        animate(new AnimationData(){ animType = AnimationData.AnimType.OPACITY, opacity = objData.opacity });
        animate(new AnimationData(){ animType = AnimationData.AnimType.NAME, hide = initEffects.name==null });
        if(initEffects.modelanim != null) {
            animate(new AnimationData(){ animType = AnimationData.AnimType.MODELANIM, anim_name = initEffects.modelanim.anim_name, loop = initEffects.modelanim.loop, autostart = initEffects.modelanim.autostart });
        }
        if(initEffects.spinx != null) {
            animate(new AnimationData(){ animType = AnimationData.AnimType.SPINX, spins = -1, dur = initEffects.spinx.dur });
        } else {
            animate(new AnimationData(){ animType = AnimationData.AnimType.SPINX, spins = -2, dur = 0.6f });
        }
        if(initEffects.spiny != null) {
            animate(new AnimationData(){ animType = AnimationData.AnimType.SPINY, spins = -1, dur = initEffects.spiny.dur });
        } else {
            animate(new AnimationData(){ animType = AnimationData.AnimType.SPINY, spins = -2, dur = 0.6f });
        }
        if(initEffects.spinz != null) {
            animate(new AnimationData(){ animType = AnimationData.AnimType.SPINZ, spins = -1, dur = initEffects.spinz.dur });
        } else {
            animate(new AnimationData(){ animType = AnimationData.AnimType.SPINZ, spins = -2, dur = 0.6f });
        }
        // The queue is emptied before it is replayed, so a queued UNDO, which calls this again,
        // does not replay it again.
        var waitingAnimations = arrWaitingAnimations;
        arrWaitingAnimations = new List<AnimationData>();
        waitingAnimations.ForEach(delegate(AnimationData animdata) {
            animate(animdata);
        });
        if(onComplete != null) {
            onComplete();
        }
	}

	/// <summary>
	/// Stops and removes every tween effect, and freezes each playing glTF animation state at speed
	/// 0, remembering its name for a later resume.
	/// </summary>
	public void stopAnimations()
	{
		foreach(var kvp in new Dictionary<AnimationData.AnimType, runtime_animation>(animationStack)) {
			if(animationStack[kvp.Key].tween != null) {
				animationStack[kvp.Key].tween.Stop(TinyTween.StopBehavior.AsIs);
				animationStack[kvp.Key].tween = null;
			}
			animationStack.Remove(kvp.Key);
		}

		var anims = this.model.GetComponent<GLTFComponent>().Animations;
		if(anims!=null) {
			foreach(var anim in anims) {
				foreach (AnimationState state in anim) {
					if(anim.IsPlaying(state.name)) {
						state.speed = 0;
						if(!this.stoppedAnimations.Contains(state.name))
							stoppedAnimations.Add(state.name);
					}
				}
			}
		}
	}

	/// <summary>
	/// Any running tween of the same type is stopped first. STOP halts everything. UNDO halts
	/// everything, fades the circle out, shrinks back to normal size with removal on completion,
	/// and reapplies the initial effects. MODELANIM drives glTF clips, and every other type builds
	/// a runtime_animation entry that Update steps; deleteFromStack decides whether finished
	/// entries are removed.
	/// </summary>
	public void doAnimation(AnimationData animation, bool deleteFromStack)
	{
		if(this.animationStack.ContainsKey(animation.animType) && animationStack[animation.animType].tween != null) {
			animationStack[animation.animType].tween.Stop(TinyTween.StopBehavior.AsIs);
			animationStack[animation.animType].tween = null;
			animationStack.Remove(animation.animType);
		}

		if(animation.animType == AnimationData.AnimType.STOP) {
			stopAnimations();
		} else if(animation.animType == AnimationData.AnimType.UNDO) {
			stopAnimations();
			doAnimation(new AnimationData() {
				animType = AnimationData.AnimType.CIRCLE,
				opacity = 0
			}, true);
			doAnimation(new AnimationData() {
				animType = AnimationData.AnimType.GROW,
				size = 0
			}, true);
			setInitialEffectState();
		}
		else if(animation.animType == AnimationData.AnimType.MODELANIM) {
			var modelComponent = this.model.GetComponent<GLTFComponent>();
			if(modelComponent != null && modelComponent.Animations != null) {
				// GLTFEvents components receive the done callbacks; one is added per animation
				// component if none exist yet.
				var eventComponents = new List<GLTFEvents>(model.GetComponentsInChildren<GLTFEvents>());
				if(eventComponents == null || eventComponents.Count == 0) {
					eventComponents = new List<GLTFEvents>();
					foreach(var anim in this.model.GetComponent<GLTFComponent>().Animations) {
						eventComponents.Add(anim.gameObject.AddComponent<GLTFEvents>());
					}
				}

				foreach(var anim in this.model.GetComponent<GLTFComponent>().Animations) {
					// A null name stops the clip, and an autostart request for a frozen clip
					// resumes it. Otherwise non-looping clips play once, non-autostart clips
					// cross-fade in and are frozen in a timeout callback, and autostart clips
					// cross-fade over 0.3.
					if(animation.anim_name == null) {
						anim.Stop();
					} else {
						anim.enabled = true;
						if(animation.autostart && this.stoppedAnimations.Contains(animation.anim_name) && anim[animation.anim_name].speed == 0) {
							anim[animation.anim_name].speed = 1;
							this.stoppedAnimations.Remove(animation.anim_name);
						} else {
							if(!animation.loop) {
								anim[animation.anim_name].wrapMode = WrapMode.Once;
							}
							if(!animation.autostart) {
								anim.CrossFade(animation.anim_name);
								AsyncUtil.setTimeout(0, () => {
									anim[animation.anim_name].speed = 0;									
									if(!this.stoppedAnimations.Contains(animation.anim_name))
										stoppedAnimations.Add(animation.anim_name);
								});
							} else {
								anim.CrossFade(animation.anim_name, 0.3f);
							}

							// When a one-shot clip ends, the object returns to its default model
							// animation if that is a different named clip.
							System.Action onAnimDone = () => {
								var initEffects = new EffectsData(this.objData.effects);
								if(!animation.loop) {
									if(initEffects.modelanim != null && initEffects.modelanim.anim_name != animation.anim_name && initEffects.modelanim.anim_name != null) {
										this.animate(new AnimationData(){ animType = AnimationData.AnimType.MODELANIM, anim_name = initEffects.modelanim.anim_name, loop = initEffects.modelanim.loop, autostart = initEffects.modelanim.autostart });
									}
								}
							};
							foreach(var evtComponent in eventComponents) {
								evtComponent.AddOnDoneEvent(animation.anim_name, onAnimDone);
							}
						}
						foreach(AnimationState state in anim) {
							state.speed = 1;
						}
						this.stoppedAnimations.Clear();
					}
				}
			}
		}
		else {
			runtime_animation animStackObj = new runtime_animation();
			animStackObj.tween = null;
			animStackObj.props = animation;
			if(this.animationStack.ContainsKey(animation.animType)) {
				this.animationStack.Remove(animation.animType);
			}
			this.animationStack.Add(animation.animType, animStackObj);
			// Spins tween the effect layer's angle down to -360, starting from the current angle
			// minus 360, or from 0 when the angle is 0.
			if(animation.animType == AnimationData.AnimType.SPINY || animation.animType == AnimationData.AnimType.SPINX || animation.animType == AnimationData.AnimType.SPINZ) {
				animStackObj.completedSpins = 0;
				Func<float> getCurrAngle = () => { return getEffectAngle(animation.animType); };


				float startAngle = getCurrAngle();
				float endAngle = -360F;
				// Shortens the first turn when the layer is partway round: at 270 degrees the
				// tween runs from -90 to -360 over 1 - 90/360 = 0.75 of the duration.
				float percComplete = startAngle == 0 ? 1 : 1f - Math.Abs(-360F + startAngle)/Math.Abs(endAngle);

				// With spins -2, a layer already at 0 is dropped at once. Otherwise the turn is
				// finished and not repeated, since one completed spin is not below -2.
				if (animation.spins == -2 && startAngle < 0.00000001f) {
					this.animationStack.Remove(animation.animType);
					return;
				}
				Action<float> start = (float dur) => {
					animStackObj.tween = new TinyTween.FloatTween();
					(animStackObj.tween as TinyTween.FloatTween).Start(getCurrAngle()==0 ? getCurrAngle() : (-360f+getCurrAngle()), endAngle, dur, ScaleFuncs.Linear);
				};
				// Each finished turn resets the layer to 0 and is counted. A new full-duration
				// turn starts while spins is -1 or the count is below spins, unless stopSpinning
				// is set.
				animStackObj.onComplete += () => {
					setEffectLayerRotation(animation.animType, 0);
					animStackObj.completedSpins++;
					if(animation.spins == -1 || animStackObj.completedSpins < animation.spins) {
						if(!animStackObj.stopSpinning) {
							(animStackObj.tween as TinyTween.FloatTween).Stop(TinyTween.StopBehavior.AsIs);
							start(animation.dur);
							return;
						}
					}
					animStackObj.tween = null;
					if(deleteFromStack) {
						this.animationStack.Remove(animation.animType);
					}
				};
				animStackObj.onUpdate = () => {
					setEffectLayerRotation(animation.animType, (animStackObj.tween as TinyTween.FloatTween).CurrentValue);
				};
				start(animation.dur*percComplete);
			}
			else if(animation.animType == AnimationData.AnimType.OPACITY) {
				// Fades from the current runtime opacity to the target over 0.2, writing through
				// updateRuntimeOpacity so children follow.
				System.Action start = () => {
					animStackObj.tween = new TinyTween.FloatTween();
					(animStackObj.tween as TinyTween.FloatTween).Start(this.runtimeOpacity, animation.opacity, 0.2f, ScaleFuncs.Linear);
				};
				animStackObj.onComplete += () => {
					animStackObj.tween = null;
					if(deleteFromStack) {
						this.animationStack.Remove(animation.animType);
					}
				};
				animStackObj.onUpdate = () => {
					updateRuntimeOpacity((animStackObj.tween as TinyTween.FloatTween).CurrentValue);
				};
				start();
			}
			else if(animation.animType == AnimationData.AnimType.GROW) {
				// Grow tweens a fraction that is added to 1. inner scales uniformly,
				// peripheralLayer scales on X and Y only, and size 0 restores normal size.
				System.Action start = () => {
					animStackObj.tween = new TinyTween.FloatTween();
					(animStackObj.tween as TinyTween.FloatTween).Start(growAnimScalePercent, animation.size, 0.2f, ScaleFuncs.Linear);
				};
				animStackObj.onComplete += () => {
					animStackObj.tween = null;
					if(deleteFromStack) {
						this.animationStack.Remove(animation.animType);
					}
				};
				animStackObj.onUpdate = () => {
					this.growAnimScalePercent = (animStackObj.tween as TinyTween.FloatTween).CurrentValue;
					this.inner.transform.localScale = new Vector3(1+growAnimScalePercent, 1+growAnimScalePercent, 1+growAnimScalePercent);
					var scale = this.peripheralLayer.transform.localScale;
					scale.x = 1+growAnimScalePercent;
					scale.y = 1+growAnimScalePercent;
					this.peripheralLayer.transform.localScale = scale;
				};
				start();
			}
			else if(animation.animType == AnimationData.AnimType.CIRCLE) {
				// The optional outline colour comes from an HTML colour string; the circle
				// sprite's alpha then tweens to the target opacity.
				if(animation.rgb != null) {
					Color col;
                	ColorUtility.TryParseHtmlString(animation.rgb, out col);
					this.GetComponentInChildren<Shape>().settings.outlineColor = col;
				}

				var renderer = GetComponentInChildren<Shape>().gameObject.GetComponent<SpriteRenderer>();
				renderer.sortingOrder = renderOrder.Value+1;
				System.Action start = () => {
					animStackObj.tween = new TinyTween.FloatTween();
					var color = renderer.color;
					(animStackObj.tween as TinyTween.FloatTween).Start(color.a, animation.opacity, 0.2f, ScaleFuncs.Linear);
				};
				animStackObj.onComplete += () => {
					animStackObj.tween = null;
					if(deleteFromStack) {
						this.animationStack.Remove(animation.animType);
					}
				};
				animStackObj.onUpdate = () => {
					var color = renderer.color;
					color.a = (animStackObj.tween as TinyTween.FloatTween).CurrentValue;
					Debug.Log(color.a);
					renderer.color = color;
				};
				start();
			}
			else if(animation.animType == AnimationData.AnimType.NAME) {
				// Skipped when the card is already in the requested state. Otherwise the tooltip
				// is rendered, once only, and faded while sliding by an eighth of the image
				// height.
				if(this.nameCardShowing == !animation.hide) {
					if(deleteFromStack) {
						this.animationStack.Remove(animation.animType);
					}
				} else {
					this.nameCardShowing = !animation.hide;
					renderTooltip(() =>  {
						System.Action start = () => {
							animStackObj.tween = new TinyTween.FloatTween();
							(animStackObj.tween as TinyTween.FloatTween).Start(0, 1, 0.2f, ScaleFuncs.Linear);
						};
						animStackObj.onComplete += () => {
							animStackObj.tween = null;
							if(deleteFromStack) {
								this.animationStack.Remove(animation.animType);
							}
						};
						tooltip.GetComponent<Renderer>().sortingOrder = renderOrder.Value+2;
						animStackObj.onUpdate = () => {
							float v = (animStackObj.tween as TinyTween.FloatTween).CurrentValue;
							var color = tooltip.GetComponent<Renderer>().material.color;
							color.a = animation.hide ? 1-v : v;
							tooltip.GetComponent<Renderer>().material.color = color;
							var pos = tooltip.transform.localPosition;
							var imageSize = this.objData.getSize();
							// Height is half the tooltip height, plus three eighths of the image
							// height, plus 0.022, plus or minus up to another eighth: an image of
							// 0.8 with a tooltip of 0.1 gives 0.472 when fully shown and 0.272 at
							// the end of a hide.
							pos.y = (float)(objData.toolTipHeight/2 + imageSize.y/2/4*3 + 0.022 + (imageSize.y/2/4)*v * (animation.hide ? -1 : 1));
							tooltip.transform.localPosition = pos;
						};
						start();
					});
				}
			}
		}
	}

	/// <summary>
	/// Reads the same Euler component that setEffectLayerRotation writes for each spin type; Unity
	/// reports these angles in the range 0 to 360.
	/// </summary>
	float getEffectAngle(AnimationData.AnimType animType) {
		Vector3 vec = animType == AnimationData.AnimType.SPINX ? this.effectLayerXAxis.transform.localEulerAngles : (
			animType == AnimationData.AnimType.SPINY ? this.effectLayerYAxis.transform.localEulerAngles : this.effectLayerZAxis.transform.localEulerAngles
		);
		return animType == AnimationData.AnimType.SPINY ? vec.y : (animType == AnimationData.AnimType.SPINX ? vec.y : vec.z);
	}
	/// <summary>
	/// Writes the spin angle into the component that getEffectAngle reads, on the axis layer that
	/// matches the type.
	/// </summary>
	void setEffectLayerRotation(AnimationData.AnimType animType, float v) {
		Vector3 vec = animType == AnimationData.AnimType.SPINX ? this.effectLayerXAxis.transform.localEulerAngles : (
			animType == AnimationData.AnimType.SPINY ? this.effectLayerYAxis.transform.localEulerAngles : this.effectLayerZAxis.transform.localEulerAngles
		);
		if(animType == AnimationData.AnimType.SPINX)
			vec.y = v;
		if(animType == AnimationData.AnimType.SPINY)
			vec.y = v;
		if(animType == AnimationData.AnimType.SPINZ)
			vec.z = v;
		if(animType == AnimationData.AnimType.SPINX) {
			this.effectLayerXAxis.transform.localEulerAngles = vec;
		} else if(animType == AnimationData.AnimType.SPINY) {
			this.effectLayerYAxis.transform.localEulerAngles = vec;
		} else {
			this.effectLayerZAxis.transform.localEulerAngles = vec;
		}
	}

	/// <summary>
	/// Activates the tooltip. On first use it builds the tooltip quad and loads the texture from
	/// toolTipSrc, after ObjectData renders a tooltip image when toolTipSrc is missing. Rendering
	/// raises the tooltip by half the image height plus half the tooltip height plus 0.04. Once the
	/// tooltip is set, later calls call done at once.
	/// </summary>
	void renderTooltip(System.Action done) {

        System.Action render = () => {
            createMesh(this.tooltip.GetComponent<MeshFilter>(), (float)objData.toolTipWidth, (float)objData.toolTipHeight);
            getTexture( objData.toolTipSrc, (Texture2D tex) =>  {
                this.tooltip.GetComponent<Renderer>().material.SetTexture("_MainTex", tex);
                var position = tooltip.transform.localPosition;
                position.y += (float)(objData.height/2 + objData.toolTipHeight/2) + 0.04f;
                tooltip.transform.localPosition = position;
                this.toolTipSet = true;
                done();
            });

        };
		tooltip.SetActive(true);

        if (!this.toolTipSet && objData.toolTipSrc == null)
        {
            objData.renderTooltip(render);
        }
        else if (!this.toolTipSet)
        {
            render();
        }
        else
        {
            done();
        }
	}

	/// <summary>
	/// For layers, every effect except opacity goes to each child present in currentObjects, and
	/// UNDO also goes to the layer itself. Opacity on a layer, and every effect on other types, is
	/// applied here only; children follow opacity through onOpacityChange.
	/// </summary>
	public void animateHierarchy(AnimationData animation) {
		if(this.objData.type == ObjType.LAYER && animation.animType != AnimationData.AnimType.OPACITY) { // do anim on layer properties and on child level (not group)
			if(animation.animType == AnimationData.AnimType.UNDO) {
				this.animate(animation);
			}
			if(objData.objects!=null) {
				foreach(ObjectData child in this.objData.objects) {
					if(TalnoFen.Iris.currentObjects.Contains(child.id))
						(TalnoFen.Iris.currentObjects[child.id] as ImagePlane).animate(animation);
				}
			}
		} else {
			this.animate(animation);
		}
	}

	/// <summary>
	/// Queues the request until setInitialEffectState has run, then applies it with deleteFromStack
	/// false, so finished entries stay in animationStack until they are replaced.
	/// </summary>
	public void animate(AnimationData animation) {
        if(!modelLoaded) {
            arrWaitingAnimations.Add(animation);
            return;
        }
		this.doAnimation(animation, false);
	}

	public bool IsPlaying() {
		return IsPlayingMedia();
	}

	/// <summary>
	/// Play, Stop and Pause act only on timers, audio and video. Timers forward to their Timer, and
	/// media goes through PlayMedia, with Stop also rewinding.
	/// </summary>
	public void Play() {
		if(objData.type != ObjType.TIMER && objData.type != ObjType.AUDIO && objData.type != ObjType.VIDEO) {
			return;
		}
        if(objData.type == ObjType.TIMER) {
            this.timer.Play();
        } else {
		    PlayMedia(true);
        }
	}

	public void Stop() {
		if(objData.type != ObjType.TIMER && objData.type != ObjType.AUDIO && objData.type != ObjType.VIDEO) {
			return;
		}
        if(objData.type == ObjType.TIMER) {
            this.timer.Stop();
        } else {
		    PlayMedia(false, true);
        }
	}

	public void Pause() {
		if(objData.type != ObjType.TIMER && objData.type != ObjType.AUDIO && objData.type != ObjType.VIDEO) {
			return;
		}
		if(objData.type == ObjType.TIMER) {
            this.timer.Pause();
        } else {
		    PlayMedia(false);
        }
	}

	/// <summary>
	/// For count-down timers the given time is treated as remaining and converted: 50 with a max of
	/// 60 sets the timer to 10.
	/// </summary>
	public void SetTime(int time)
	{
		if(objData.type != ObjType.TIMER && objData.type != ObjType.AUDIO && objData.type != ObjType.VIDEO) {
			return;
		}
		if(objData.type == ObjType.TIMER) {
            var obj = objData;
			int maxTime = obj.time;
			this.timer.SetTime(obj.countDown ? maxTime-time : time);
        } else if (objData.type == ObjType.VIDEO) {
            this.videoPlayer.time = time;
        }
        else if( objData.type == ObjType.AUDIO) {
            this.audioSource.time = time;
        }
	}

    /// <summary>
    /// Reports the time to Iris and redraws the timer image while active. On ticks it plays the
    /// tick sound at the object's volume, if the clip has loaded and the timer is playing.
    /// </summary>
    public void OnTimerUpdate(string id, int time, bool isTick) {
        TalnoFen.Iris.OnTimerUpdate(objData, time);
        if(this.gameObject.activeSelf) {
            this.RenderTimer(() => {});
        }
        if(isTick && timerClip != null && timer.IsPlaying()) {
            if(SoundManager.GetUISoundAudio(timerClip)==null) {
                SoundManager.PlayUISound(timerClip, objData.volume);
            }
            else {
                SoundManager.GetUISoundAudio(timerClip).Play();
            }
        }
    }

    public void OnTimerDone(string id) {
        var obj = objData;
        TalnoFen.Iris.fireActions(obj.actions, obj.id);
    }

	void OnDestroy() {
        if(this.timer != null) {
		    timer.Dispose();
        }
	}
    /// <summary>
    /// Interpolates angles the short way round: when the end differs from the start by more than
    /// wrap, it is moved by a full 2*wrap turn. Going from 170 to -170 with wrap 180, -170 becomes
    /// 190, so the halfway point gives 180 instead of 0.
    /// </summary>
    float ymxb(float y1, float y2, float x1, float x2, float x, float wrap) {
        float diff = y2-y1;
        if(diff > wrap) {
            y2 = -wrap - (wrap-y2);
        } else if (diff < -wrap) {
            y2 = wrap - (-wrap-y2);
        }
        return ymxb(y1, y2, x1, x2, x);
    }
    /// <summary>
    /// Value at x on the straight line through (x1, y1) and (x2, y2), computed as slope and
    /// intercept; x1 must differ from x2.
    /// </summary>
    float ymxb(float y1, float y2, float x1, float x2, float x) {
        var m = (y2-y1)/(x2-x1);
        var b = (y1*x2-y2*x1)/(x2-x1);
        return m*x + b;
    }

    public bool isGrouped() {
        return objData.isGrouped();
    }

    /// <summary>
    /// Applies only to path objects that are neither grouped nor fixed. The path spans from begin
    /// to begin plus (count - 1) intervals; inside that span the object is shown when visInMotion
    /// is set, and outside it is hidden. Pitch and yaw are applied, negated, to the parent
    /// ImagePrefab's world rotation.
    /// </summary>
    public void updateMotionPath(float time) {
        var motionPath = objData.motionPath;
        var isGrouped = objData.isGrouped();
        var isFixed = objData.isFixed;
        var isGroup = objData.type == ObjType.GROUP;
        var p = this.gameObject.transform.parent.GetComponent<ImagePrefab>();
        if(motionPath != null && !isGrouped && !isFixed) {
            var begin = motionPath.begin;
            var interval = motionPath.interval;
            var end = begin + (motionPath.positions.Length-1) * interval;
            if(time >= begin && time <=end) {
                this.onShowInMotion();
                // Segment index: with begin 2, interval 0.5 and time 3.2, floor(1.2/0.5) = 2,
                // which falls between the keyframes at 3.0 and 3.5. At exactly the end time, the
                // index is the last keyframe and the else branch sets that pose directly.
                int currIdx = (int)System.Math.Floor((time-begin)/interval);
                if(currIdx+1 < motionPath.positions.Length && motionPath.positions[currIdx] != null && motionPath.positions[currIdx+1] != null) {
                    var positionData = motionPath.positions[currIdx];
                    var positionStartTime = begin + (currIdx)*interval;
                    var positionEndData = motionPath.positions[currIdx+1];
                    var positionEndTime = begin + (currIdx+1)*interval;
                    var newP = ymxb(positionData.p, positionEndData.p, positionStartTime, positionEndTime, time, 180);
                    var newY = ymxb(positionData.y, positionEndData.y, positionStartTime, positionEndTime, time, 180);
                    if(!isGroup && positionData.s.HasValue && positionEndData.s.HasValue) {
                        var newsx = ymxb(positionData.s.Value.x, positionEndData.s.Value.x, positionStartTime, positionEndTime, time);
                        var newsy = ymxb(positionData.s.Value.y, positionEndData.s.Value.y, positionStartTime, positionEndTime, time);
                        // Uniform scale from the interpolated X size divided by width, applied to
                        // all three axes.
                        var newScale = (float)(newsx/objData.width);
                        this.inner.transform.localScale = new Vector3(newScale, newScale, newScale);
                    }
                    if(positionData.r.HasValue && positionEndData.r.HasValue) {
                        var newrx = ymxb(positionData.r.Value.x, positionEndData.r.Value.x, positionStartTime, positionEndTime, time, 180);
                        var newry = ymxb(positionData.r.Value.y, positionEndData.r.Value.y, positionStartTime, positionEndTime, time, 180);
                        var newrz = ymxb(positionData.r.Value.z, positionEndData.r.Value.z, positionStartTime, positionEndTime, time, 180);
                        this.inner.transform.localRotation = Quaternion.AngleAxis(newrx, Vector3.right) * Quaternion.AngleAxis(newry, Vector3.up) * Quaternion.AngleAxis(newrz, Vector3.forward); //export2DRot
                    }
                    p.transform.eulerAngles = new Vector3(-newP, -newY, 0); //export2DRot
                } else if (currIdx < motionPath.positions.Length && motionPath.positions[currIdx] != null) {
                    var positionData = motionPath.positions[currIdx];
                    p.transform.eulerAngles = new Vector3(-positionData.p, -positionData.y, 0); //export2DRot
                    if(!isGroup && positionData.s.HasValue) {
                        this.inner.transform.localScale = new Vector3((float)(positionData.s.Value.x/objData.width), (float)(positionData.s.Value.y/objData.height), 1); //export2DScale
                    }
                }
            } else {
                onHideInMotion();
            }
        }

    }

    void onShowInMotion() {
        if(objData.motionPath.visInMotion && !shownInMotion) {
            shownInMotion = true;
            Show(true);
        }
    }

    void onHideInMotion() {
        if(objData.motionPath.visInMotion   && shownInMotion) {
            shownInMotion = false;
            Show(false);
        }
    }

    /// <summary>
    /// A drag item resting on a drop zone is reparented back and its drag-and-drop state is
    /// cleared.
    /// </summary>
    void resetDropPoint() {
        if(objData.interactive  != null && objData.interactive == "drag" && Iris.isDragItemOnAnyDropZone(this.id)) {
            PelrafenInteractiveComponent.reparentObjForDD(this, null);
            Iris.setDDState(this.id, null);
        }
    }
    void resetSpin() {
        if(objData.interactive  != null && objData.interactive == "spin") {
            inner.transform.rotation = spinReset;
        }
    }
    /// <summary>
    /// Returns the object to its starting interaction state: off any drop zone, with initial
    /// effects reapplied, the user-disable flag cleared and the spin pose restored. The other
    /// disable flags are left unchanged.
    /// </summary>
    public void reset() {
        resetDropPoint();
        setInitialEffectState(
            () => {
            });
        userDisable(false);
        resetSpin();
    }
}
