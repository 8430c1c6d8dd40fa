/*
 * Keeps one long-lived instance that routes named events between the game's managers and the
 * player. Each EventDict maps a string name to one UnityEvent: subscribers add listeners by name,
 * and a trigger invokes them with one int or GameItem argument. Names must match exactly, so a
 * sender and a listener only connect when they use the same string.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventManager : MonoBehaviour
{
    [System.Serializable] public class IntEvent : UnityEvent<int> { }
    [System.Serializable] public class ItemEvent : UnityEvent<GameItem> { }


    public static EventManager instance { get; private set; } 
    
    public EventDict<IntEvent, int> questEvents { get; private set; } 
    public EventDict<ItemEvent, GameItem> gameItemEvents { get; private set; }


    /// <summary>
    /// The first instance becomes the shared one and survives scene loads, while any later copy
    /// destroys its own object.
    /// </summary>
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
        questEvents = new EventDict<IntEvent, int>();
        gameItemEvents = new EventDict<ItemEvent, GameItem>();
    }


    public class EventDict<T, U> where T: UnityEvent<U>, new() {
        private Dictionary<string, T> events;


        public EventDict() {
            events = new Dictionary<string, T>();
        }

        /// <summary>
        /// Creates and stores the event on first use, which is why T needs the new() constraint.
        /// Both Subscribe and Unsubscribe go through here, so even unsubscribing from an unknown
        /// name leaves an empty entry.
        /// </summary>
        T EnsureEvent(string name) {
            T outT;
            if (events.ContainsKey(name)) {
                outT = events[name];
            } else {
                outT = new T();
                events.Add(name, outT);
            }
            return outT;
        }

        /// <summary>
        /// A name that nobody has subscribed to is skipped without error.
        /// </summary>
        public void Trigger(string name, U param) {
            if (events.ContainsKey(name)) {
                events[name].Invoke(param);
            }
        }

        public void Subscribe(string name, UnityAction<U> action) {
            var unityEv = EnsureEvent(name);
            unityEv.AddListener(action);
        }

        public void Unsubscribe(string name, UnityAction<U> action) {
            var unityEv = EnsureEvent(name);
            unityEv.RemoveListener(action);
        }
    }
}
