/*
 * Holds game-wide state that outlives scene loads: the inventory shown through photo booths, the
 * quest timer, and the audio and mouse settings. Scene setup calls InitLevel and SpawnPlayer, and
 * the spawned player then calls InitInventory and the dialog methods. Inventory changes and timer
 * control arrive as named events from EventManager, subscribed in Start. While the timer runs, its
 * value is pushed to the TimerDisplay every frame.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class GameManager : MonoBehaviour
{
    public GameObject playerPrefab;


    public RenderTexture[] inventoryTextures;

    [HideInInspector] public GameItem[] inventoryItems;
    [HideInInspector] public bool isVictory = false; // Pause dialog when game over
    [HideInInspector] public bool isMuted = false; // Audio

    [HideInInspector] public bool isMusicMuted = false; // Music
    [HideInInspector] public bool isMouseVerticalFlip = false; // Mouse Up is Up / Look, false looks down 
    


    private TimerDisplay timerDisplay;
    private float startTime;
    [HideInInspector] public float totalTime = 0.0f;
    private bool isTimer = false;

    [HideInInspector] public float bestTime = 0.0f;


    private PlayerController player;
    private PhotoBooth[] photoBooths;
    private int inventorySize;

    public static GameManager instance { get; private set; } 


    public void SpawnPlayer() {
        Transform spawn = GameObject.Find("Spawn Point").transform;
        GameObject player = Instantiate(playerPrefab, spawn.position, spawn.rotation);
        this.player = player.GetComponent<PlayerController>();
    }


    public void InitLevel() {
        timerDisplay = GameObject.Find("Timer Panel").GetComponent<TimerDisplay>();
        isVictory = false;
    }


    /// <summary>
    /// The slot count is whichever is fewer, tagged photo booths or render textures. With 4 booths
    /// and 3 textures, only the first 3 booths found get a texture and a slot. Booth order follows
    /// FindGameObjectsWithTag.
    /// </summary>
    public void InitInventory() {
        GameObject[] photoBoothObjects = GameObject.FindGameObjectsWithTag("PhotoBooth");

        int inventorySize = Mathf.Min(photoBoothObjects.Length, inventoryTextures.Length);
        photoBooths = new PhotoBooth[inventorySize];
        inventoryItems = new GameItem[inventorySize];
        for (int i = 0; i < inventorySize; i++) {
            var photoBooth = photoBoothObjects[i].GetComponent<PhotoBooth>();
            photoBooth.SetTarget(inventoryTextures[i]);
            photoBooths[i] = photoBooth;
        }
        this.inventorySize = inventorySize;
    }


    public void StartDialog() {
        player.SetDialogMode(true);
        UI_Manager.instance.ShowDialog(true);
    }

    public void EndDialog() {
        player.SetDialogMode(false);
        UI_Manager.instance.ShowDialog(false);
    }


    /// <summary>
    /// Fills the first empty slot and announces AddedToInventory. When every slot is full the item
    /// is dropped and no event fires. Nothing stops the same item from taking two slots.
    /// </summary>
    private void AddToInventory(GameItem item) {
        for (int i = 0; i < inventoryItems.Length; i++) {
            if (inventoryItems[i] == null) {
                photoBooths[i].SetItem(item);
                inventoryItems[i] = item;
                EventManager.instance.gameItemEvents.Trigger("AddedToInventory", item);
                return;
            }
        }
    }

    /// <summary>
    /// Clears only the first slot holding this item; an item not in the inventory is ignored.
    /// </summary>
    public void RemoveFromInventory(GameItem item) {
        for (int i = 0; i < inventoryItems.Length; i++) {
            if (inventoryItems[i] == item) {
                photoBooths[i].ClearItem();
                inventoryItems[i] = null;
                return;
            }
        }
    }


    /// <summary>
    /// Stops the timer first so totalTime keeps its final value across the scene change.
    /// </summary>
    public void ReturnToMenu() {
        EndTimer(0);
        UI_Manager.instance.LoadSceneByIndex(0);
    }


    private void StartTimer(int data) {
        startTime = Time.time;
        totalTime = 0;
        isTimer = true;
    }
    /// <summary>
    /// Resumes without losing elapsed time by backdating the start: with totalTime 40 at Time.time
    /// 100, startTime becomes 60.
    /// </summary>
    private void RestartTimer(int data) {
        startTime = Time.time - totalTime;
        isTimer = true;
    }
    private void EndTimer(int data) {
        UpdateTime();
        isTimer = false;
    }
    /// <summary>
    /// Positive seconds move the start later and cut elapsed time, while negative ones add to it.
    /// The start is never set past now, so elapsed time stays at least zero. With startTime 10, now
    /// 30 and seconds 5 the total becomes 15; with seconds 25 it becomes 0. The timer is left
    /// stopped afterwards.
    /// </summary>
    private void AdjustTimer(int seconds) {
        float newStart = startTime + seconds;
        float now = Time.time;
        startTime = newStart < now ? newStart : now;
        UpdateTime(true);
        isTimer = false;
    }
    
    /// <summary>
    /// Splits elapsed seconds for display: 125.4567 gives 456 ms, 5 s and 2 min. It needs
    /// timerDisplay, which InitLevel sets.
    /// </summary>
    private void UpdateTime(bool forceRefresh=false) {
        totalTime = Time.time - startTime;
        int ms = (int)(totalTime * 1000) % 1000;
        int sec = (int)(totalTime % 60);
        int min = (int)(totalTime / 60);

        timerDisplay.SetTimer(min, sec, ms, forceRefresh);
    }


    /// <summary>
    /// Subscribing here relies on EventManager having set its instance in Awake. The int sent with
    /// quest timer events is ignored by every handler except AdjustQuestTimer, where it is a number
    /// of seconds.
    /// </summary>
    void Start() {
        EventManager.instance.gameItemEvents.Subscribe("AddToInventory", AddToInventory);
        EventManager.instance.gameItemEvents.Subscribe("RemoveFromInventory", RemoveFromInventory);

        EventManager.instance.questEvents.Subscribe("StartQuestTimer", StartTimer);
        EventManager.instance.questEvents.Subscribe("RestartQuestTimer", RestartTimer );
        EventManager.instance.questEvents.Subscribe("EndQuestTimer", EndTimer);
        EventManager.instance.questEvents.Subscribe("AdjustQuestTimer", AdjustTimer);
    }

    void Update()
    {
        if (isTimer) {
            UpdateTime();
        }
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
    }
}
