/*
 * Displays one lobby entry with its name, map, country, a ping placeholder and player count. It
 * refreshes on Initialize and on each enable, and skips the refresh while the lobby data is
 * invalid. Join clicks go out through a static event shared by all entries, carrying this entry's
 * lobby.
 */
using System;
using Heathen.SteamworksIntegration;
using Michsky.UI.Heat;
using TMPro;
using UnityEngine;

public class UI_LobbyListItem : MonoBehaviour
{
    public static event Action<LobbyData> OnJoinLobbyClick;

    [SerializeField] private ShopButtonManager shopButtonManager;
    [SerializeField] private ButtonManager joinButton;
    [SerializeField] private TMP_Text map;
    [SerializeField] private TMP_Text ping;
    [SerializeField] private TMP_Text country;
    [SerializeField] private TMP_Text playerCount;
    [SerializeField] private LocalizationSettings localizationSettings;

    private LobbyData lobbyData;
    public LobbyData LobbyData { get => lobbyData; }

    public void Initialize(LobbyData lobbyData)
    {
        this.lobbyData = lobbyData;
        Refresh();
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (!lobbyData.IsValid)
            return;

        string lobbyNameText = EscapeRichText(lobbyData.Name);
        // A non-empty Password value adds a small "(password)" marker after the escaped name.
        if (lobbyData.GetMetadata().TryGetValue("Password", out var password))
            if (!string.IsNullOrEmpty(password))
                lobbyNameText += " <size=70%>(password)</size>";

        shopButtonManager.SetText(lobbyNameText);

        if (lobbyData.GetMetadata().TryGetValue("Map", out var mapName) && !String.IsNullOrEmpty(mapName))
            map.text = EscapeRichText(mapName);
        else map.text = "Unknown";

        ping.text = "N/A";

        // Country is stored as an index into the localization languages: "2" with five languages
        // shows languages[2], while a non-number or out-of-range index shows "Unknown".
        if (lobbyData.GetMetadata().TryGetValue("Country", out var countryIndex) && Int32.TryParse(countryIndex, out int index) && index >= 0 && index < localizationSettings.languages.Count)
            country.text = localizationSettings.languages[index].languageName;
        else country.text = "Unknown";

        playerCount.text = $"{lobbyData.MemberCount}/{lobbyData.MaxMembers}";

    }

    public void JoinOnClick()
    {
        OnJoinLobbyClick?.Invoke(lobbyData);
    }

    /// <summary>
    /// Keeps lobby strings as plain text rather than markup by wrapping each "&lt;" in noparse
    /// tags, so "&lt;b&gt;Hi" becomes "&lt;noparse&gt;&lt;&lt;/noparse&gt;b&gt;Hi"; null or empty
    /// values come back unchanged.
    /// </summary>
    private static string EscapeRichText(string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;

        return value.Replace("<", "<noparse><</noparse>");
    }
}
