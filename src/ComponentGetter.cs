/*
 * Holds scene references assigned in the inspector so other scripts can reach them through the
 * singleton, plus the preview flag that CustomPlayerSettings sets from saved preferences and from
 * its toggle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;

public class ComponentGetter : Singleton<ComponentGetter>
{
    public static bool first = false;
    public Light sceneLight;
    public GameObject ARCamera;
    public Canvas mainCanvas;
    public RectTransform panelMain;
    public Transform parentHome;
    public GameObject joystik;
    public GameObject joystikLook;
    public AudioSource pandaVoice;
    public AudioSource newyearSource;
    public GameObject btnPhoto;
    public Button btnCancel;
    public bool previewMode = false;
    public TargetBehaviour targetHome;
    public Text textScore;
    public Text textSnow;
    public AudioSource bookMainThemeSource;
    public AudioSource dinosaursMainThemeSource;
    public Transform captureRegionTransform;
    public Animator arenaAnimator;
    public GameObject arenaObjectsToOff;
    public GameObject zooPartOff;

    public Text text1, text2;
    public Image imgIce;

    public AsyncLevelLoader asyncLevelLoader;

    private void Update()
    {
    }

    /// <summary>
    /// Called by CustomPlayerSettings when settings load and when its preview toggle changes.
    /// </summary>
    public void SetPreviewState(bool aNewState)
    {
        previewMode = aNewState;
    }
}
