/*
 * Hub file button that builds a password list from save data and shows it in the text window as
 * PSWD.TXT. Update and buttonPressed both act only while the hub is in Normal state.
 */
using UnityEngine;

public class PasswordFileButton : MonoBehaviour
{
	void Update()
	{
		if (HubManager.instance.currentState != HubManager.HubState.Normal)
		{
			GetComponent<SelranexButton>().enabled = false;
		} else {
			GetComponent<SelranexButton>().enabled = true;
		}
	}
	
	public void buttonPressed()
	{
		if (HubManager.instance.currentState != HubManager.HubState.Normal)
		{
			return;
		}
		HubManager.instance.playClickSound();
		
		string allPasswords = "#note: probably not very secure to write passwords here, so i don't really recommend it, but..uh..whatever?\n\n";
		
		// Levels 0 to 3 come first, with a newline after each but the last. Then comes a "*"
		// marker line, followed by the remaining levels from 4 up to passwords.Length - 1.
		for (int pass = 0; pass < 4; ++pass)
		{
			// An unlearned level shows nine question marks instead of its password.
			string passwordStr = ((PersistentHubManager.instance.isPasswordLearned(pass))
				? PersistentHubManager.instance.realPassword(pass) : "?????????");
			
			allPasswords += string.Format("level {0} password: [highlight]{1}[resetc]", pass, passwordStr);
			if (pass < 3)
				allPasswords += "\n";
		}
		
		allPasswords += "*\n\n";
		
		for (int pass = 4; pass < PersistentHubManager.instance.passwords.Length; ++pass)
		{
			string passwordStr = ((PersistentHubManager.instance.isPasswordLearned(pass))
				? PersistentHubManager.instance.realPassword(pass) : "?????????");
			
			// In this group [resetc] starts each line and the password is left highlighted, unlike
			// the first group.
			allPasswords += string.Format("[resetc]level {0} password: [highlight]{1}", pass, passwordStr);
			if (pass < PersistentHubManager.instance.passwords.Length - 1)
				allPasswords += "\n";
		}
		
		HubManager.instance.textWindow.activateText(allPasswords, "PSWD.TXT");
	}
}
