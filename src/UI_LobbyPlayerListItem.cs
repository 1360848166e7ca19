/*
 * Shows one lobby member as a button with their name and Steam avatar. Initialize stores the
 * member and refreshes, and OnEnable refreshes again, so a reactivated item redraws itself.
 */
using System;
using Heathen.SteamworksIntegration;
using Michsky.UI.Heat;
using UnityEngine;
using Object = UnityEngine.Object;

public class UI_LobbyPlayerListItem : MonoBehaviour
{
    [SerializeField]
    private ShopButtonManager shopButtonManager;

    [SerializeField]
    private GameObject stateInLobby;

    [SerializeField]
    private GameObject stateInGame;

    private LobbyMemberData lobbyMemberData;

    public void Initialize(LobbyMemberData lobbyMemberData)
    {
        this.lobbyMemberData = lobbyMemberData;
        Refresh();
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void Refresh()
    {
        // Until Initialize has run there is no member, so OnEnable leaves the button as it is.
        if(lobbyMemberData == null)
            return;

        shopButtonManager.SetText(lobbyMemberData.user.Name);
        lobbyMemberData.user.LoadAvatar(avatarTexture =>
        {
            // The avatar arrives through a callback; a null texture leaves the current icon
            // unchanged.
            if (avatarTexture != null)
            {
                Sprite avatarSprite = Sprite.Create(avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height),
                    new Vector2(0.5f, 0.5f));
                shopButtonManager.SetIcon(avatarSprite);
            }
        });
    }
}
