/*
 * Persistent UI controller that reacts to every active-scene change. It decides whether the new
 * scene is a menu, builds the game canvas and starts the level for the game scene, and tells the
 * scene's music manager which song to play. It also wires tagged navigation buttons to actions by
 * their object names. GameManager and the player call ShowDialog and SetMuteMusic, and ShowDialog
 * also broadcasts EnterDialog or ExitDialog as quest events.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_Manager : MonoBehaviour
{
    public Dictionary<string, UnityAction> navButtonMap;

    public GameObject gameCanvasPrefab;

    private MusicManager musicManager;
    private TimerDisplay timerDisplay; // For ms resets
    [HideInInspector] public DialogDisplay dialogDisplay { get; private set; }

    private string sceneName;
    private bool isMenuScene;


    // Singleton
    public static UI_Manager instance { get; private set; }


    /// <summary>
    /// Relies on dialogDisplay, which is only set in the game scene; in menu scenes it is null.
    /// </summary>
    public void ShowDialog(bool show) {
        dialogDisplay.gameObject.SetActive(show);
        if (show) {
            EventManager.instance.questEvents.Trigger("EnterDialog", 0);
        } else {
            EventManager.instance.questEvents.Trigger("ExitDialog", 0);
        }
    }

    public void SetMuteMusic(bool isMute) {
        musicManager.SetMute(isMute);
    }


    public void LoadSceneByIndex(int sceneIndex) {
        SceneManager.LoadScene(sceneIndex);
    }
    public void ExitGame() {
        Application.Quit();
    }



    void Awake() {   
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Initialize();
        } else if (instance != this) {
            Destroy(gameObject);
        }                 
    }

    void Initialize() {
        // Registered once on the surviving instance, so the handler runs for every later scene
        // load.
        SceneManager.activeSceneChanged += ChangedActiveScene;

        // Map Buttons
        navButtonMap = new Dictionary<string, UnityAction>();
        // Scene indices follow the mapping noted above ChangedActiveScene.
        navButtonMap.Add("Button_Play", () => LoadSceneByIndex(3));  
        navButtonMap.Add("Button_About", () => LoadSceneByIndex(1));
        navButtonMap.Add("Button_Quit", () => ExitGame());   
        navButtonMap.Add("Button_MainMenu", () => LoadSceneByIndex(0));      
        navButtonMap.Add("Button_EndDialog", () => GameManager.instance.EndDialog());    
        navButtonMap.Add("Button_PlayAgain", () => LoadSceneByIndex(3));   
        navButtonMap.Add("Button_Controls", () => dialogDisplay.Controls());    
    }




    // scene0 = main 1= credits 2= results 3= game
    void ChangedActiveScene(Scene current, Scene next) {
        // Setup correct UI
        sceneName = next.name;
        // Any scene name other than these three is treated as the game scene.
        isMenuScene = sceneName == "Main" || sceneName == "Credits" || sceneName == "Results";

        string musicSource = null;

        if (isMenuScene) {
            // Remove players
            timerDisplay = null;
            dialogDisplay = null;
            musicSource = sceneName;            
        } else {
            // The canvas must exist before InitLevel, which looks up the Timer Panel by name, and
            // before SpawnPlayer, whose player calls StartDialog.
            InitGameUI();
            GameManager.instance.InitLevel();
            GameManager.instance.SpawnPlayer();
            musicSource = "PlayGame";
        }


        // Go Load Music - check if no text scene was loaded and use what was previously set for music
        GameObject musicManagerObject = GameObject.Find("Music Manager");
        // If the new scene has no Music Manager, the reference becomes null and no song is chosen.
        musicManager = musicManagerObject != null ? musicManagerObject.GetComponent<MusicManager>() : null;
        if (musicManager != null) {
            musicManager.songName = musicSource;
        }



        // Add Button Events
        GameObject[] navButtons = GameObject.FindGameObjectsWithTag("NavButton");
        foreach (var buttonObj in navButtons) {
            // Every object tagged NavButton must be named after a key in navButtonMap, because the
            // dictionary indexer throws for an unknown name. Listeners are cleared first so a
            // button cannot get the same action twice.
            UnityAction clickEvent = navButtonMap[buttonObj.name];
            var uiButton = buttonObj.GetComponent<Button>();
            if (uiButton != null) {
                uiButton.onClick.RemoveAllListeners();
                uiButton.onClick.AddListener(clickEvent);
            }
        }


        // Hide the dialog on changed scene, let StartDialog handle it on the first load
        if (dialogDisplay != null) {
            dialogDisplay.gameObject.SetActive(false);
        }
    }



    /// <summary>
    /// Timer Panel and Dialog Panel must be direct children of the canvas prefab, because
    /// Transform.Find with a plain name searches only direct children.
    /// </summary>
    void InitGameUI() {
        GameObject gameCanvas = Instantiate(gameCanvasPrefab, Vector3.zero, Quaternion.identity);

        // Scene Settings
        GameObject timerObject = gameCanvas.transform.Find("Timer Panel").gameObject;
        GameObject dialogObject = gameCanvas.transform.Find("Dialog Panel").gameObject;

        timerDisplay = timerObject.GetComponent<TimerDisplay>();
        dialogDisplay = dialogObject.GetComponent<DialogDisplay>();
    }
}
