/*
 * Fills a dialog panel's title, message and button texts for each stage of a quest and plays a
 * matching audio clip. NewQuest remembers the last item list, so Controls can switch between the
 * rules text and the quest list without the caller sending the list again. Victory also sets
 * isVictory on GameManager.instance and makes the button load scene index 2 when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogDisplay : MonoBehaviour
{

    public Text title;
    public Text message;
    public Button button;
    public Text buttonText;
    public Button controls;
    public Text controlsText;

    private string[] lastQuestItems;
    private bool onControls;

    public AudioSource ready;
    public AudioSource notQuite;
    public AudioSource congrats;
    public AudioSource rules;
    public AudioSource easterEgg;

    /// <summary>
    /// Passing null shows the list from the previous call again, while a non-null list replaces the
    /// stored one. Each name goes on its own line after the header, so four names give five lines
    /// of text.
    /// </summary>
    public void NewQuest(string[] questItems)
    {
        controls.gameObject.SetActive(true);
        if (questItems == null)
        {
            questItems = lastQuestItems;
        } else
        {
            lastQuestItems = questItems;
        }
        title.text = "Ready...Set...Scavenge!";
        message.text = "find these items as fast as you can!\n";
        foreach (string item in questItems)
        {
            message.text += item + "\n";
        }
        ready.Play();
    }

    /// <summary>
    /// Toggles on onControls. The first call shows the rules and relabels the controls button to
    /// Back. The next call restores the label and redraws the quest through NewQuest(null), which
    /// also plays the ready clip again.
    /// </summary>
    public void Controls()
    {
        if (onControls)
        {
            onControls = false;
            controlsText.text = "Controls";
            NewQuest(null);
        }
        else
        {
            rules.Play();
            onControls = true;
            title.text = "Here are the rules:";
            message.text = "Find the objects I asked for around the maze, then bring them back to me.\n" +
                "Make sure to memorize them!\n\n" +
                "W - Forward\n" +
                "S - Backward\n" +
                "A - Left\n" +
                "D - Right\n" +
                "Space bar - Jump\n" +
                "Left Click - Pick up item/Talk to me\n" +
                "Right Click - Crouch\n\n" +
                "Escape - Exit to Main Menu\n" +
                "M - Toggle Mute audio\n" +
                "B - Toggle Background music\n" +
                "V - Invert Vertical mouse look";
            controlsText.text = "Back";
        }
    }

    /// <summary>
    /// Hides the controls button in every case. A null list returns right after that, so the
    /// previous title and message stay on screen.
    /// </summary>
    public void MissingItems(string[] missingItems)
    {
        controls.gameObject.SetActive(false);
        if (missingItems == null)
        {
            return;
        }
        title.text = "Not Quite...";
        message.text = "You are still missing:\n";
        foreach (string item in missingItems)
        {
            message.text += item + "\n";
        }
        buttonText.text = "Continue";
        notQuite.Play();
    }

    public void EasterEgg()
    {
        controls.gameObject.SetActive(false);
        title.text = "Thank You!";
        message.text = "You found my backpack of Easter Eggs! I need these for the Children's Egg Hunt later today, and I couldn't remember where I had left them!\n\n"
            + "I've made a tiny adjustment to your timer.  Shhh...\n\n"
            + "Take a moment to catch your breath and keep on hunting!";
        buttonText.text = "Continue";
        easterEgg.Play();
    }

    /// <summary>
    /// Besides setting the text, this sets isVictory and adds LoadResults to the button's click
    /// listeners, so the next click loads scene index 2.
    /// </summary>
    public void Victory()
    {
        controls.gameObject.SetActive(false);

        title.text = "CONGRATULATIONS!";
        message.text = "You got all the items!";
        buttonText.text = "Results";

        GameManager.instance.isVictory = true;
        button.onClick.AddListener(LoadResults);
        congrats.Play();
    }

    private void LoadResults()
    {
        UI_Manager.instance.LoadSceneByIndex(2);
    }
}
