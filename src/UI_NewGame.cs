/*
 * Loads the profile named in PlayerPrefs when the modal starts, closing the window on success. If
 * loading fails, it invokes onLoadData and keeps the window open. A new profile is created only
 * after its name passes the regex.
 */
using System.Text.RegularExpressions;
using Michsky.UI.Heat;
using Obvious.Soap;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class UI_NewGame : MonoBehaviour
{
    public PlayerProfile PlayerProfile;
    [SerializeField] private TMP_InputField _NameText;
    public ScriptableEventNoParam invalidCharacters;

    public UnityEvent onLoadData = new UnityEvent();

    /// <summary>
    /// Needs one or more Unicode letters or decimal digits, with no spaces or symbols, so an empty
    /// name fails too.
    /// </summary>
    static Regex validNameRegex = new Regex(@"^[\p{L}\p{Nd}]+$", RegexOptions.Compiled);
    
    void Start()
    {
        if(!PlayerPrefs.HasKey("PlayerLastProfileLoaded"))
        {
            Debug.Log("No player last profile loaded, should be first game played if not check why it's does");
        }
        
        // Falls back to the profile name "Angler" when no profile was saved.
        var lastPlayerProfile = PlayerPrefs.GetString("PlayerLastProfileLoaded", "Angler");
        
        if(!PlayerProfile.LoadData(lastPlayerProfile))
        {
            onLoadData.Invoke();
            return;
        }
        
        GetComponent<ModalWindowManager>().CloseWindow();
        return;
    }

    public void TryAcceptNewProfile()
    {
        var name = _NameText.text;
        if (!validNameRegex.IsMatch(name))
        {
            Debug.Log("The name contains invalid characters. Use only letters! " + name);
            invalidCharacters.Raise();
        }
        else if (PlayerProfile.TryCreateProfile(name))
        {
            GetComponent<ModalWindowManager>().CloseWindow();
        }
        else
        {
            Debug.Log("Failed to accept new profile: " + name);
        }
    }
}
