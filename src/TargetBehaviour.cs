/*
 * Drives one printed page's augmented content from marker tracking. Tracking events set a flag
 * that Update polls. Update first feeds the target's projected screen bounds to a shared
 * TargetDetector scan. Once that scan ends, or the marker returns within the repaint window, it
 * starts a coroutine that captures the page image from the camera and activates a cached prefab
 * with it. A static two-entry TargetPrefabsLoader, shared by all targets, owns the spawned
 * instances and evicts the least recently used one. Losing the marker hides the content and
 * restarts scanning, or in preview mode leaves it up with a look-around script and a cancel button
 * until CancelPreview runs.
 */
using UnityEngine;
using System.Collections;
using Vuforia;
using System;
using System.Collections.Generic;

/// <summary>
/// Provides functionality for background image loading in cache, 
/// for loading of prefabs with specific type determines by AbstractTargetScene ancestors,
/// for mechanisms, that control user's hints etc.
/// Also used for pagination.(Marker detection)
/// </summary>
public class TargetBehaviour : MonoBehaviour, ITrackableEventHandler {

  /// <summary>
  /// Projection of the target onto the screen, built by getInfo and passed to
  /// TargetDetector.SetTargetBounds; corners and center are in normalized device coordinates, where
  /// the visible screen spans -1 to 1 on both axes.
  /// </summary>
  public struct TargetPosInfo
  {
    public Vector2 screenSpaceCenter;
    /// <summary>
    /// Holds CornerCount entries in the order of getInfo's local corners: (-x,-z), (+x,-z),
    /// (+x,+z), (-x,+z).
    /// </summary>
    public Vector2[] screenSpaceCorners;
    /// <summary>
    /// Unit vector from corner 0 to corner 3, in camera space.
    /// </summary>
    public Vector3 upVector;
    /// <summary>
    /// Unit normal from the cross product of the edges corner 0 to 1 and corner 0 to 2, in camera
    /// space.
    /// </summary>
    public Vector3 normalVector;
    /// <summary>
    /// True only when all four corners lie inside the -1..1 screen rectangle.
    /// </summary>
    public bool fitsIntoTheScreen;
    /// <summary>
    /// Sum of two triangle areas in device coordinates divided by 4, the area of the whole 2-by-2
    /// screen; Update requires more than 0.01.
    /// </summary>
    public float screenSpacePart;
    public float diffAngle; // частное между нормальное к таргету и ось Z. У идеального случая 180 градусов. Плохие входные параметры не детектируются таргет-детектором.
    public const int CornerCount = 4;


    /// <summary>
    /// Neutral value used when not tracking and to reset the detector's bounds when scanning
    /// restarts; each call allocates a fresh corner array, so results never share one.
    /// </summary>
    public static TargetPosInfo Default()
    {
      TargetPosInfo info = new TargetPosInfo();
      info.screenSpaceCenter = Vector2.zero;
      info.screenSpaceCorners = new Vector2[TargetPosInfo.CornerCount];
      for ( int i = 0; i < TargetPosInfo.CornerCount; ++i )
        info.screenSpaceCorners[i] = Vector2.zero;
      info.upVector = Vector3.zero;
      info.normalVector = Vector3.zero;
      info.fitsIntoTheScreen = false;
      info.screenSpacePart = 0.0f;
      info.diffAngle = 180.0f;

      return info;
    }
  };



  /// <summary>
  /// When left unassigned, Awake falls back to the object tagged TargetDetector.
  /// </summary>
  [SerializeField]
  private GameObject objectWithTargetDetector;


  /// <summary>
  /// Highest-priority content source in LoadAndSpawnPrefab; when set, the cache keys it by the
  /// prefab's name.
  /// </summary>
  public GameObject prefabObject;

  /// <summary>
  /// file path.
  /// </summary>
  public string prefabPath = string.Empty;

  ///indicates, that we are reloading now.
  private bool prefabLoading;


  /// <summary>
  /// Static, so every page shares one prefab cache of two instances; the OnDestroy of the last
  /// initialized TargetBehaviour clears it.
  /// </summary>
  private static TargetPrefabsLoader prefabsLoader;
  /// <summary>
  /// Counts targets whose Awake completed; paired with the decrement in OnDestroy so the shared
  /// loader lives as long as any initialized target.
  /// </summary>
  private static int initializedTargets;

  /// <summary>
  /// Seconds after a loss during which a re-found marker reuses the shown content and skips
  /// capture; e.g. lost at 10 s, found at 12 s is a repaint, found at 14 s is not.
  /// </summary>
  private float timeForRepaint = 3f;

  /// <summary>
  /// This variable is used to calculate preshow. Sends in OnTrackingFound function.
  /// </summary>
  [HideInInspector]
  public float prevLostTime = -1f;

  private const float ScreenSideIndent = 0f;
  /// <summary>
  /// Captures the page region from the camera image as the content's main texture.
  /// </summary>
  private CameraImageAccess cameraImageAccess;
  /// <summary>
  /// Content currently spawned for this target; it is owned by the shared loader, so clearing this
  /// reference does not destroy it.
  /// </summary>
  private GameObject prefabInstance;
  /// <summary>
  /// Parts toggled for eSplitParts content, taken from the scene controller's sceneObjectsToDisable
  /// during loading.
  /// </summary>
  private GameObject[] prefabInstanceDisablePart;
  private ImageTargetBehaviour targetBehaviour;
  private TargetDetector targetDetector;
  /// <summary>
  /// Set from the trackable's status; Update does nothing while it is false.
  /// </summary>
  private bool tracking;
  private bool sceneShows;//Indicates, that scene was loaded and shows now.
  /// <summary>
  /// Stays false if Awake returned early, so trackable events are ignored and OnDestroy leaves the
  /// shared counter alone.
  /// </summary>
  private bool initialized;
  
  [HideInInspector]
  public bool isNotPrefab;//indicates, that we change only texture.

  public PageMarkersLostTimeHolder markersHolder;

  //Indicates, that we can not disable prefab.
  //Used for example in firelly (In this scene we can not control Acitvity.SetActive function).
  public bool iDisablePrefabManual = false;
  public LookAtGameObject lookScript;

  /// <summary>
  /// Chooses how content is hidden: eTurnOffOnTrackingLost deactivates the whole instance,
  /// eSplitParts deactivates only the listed parts and the scene controller, and other values leave
  /// it active.
  /// </summary>
  public BehaviourType typeOfContent = BehaviourType.eTurnOffOnTrackingLost;

  /// <summary>
  /// When true, the size comes from the image target and capture uses this transform; when false,
  /// width and height drive the shared capture region transform.
  /// </summary>
  public bool autoSize = true;
  public float width = 29.7f;
  public float height = 21f;

  /// <summary>
  /// Set on the first detection, so a loss is timed only after the marker has been seen.
  /// </summary>
  private bool wasFounded = false;

  private bool isNeedStartScan = false;
  /// <summary>
  /// Raised on each loss so that Update logs the first scanning frame afterwards exactly once.
  /// </summary>
  private bool isNeedDebug=false;
  private string pageName;

  /// <summary>
  /// Time content was last shown; CancelPreview uses it to report how long the page was used.
  /// </summary>
  private float foundPageTime;

  /// <summary>
  /// Offsets of the capture region from the target along world X and world Z when autoSize is
  /// false.
  /// </summary>
  public float xOffset;
  public float yOffset;
  public float textureAspect;
  
  private Transform temporaryTransform;
  /// <summary>
  /// Cached transform of this target, which becomes the parent of spawned content.
  /// </summary>
  private Transform _transfrom;
  /// <summary>
  /// True while content stays on screen after a loss in preview; a repaint then skips
  /// OnTrackingFoundAction.
  /// </summary>
  private bool inPreview = false;
  public bool isLoadFromBundle = false;
  public string prefabNameInBundle;
  /// <summary>
  /// Set when a find reset the look script; OnTrackingLost enters preview only after such a find.
  /// </summary>
  private bool isFirst = false;

  /// <summary>
  /// Cleared by CancelPreview so the following OnTrackingLost takes the hiding path; that path sets
  /// it back to true.
  /// </summary>
  [HideInInspector]
  public bool isPreviewMode = true;

	// Use this for initialization
	void Awake () 
	{
        // A camera tagged RTTCamera must exist; each failed component lookup below logs and
        // returns before initialized is set.
        GameObject cameraRTTCamera = GameObject.FindWithTag("RTTCamera");
        //It's better to pass it using inspector.
		cameraImageAccess = cameraRTTCamera.GetComponent<CameraImageAccess>();
        if(cameraImageAccess == null)
        {
            Debug.LogError("CameraImageAccess component not found");
            return;
        }
        TrackableBehaviour behaviour = GetComponent<TrackableBehaviour>();
        if (behaviour == null)
        {
            Debug.LogError("TrackableBehaviour component not found");
            return;
        }
        // The handler is registered before the ImageTargetBehaviour check, but events stay ignored
        // until initialized is set at the end.
        behaviour.RegisterTrackableEventHandler(this);
        targetBehaviour = GetComponent<ImageTargetBehaviour>();
        if(targetBehaviour == null)
        {
            Debug.LogError("ImageTargetBehaviour component not found");
            return;
        }
        // Logs the missing assignment, then falls back to the object tagged TargetDetector.
        if(objectWithTargetDetector == null)
        {
          Debug.LogError("Object with Target Detector component not found");
          this.objectWithTargetDetector = GameObject.FindWithTag("TargetDetector");
        }
        targetDetector = objectWithTargetDetector.GetComponent<TargetDetector>();
        if(targetDetector == null)
        {
            Debug.LogError("TargetDetector component not found");
            return;
        }
        // The first target to wake creates the loader shared by all targets; it holds two
        // instances.
        if(prefabsLoader == null)
        {
            prefabsLoader = new TargetPrefabsLoader(2);
        }
        _transfrom = this.transform;

        // Without an assigned holder, the parent must carry a PageMarkersLostTimeHolder.
        if (!markersHolder)
        {
          markersHolder = _transfrom.parent.GetComponent<PageMarkersLostTimeHolder>();
        }
        
        // Reached only when every lookup succeeded.
        initialized = true;
        initializedTargets++;
        pageName = gameObject.name;
	}

  /// <summary>
  /// Destroying the last initialized target drops the shared cache without destroying its instances;
  /// the next target to wake creates a fresh loader.
  /// </summary>
  private void OnDestroy()
  {
    if(initialized && --initializedTargets == 0 && prefabsLoader != null)
    {
      prefabsLoader.Destroy();
      prefabsLoader = null;
    }
  }//OnDestroy

  /// <summary>
  /// Activate and try to find target.
  /// </summary>
  private void OnTrackingFound()
  {
    // A look script left over from preview is stopped and reset, and the cancel button is hidden;
    // isFirst records that this find may lead to preview on the next loss.
    if(lookScript)
    {
        lookScript.SetNull();
        lookScript.enabled = false;
        lookScript.isFinish = false;
        isFirst = true;
        Singleton<ComponentGetter>.Instance.btnCancel.gameObject.SetActive(false);
    }
    float currentTime = Time.time;
    // Outside the repaint window, or with no loss recorded (prevLostTime not positive), old
    // content that is still active is notified, hidden and dropped, so it is rebuilt with a fresh
    // capture.
    if ( !(currentTime < (prevLostTime + timeForRepaint) && prevLostTime > 0.0f ) )
    {
            if (prefabInstance != null && prefabInstance.activeSelf)
            {
                BaseSceneController controller = prefabInstance.GetComponent<BaseSceneController>();
                if (controller)
                {
                    controller.OnTrackingLostAction();
                }
                if (typeOfContent == BehaviourType.eTurnOffOnTrackingLost)
                {
                    prefabInstance.SetActive(false);
                }
                else if (typeOfContent == BehaviourType.eSplitParts && prefabInstanceDisablePart.Length > 0)
                {
                    for (int i = 0; i < prefabInstanceDisablePart.Length; i++)
                    {
                        if (prefabInstanceDisablePart[i] != null)
                        {
                            prefabInstanceDisablePart[i].SetActive(false);
                        }
                    }
                    if (controller)
                        controller.enabled = false;
                }

                // Dropping the reference makes the check below cancel any active cached content.
                prefabInstance = null;
            }
        }
    // With nothing active here, any active cached content, including another page's preview, is
    // cancelled through its owning target.
    if (prefabInstance == null || (prefabInstance != null && !prefabInstance.activeSelf))
    {
      prefabsLoader.DisableAllObjects();
    }
  }//OnTrackingFound

  /// <summary>
  /// Deactivate and restart scanner for finding for other Targets.
  /// </summary>
  private void OnTrackingLost()
  {
    sceneShows = false;
        // In preview the content stays visible; only after a find that reset the look script does
        // the script start orbiting this target's position and the cancel button appear.
        if (isPreviewMode && Singleton<ComponentGetter>.Instance.previewMode && prefabInstance != null)
        {
                if (lookScript != null && isFirst)
                {
                    lookScript.enabled = true;
                    lookScript.x = (transform.position.x);
                    lookScript.height = (transform.position.y);
                    lookScript.z = (transform.position.z);
                    if (Singleton<ComponentGetter>.Instance.btnCancel != null)
                    {
                        if (Singleton<ComponentGetter>.Instance.btnCancel.gameObject != null)
                        {
                            Singleton<ComponentGetter>.Instance.btnCancel.gameObject.SetActive(true);
                            // Removed first, so a loss after a find while previewing adds it once;
                            // CancelPreview and OnApplicationPause remove all listeners again.
                            Singleton<ComponentGetter>.Instance.btnCancel.onClick.RemoveListener(CancelPreview);
                            Singleton<ComponentGetter>.Instance.btnCancel.onClick.AddListener(CancelPreview);
                        }
                    }

                    inPreview = true;
                }
        }
        else
        {
        // Normal loss: the controller is notified and the content hidden as configured, except in
        // VR mode, where it stays visible.
        if (prefabInstance != null)
        {
            BaseSceneController controller = prefabInstance.GetComponent<BaseSceneController>();
            if (controller)
            {
                controller.OnTrackingLostAction();
            }
            if (!Singleton<ARController>.Instance.isVRMode)
            {
                if (typeOfContent == BehaviourType.eTurnOffOnTrackingLost)
                {
                    prefabInstance.SetActive(false);
                }
                else if (typeOfContent == BehaviourType.eSplitParts && prefabInstanceDisablePart.Length > 0)
                {
                    for (int i = 0; i < prefabInstanceDisablePart.Length; i++)
                    {
                        if (prefabInstanceDisablePart[i] != null)
                        {
                            prefabInstanceDisablePart[i].SetActive(false);
                        }
                    }
                    if (controller)
                        controller.enabled = false;
                }
            }
        }

        if (!Singleton<ARController>.Instance.isVRMode)
            Singleton<HelpController>.Instance.ShowFirstStep(false);

        // Preview is re-armed for the next find and the reference dropped; the instance itself
        // remains in the cache.
        isPreviewMode = true;
        prefabInstance = null;
        }
        // sceneShows was cleared at the start, so scanning always restarts here with default
        // bounds.
        StartScanAfterLost();
    }

  private void StartScanAfterLost()
  {
    if (sceneShows == false)
    {
      targetDetector.SetTargetBounds(TargetPosInfo.Default(), false);
      targetDetector.StartScan();
    }
  }


  /// <summary>
  /// Loads BackgroundImage into cache, depending on doesntNeedRepaint parameter.
  /// loads (or restore from cache) suitable prefab with current target name.
  /// loads texture as child MainTexture of target scene object
  /// </summary>
  /// <param name="doesntNeedRepaint">If  true, skip loading in cache.</param> 
  private IEnumerator LoadAndSpawnPrefab(bool doesntNeedRepaint)
  {
    // Stops Update from starting a second coroutine; every exit path below clears it, and it stays
    // set across the bundle download.
    prefabLoading = true;
    // Texture-only pages skip prefab loading and put the capture on a child AbstractTargetScene.
    if (isNotPrefab)
    {
      AbstractTargetScene script = this.GetComponentInChildren<AbstractTargetScene>();
      Vector2 targetSize = targetBehaviour.GetSize();
      Texture tex = cameraImageAccess.GetTargetTextureSecondSolution(this._transfrom,targetSize, textureAspect);
      script.SetMainTexture(tex);
      sceneShows = true;
      prefabLoading = false;
      yield break;
    }//if( isTextureOnly )
    // Content source priority: a direct prefab reference, then a bundle prefab name, then a
    // Resources path.
    if(prefabObject != null)
    {
      prefabInstance = prefabsLoader.Load(prefabObject);
    }
    else if (isLoadFromBundle || !String.IsNullOrEmpty(prefabNameInBundle))
    {
       GameObject templateOfObject=null;
       string prefabsBundleName = Singleton<DLCContentManager>.Instance.currentPrefabsBundle;
       // The template is fetched only on a cache miss; on a hit it stays null and Load returns the
       // cached instance.
       if (!prefabsLoader.isPrefabCached(prefabNameInBundle))
       {
            // Three sources in turn: a bundle already in memory, a locally cached bundle whose
            // version checks out, or an asynchronous download whose callback fills
            // templateOfObject before the coroutine resumes.
            if (Singleton<DLCContentManager>.Instance.IsBundleLoadedInMemory(prefabsBundleName))
            {
              Debug.Log("Bundle loaded. Load prefab from memory");
              templateOfObject = Singleton<DLCContentManager>.Instance.LoadGameObjectFromMemory<GameObject>(prefabsBundleName, prefabNameInBundle);
            }
            else
            {
              if(Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(prefabsBundleName))
              {
                Debug.Log("Bundle not loaded. Load prefab from cache with bundle");
                templateOfObject = Singleton<DLCContentManager>.Instance.LoadGameObject<GameObject>(prefabsBundleName, prefabNameInBundle);
              }
              else
              {
                Debug.Log("Bundle not loaded. Load bundle from server");
                yield return StartCoroutine(Singleton<DLCContentManager>.Instance.LoadGameObjectAsync(prefabsBundleName, prefabNameInBundle, delegate (GameObject loadedObject)
                {
                    templateOfObject = loadedObject;
                }));
              }
            }
        }//if
        prefabInstance = prefabsLoader.Load(prefabNameInBundle, true, templateOfObject);
        templateOfObject = null;
    }
    else
    {
      prefabInstance = prefabsLoader.Load(prefabPath);
    }

      // No instance means nothing to show; the flag is cleared and scanning is not restarted here.
      if (prefabInstance == null)
      {
          prefabLoading = false;
          yield break;
      }
      AbstractTargetScene targetScene = prefabInstance.GetComponent<AbstractTargetScene>();
      BaseSceneController sceneController = prefabInstance.GetComponent<BaseSceneController>();
      // Split-part content expects a BaseSceneController on the instance root.
      if (typeOfContent == BehaviourType.eSplitParts)
      {
        prefabInstanceDisablePart = sceneController.sceneObjectsToDisable;
        }
      if (targetScene != null)
      {
        foundPageTime = Time.time;
        //statistics
        UnityEngine.Analytics.Analytics.CustomEvent("Page found", new Dictionary<string, object> { { "Page name", this.pageName } });


        // Registers this target as the found marker of its page before the content is shown.
        markersHolder.foundedMarker = this;
        markersHolder.PageWasFound();
        
        Vector2 targetSize;
        if (autoSize)
        {
            targetSize = targetBehaviour.GetSize();
        }
        else {
            targetSize = new Vector2(width, height);
        }
        Texture tex=null;
        // Fresh finds capture the page; repaints reuse whatever texture the instance already
        // carries.
        if(!doesntNeedRepaint)
        {
            Transform captureTransfrom;

            // With autoSize off, the shared capture region is posed the same way getInfo poses it:
            // scaled uniformly by the larger of width and height, shifted by xOffset and yOffset,
            // and rotated like this target.
            if (autoSize)
            {
                captureTransfrom = this._transfrom;
            }
            else
            {
                captureTransfrom = Singleton<ComponentGetter>.Instance.captureRegionTransform;

                if (width < height)
                {
                    captureTransfrom.localScale = new Vector3(targetSize.y, targetSize.y, targetSize.y);
                }
                else
                {
                    captureTransfrom.localScale = new Vector3(targetSize.x, targetSize.x, targetSize.x);
                }

                captureTransfrom.position = new Vector3(this._transfrom.position.x + xOffset, this._transfrom.position.y, this._transfrom.position.z + yOffset);
                captureTransfrom.rotation = new Quaternion(this._transfrom.rotation.x, this._transfrom.rotation.y, this._transfrom.rotation.z, this._transfrom.rotation.w);
            }

            // A null capture falls through to the scan restart at the end instead of showing
            // content.
            tex = cameraImageAccess.GetTargetTextureSecondSolution(captureTransfrom, targetSize,textureAspect);
        if(tex != null)
        {
          sceneShows = true;
          // Parenting while keeping the world pose makes the content move with the target from
          // here on.
          prefabInstance.transform.SetParent(_transfrom, true);
          //clear all textures.
          targetScene.ClearMainTexture();
          targetScene.SetMainTexture(tex);
          ControlPrefabActivity(true);//set active true after generateTexture
          // Bundle content is loaded before OnTrackingFoundAction runs.
          if (isLoadFromBundle || !String.IsNullOrEmpty(prefabNameInBundle))
          {
            yield return StartCoroutine(sceneController.LoadContentFromBundle());
          }

          if (sceneController)
          {
            sceneController.OnTrackingFoundAction();
          }
          inPreview = false;
          prefabLoading = false;
          yield break;
        }
      }//if doesntNeedRepaint
      else 
      {
        // Repaint path: the content is shown again without capturing; OnTrackingFoundAction is
        // skipped when returning from preview, where the content never stopped.
        sceneShows = true;
        prefabInstance.transform.SetParent(_transfrom, true);
        ControlPrefabActivity(true);
        if (sceneController&&!inPreview)
        {
          sceneController.OnTrackingFoundAction();
        }
        inPreview = false;
        prefabLoading = false;
        yield break;
      }
    } else {
      Debug.LogError("Can not find TargetScene component");
    }
    // Reached when the instance has no AbstractTargetScene or the capture failed; the scan
    // restarts so the detector can try again.
    targetDetector.SetTargetBounds(TargetPosInfo.Default(), false);
    targetDetector.StartScan();
    prefabLoading = false;
  }//LoadAndSpawnPrefab function
  
    /// <summary>
    /// Shows or hides prefabInstance according to typeOfContent; prefabInstance must be non-null,
    /// and for eSplitParts the parts array must already be filled by LoadAndSpawnPrefab.
    /// </summary>
    private void ControlPrefabActivity(bool isNeedEnable)
    {
        if (typeOfContent == BehaviourType.eTurnOffOnTrackingLost)
        {
            prefabInstance.SetActive(isNeedEnable);
        }
        else if (typeOfContent == BehaviourType.eSplitParts && prefabInstanceDisablePart.Length > 0)
        {
            for (int i = 0; i < prefabInstanceDisablePart.Length; i++)
            {
                if (prefabInstanceDisablePart[i] != null)
                {
                    prefabInstanceDisablePart[i].SetActive(isNeedEnable);
                }
            }
            BaseSceneController controller = prefabInstance.GetComponent<BaseSceneController>();
            if (controller)
                controller.enabled = isNeedEnable;
        }
    }


    /// <summary>
    /// On pause, tears content down like a normal loss regardless of preview, removes every cancel
    /// button listener and restarts scanning, so resuming begins from a fresh scan.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            sceneShows = false;
            if (prefabInstance != null)
            {
                BaseSceneController controller = prefabInstance.GetComponent<BaseSceneController>();
                if (controller)
                {
                    controller.OnTrackingLostAction();
                }
                if (!Singleton<ARController>.Instance.isVRMode)
                {
                    if (typeOfContent == BehaviourType.eTurnOffOnTrackingLost)
                    {
                        prefabInstance.SetActive(false);
                    }
                    else if (typeOfContent == BehaviourType.eSplitParts && prefabInstanceDisablePart.Length > 0)
                    {
                        for (int i = 0; i < prefabInstanceDisablePart.Length; i++)
                        {
                            if (prefabInstanceDisablePart[i] != null)
                            {
                                prefabInstanceDisablePart[i].SetActive(false);
                            }
                        }
                        if (controller)
                            controller.enabled = false;
                    }
                }
            }

            if (!Singleton<ARController>.Instance.isVRMode)
                Singleton<HelpController>.Instance.ShowFirstStep(false);

            isPreviewMode = true;
            prefabInstance = null;


            Singleton<ComponentGetter>.Instance.btnCancel.gameObject.SetActive(false);
            Singleton<ComponentGetter>.Instance.btnCancel.onClick.RemoveAllListeners();
            targetDetector.SetTargetBounds(TargetPosInfo.Default(), false);
            targetDetector.StartScan();
        }
    }

    void Update()
    {

      float currentTime = Time.time;

      // True within timeForRepaint seconds of a recorded loss; e.g. prevLostTime 10 gives true
      // until 13 s.
      bool isNeedRepaint = currentTime < (prevLostTime + timeForRepaint) && prevLostTime > 0.0f;
      float deltaTimeAfterLost = currentTime - prevLostTime;

      // Two phases while tracking: when the scan has ended or a repaint is due, spawn content;
      // otherwise keep feeding the detector the target's screen bounds.
      if( tracking == true )
      {
        if( targetDetector.IsScanEnded() || isNeedRepaint )
        {
          
          isNeedStartScan = false;
          Singleton<HelpController>.Instance.HideHelp();
          // sceneShows and prefabLoading limit this to one coroutine per showing.
          if( !sceneShows && !prefabLoading )
          {
            StartCoroutine( LoadAndSpawnPrefab(isNeedRepaint) );
          }
        }
        else
        {
          if (!sceneShows && !isNeedRepaint)
          {
            if (isNeedDebug)
            {
              Debug.Log("START DOTS: deltaTime: " + deltaTimeAfterLost + ". Object: " + this.gameObject.name);
              isNeedDebug = false;
            }
            
            // Bounds count as acceptable when the target covers more than 1% of the screen and
            // every corner is visible; if the camera is also at the right angle, the detector is
            // told to stop at the end of its scan, otherwise the second help step is shown.
            TargetPosInfo info = getInfo();
            bool isNeedToContinue = info.screenSpacePart > 0.01 && info.fitsIntoTheScreen;

            targetDetector.SetTargetBounds(info, isNeedToContinue);//This fnc Mark Target Detected if it needed
            if (isNeedToContinue && Singleton<ARController>.Instance.IsCameraInRightAngle() == true)
            {
                targetDetector.StopScanOnEnd();
            }
            else
            {
                Singleton<HelpController>.Instance.ShowSecondStep();
            }


          }//if (!sceneShows && !isNeedRepaint)
        }//else
        
      }

    }//Update


    #region TrackableBehaviour

    /// <summary>
    /// Vuforia callback: DETECTED, TRACKED and EXTENDED_TRACKED count as found; any other status is
    /// a loss.
    /// </summary>
    public void OnTrackableStateChanged(
            TrackableBehaviour.Status previousStatus,
            TrackableBehaviour.Status newStatus)
    {
      if(!initialized)
      {
        return;
      }

        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            tracking = true;
            wasFounded = true;
            OnTrackingFound();
        }
        else
        {
            tracking = false;
            // A loss is timed only when content was shown; the page holder takes the time if
            // present, otherwise this target's prevLostTime does.
            if (wasFounded == true && sceneShows == true)
            {
              if (markersHolder)
              {
                markersHolder.SetLostTime(Time.time);
              }
              else
              {
                prevLostTime = Time.time;
              }
            }
            
            isNeedDebug = true;
            OnTrackingLost();
        }
    }
  #endregion //TrackableBehaviour

    

    /// <summary>
    /// Ends preview: reports usage time and disarms preview, so the following OnTrackingLost hides
    /// the content and restarts scanning; it also clears the cancel button.
    /// </summary>
    public void CancelPreview()
    {
        
        float usageTime = Time.time - foundPageTime;
        float minE = Mathf.Floor(usageTime / 60);
        float secE = Mathf.Floor(usageTime % 60);
        // Minutes plus seconds written as hundredths; e.g. 125 s gives 2 + 5/100 = 2.05.
        float tickTime = minE + (secE) / 100;
        
        // send Use time
        UnityEngine.Analytics.Analytics.CustomEvent("Unlock Book", new Dictionary<string, object> { { "Page name", this.pageName },
        { "Use time", tickTime }});

        isPreviewMode = false;
        inPreview = false;
        if (lookScript) {
            lookScript.SetNull();
        }

        Singleton<ComponentGetter>.Instance.btnCancel.gameObject.SetActive(false);
        Singleton<ComponentGetter>.Instance.btnCancel.onClick.RemoveAllListeners();
        OnTrackingLost();

    }
    
    /// <summary>
    /// Projects the target's outline through the main camera into device coordinates; returns
    /// Default when not tracking.
    /// </summary>
    private TargetPosInfo getInfo()
    {
      TargetPosInfo result = TargetPosInfo.Default();
      if(tracking == true)
      {
        Vector2 targetSize;

        if (autoSize)
        {
            targetSize = targetBehaviour.GetSize();
        }
        else
        {
            targetSize = new Vector2(width, height);
        }

        // Local corners of a unit square in the XZ plane, with index 4 the center; the shorter
        // side is shrunk by the aspect so the longer side stays 1, e.g. 29.7 by 21 gives an aspect
        // of about 1.414 and z of about ±0.354.
        float targetAspect = (targetSize.x/targetSize.y);
        Vector2[] screenSpaceCorners = new Vector2[5];
        Vector3[] cameraSpaceCorners = new Vector3[5];
        Vector4[] corners_4D = new Vector4[5];

        corners_4D[0] = new Vector4( -0.5f, 0,  -0.5f, 1.0f); 
        corners_4D[1] = new Vector4(  0.5f, 0,  -0.5f, 1.0f);
        corners_4D[2] = new Vector4(  0.5f, 0,   0.5f, 1.0f);
        corners_4D[3] = new Vector4( -0.5f, 0,   0.5f, 1.0f);
        corners_4D[4] = new Vector4(  0.0f, 0,   0.0f, 1.0f);

        if (targetAspect <= 1)
        {
          for (int i = 0; i < corners_4D.GetLength(0); ++i)
          {
            corners_4D[i].x *= targetAspect;
          }
        }
        else
        {
          for (int i = 0; i < corners_4D.GetLength(0); ++i)
          {
            corners_4D[i].z /= targetAspect;
          }
        }
						
        Transform transform;
        // With autoSize off, scaling by the longer side turns the unit outline into the real size:
        // 29.7 by 21 gives x of ±14.85 and z of about ±10.5.
        if (autoSize)
        {
            transform = _transfrom;
        }
        else
        {
            transform = Singleton<ComponentGetter>.Instance.captureRegionTransform;

            if (width < height)
            {
                transform.localScale = new Vector3(targetSize.y, targetSize.y, targetSize.y);
            }
            else
            {
                transform.localScale = new Vector3(targetSize.x, targetSize.x, targetSize.x);
            }

            transform.position = new Vector3(this._transfrom.position.x + xOffset, this._transfrom.position.y, this._transfrom.position.z + yOffset);
            transform.rotation = new Quaternion(this._transfrom.rotation.x, this._transfrom.rotation.y, this._transfrom.rotation.z, this._transfrom.rotation.w);
        }
        // Model-view yields camera-space corners, then projection is applied; dividing by w gives
        // device coordinates, where -1..1 is on screen.
        Matrix4x4 tMtx = (Camera.main.worldToCameraMatrix * transform.localToWorldMatrix);
        Matrix4x4 pm_tm_matrix = ( Camera.main.projectionMatrix  * tMtx );
        

        for(int i = 0; i < 5; ++i)
        {
          Vector4 corner_2D = (pm_tm_matrix)*corners_4D[i];
          corner_2D /= (corner_2D.w);
          screenSpaceCorners[i] = new Vector2(corner_2D.x, corner_2D.y);
          Vector4 cornerCamera_3D = (tMtx)*corners_4D[i];
          cornerCamera_3D /= (cornerCamera_3D.w);
          cameraSpaceCorners[i] = new Vector3(cornerCamera_3D.x, cornerCamera_3D.y, cornerCamera_3D.z);
        }

        // Areas of triangles 0-1-2 and 3-1-2 from the cross-product formula; e.g. corners at ±0.5
        // give 0.5 each, so screenSpacePart is 1/4 = 0.25.
        float threeAndOneTriangle   = 0.5f*Mathf.Abs(    ( screenSpaceCorners[ 0 ].x - screenSpaceCorners[ 2 ].x) 
                                                    *  (  screenSpaceCorners[ 1 ].y - screenSpaceCorners[ 2 ].y)
                                                    -  (  screenSpaceCorners[ 0 ].y - screenSpaceCorners[ 2 ].y)
                                                    *  (  screenSpaceCorners[ 1 ].x - screenSpaceCorners[ 2 ].x));

        float threeAndTwoTriangle   = 0.5f*Mathf.Abs(      
                                                        ( screenSpaceCorners[ 3 ].x - screenSpaceCorners[ 2 ].x) 
                                                    *  (  screenSpaceCorners[ 1 ].y - screenSpaceCorners[ 2 ].y)
                                                    -  (  screenSpaceCorners[ 3 ].y - screenSpaceCorners[ 2 ].y)
                                                    *  (  screenSpaceCorners[ 1 ].x - screenSpaceCorners[ 2 ].x)
                                                  );
        Rect visibleScreenSpace = new Rect(-1.0f, -1.0f, 2.0f, 2.0f);

        result.screenSpaceCenter = screenSpaceCorners[4];
        for ( int i = 0; i < TargetPosInfo.CornerCount; ++i )
          result.screenSpaceCorners[i] = screenSpaceCorners[i];
        result.upVector     = (cameraSpaceCorners[3] - cameraSpaceCorners[0]).normalized;
        result.normalVector = Vector3.Cross( cameraSpaceCorners[1] - cameraSpaceCorners[0], 
                                             cameraSpaceCorners[2] - cameraSpaceCorners[0] ).normalized;
        // diffAngle is 180 when the computed normal points exactly along camera-space -Z, and
        // falls as the normal tilts away.
        result.diffAngle = 180 - Vector3.Angle(result.normalVector, new  Vector3(0.0f,0.0f,-1.0f));
        result.screenSpacePart = (threeAndOneTriangle + threeAndTwoTriangle) / 4.0f;
        // Every corner, not just the center, must lie inside the -1..1 rectangle.
        result.fitsIntoTheScreen = visibleScreenSpace.Contains(screenSpaceCorners[0]) && visibleScreenSpace.Contains(screenSpaceCorners[1])
                                 && visibleScreenSpace.Contains(screenSpaceCorners[2]) && visibleScreenSpace.Contains(screenSpaceCorners[3]);
      }
      return result;
    }


  void OnGUI()
  {
  }

}

/// <summary>
/// Provides caching for loaded GameObject;
/// </summary>
public class TargetPrefabsLoader: UnityEngine.Object
{
  /// <summary>
  /// Cache entry whose equality compares Path only; List.IndexOf uses that equality, so a probe
  /// node with a null GObject finds the stored entry.
  /// </summary>
  private class Node : System.IEquatable<Node>
  {
      public string Path
      {
          get;
          set;
      }
      public GameObject GObject
      {
          get;
          set;
      }
      public Node()
      {
      }

      public bool Equals(Node other)
      {
          if (other == null)
          {
              return false;
          }
          return this.Path == other.Path;
      }
  }

    private GameObject objectToLoadFromBundle;

    /// <summary>
    /// Ordered from least to most recently used: hits move to the end, and eviction takes index 0.
    /// </summary>
    private List<Node> cache = new List<Node>();
    
    private uint cacheSize = 4;

    private bool initialized;
    
    
    /// <summary>
    /// A size of 0 leaves the loader uninitialized, so both Load overloads return null.
    /// </summary>
    public TargetPrefabsLoader(uint cacheSize)
    {
        this.cacheSize = cacheSize;
        if (cacheSize == 0)
        {
            Debug.LogError("Cache size must be greater than 0");
            return;
        }
        initialized = true;
    }

    public void Destroy()
    {
      cache.Clear();
    }

    /// <summary>
    /// Lookup that does not change recency order.
    /// </summary>
    public bool isPrefabCached(string path)
    {
      Node node = new Node(){ Path = path, GObject = null };
      int index = cache.IndexOf(node);
      if (index >= 0)
      {
        return true;
      }
      else
      {
        return false;
      }
    }//isPrefabCached

    /// <summary>
    /// On a cache hit, moves the entry to the end and returns the existing instance, ignoring
    /// template. On a miss, instantiates the bundle template or the Resources prefab at path, and
    /// returns null with the cache unchanged if that fails.
    /// </summary>
    public GameObject Load(string path, bool isLoadFromBundle=false, GameObject template = null)
    {
      if (!initialized)
      {
        return null;
      }//if

      Node node = new Node(){ Path = path, GObject = null };
      int index = cache.IndexOf(node);
      if (index >= 0)
      {
        if (index < cache.Count - 1)
        {
          Node temp = cache[index];
          cache.RemoveAt(index);
          cache.Add(temp);
        }
        return cache[cache.Count - 1].GObject;
      }
      GameObject instance = null;
      if (isLoadFromBundle)
      {
        instance = Instantiate(template);
      }
      else 
      {
        UnityEngine.Object loaded = Resources.Load(path, typeof(GameObject));
        if (loaded != null)
          instance = (Instantiate(loaded) as GameObject);
      }
      
      if (instance == null)
      {
        return null;
      }

      node.GObject = instance;

      // A full cache evicts its oldest entry after releasing its controller and texture. With size
      // 2: loading A, B, then A gives [B, A]; loading C then destroys B, giving [A, C].
      if (cache.Count >= cacheSize)
      {
        Debug.Log("Object with path \"" + cache[0].Path + "\" is destroyed");
        BaseSceneController controller = cache[0].GObject.GetComponent<BaseSceneController>();
        if (controller)
        {
          controller.OnObjectDestroy();
        }

        AbstractTargetScene script = cache[0].GObject.GetComponent<AbstractTargetScene>();
        if (script)
        {
          script.ClearMainTexture();
        }
        GameObject.Destroy(cache[0].GObject);
        cache.RemoveAt(0);
      }//if
      
      Debug.Log("Object with path \"" + node.Path + "\" is loaded");

      cache.Add(node);

      return instance;
    }//Load

    /// <summary>
    /// Same policy as the path overload but keyed by the prefab's name, so distinct prefabs sharing
    /// a name share one entry.
    /// </summary>
    public GameObject Load(GameObject prefabObject)
    {
      if (!initialized)
      {
        return null;
      }//if

      Node node = new Node(){ Path = prefabObject.name, GObject = null };
      int index = cache.IndexOf(node);
      if (index >= 0)
      {
        if (index < cache.Count - 1)
        {
          Node temp = cache[index];
          cache.RemoveAt(index);
          cache.Add(temp);
        }
        return cache[cache.Count - 1].GObject;
      }
      GameObject instance = GameObject.Instantiate<GameObject>(prefabObject);
      
      if (instance == null)
      {
        return null;
      }

      node.GObject = instance;

      if (cache.Count >= cacheSize)
      {
        
        Debug.Log("Object with path \"" + cache[0].Path + "\" is destroyed");
        BaseSceneController controller = cache[0].GObject.GetComponent<BaseSceneController>();
        if (controller)
        {
          controller.OnObjectDestroy();
        }

        AbstractTargetScene script = cache[0].GObject.GetComponent<AbstractTargetScene>();
        if (script)
        {
          script.ClearMainTexture();
        }
        GameObject.Destroy(cache[0].GObject);
        cache.RemoveAt(0);
      }//if
      
      Debug.Log("Object with path \"" + node.Path + "\" is loaded");

      cache.Add(node);

      return instance;
    }//Load

    /// <summary>
    /// Each active cached instance is cancelled through the TargetBehaviour on it or its parents,
    /// which is the target it was parented to when shown.
    /// </summary>
    public void DisableAllObjects()
    {
      Node node = null;
      for ( int i = 0; i < cache.Count; ++i )
      {
        node = cache[ i ];
        if (node != null && node.GObject && node.GObject.activeSelf == true)
        {
          node.GObject.GetComponentInParent<TargetBehaviour>().CancelPreview();
        }
      }
    }
}//Cache
