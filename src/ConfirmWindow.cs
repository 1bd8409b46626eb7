/*
 * Shows a yes/no prompt and reports the answer to targetObject through SendMessage. Opening sends
 * confirmWindowPause, and either answer sends confirmWindowUnpause. A yes then sends the method
 * named in onYesFunction, and a no sends confirmWindowNoButtonPressed only when
 * useNoButtonFunction is set. Both buttons are ignored while the persistent hub reports the game
 * as locked.
 */
using UnityEngine;

public class ConfirmWindow : MonoBehaviour {
    public tk2dTextMesh promptText;
    public AudioClip clickSound;
    
    public GameObject targetObject;
    public string onYesFunction;
    public bool useNoButtonFunction;
    
    public void activateWindow(string prompt, string yesFunction)
    {
        promptText.text = prompt;
        promptText.Commit();
        onYesFunction = yesFunction;
        
        activateWindow();
    }
    
    public void activateWindow()
    {
        targetObject.SendMessage("confirmWindowPause");
        gameObject.SetActive(true);
    }
    
    public void noButtonPressed()
    {
        if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) return;
		
        GlobalAudio.instance.audio.PlayOneShot(clickSound);
        
        gameObject.SetActive(false);
        
        if(useNoButtonFunction)
        {
            targetObject.SendMessage("confirmWindowUnpause");
            targetObject.SendMessage("confirmWindowNoButtonPressed");
        }
        else
        {
            targetObject.SendMessage("confirmWindowUnpause");
        }
    }
    
    public void yesButtonPressed()
    {
        if(PersistentHubManager.instance != null && PersistentHubManager.instance.gameLocked) return;
        
        // The target is unpaused before the yes handler runs, so the handler already sees it
        // unpaused.
        targetObject.SendMessage("confirmWindowUnpause");
        
        targetObject.SendMessage(onYesFunction);
        
        gameObject.SetActive(false);
    }
}
