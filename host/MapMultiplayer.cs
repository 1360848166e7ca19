using FishNet.Component.Transforming;
using FishNet.Object;
using Obvious.Soap;
using SOLRIVEX.MagicBlend.Runtime;
using TankAndHealerStudioAssets;
using TMPro;
using UnityEngine;
using static GameHost.ProjectAssets;

namespace GameHost
{
    /// <summary>
    /// The map's multiplayer part: the four spawners, the host's fish sync, the chat box and the name labels;
    /// and the network prefabs by the names the spawners request (the player proxy each connection gets,
    /// the mirrored avatar, fishing set, boat and hooked fish).
    /// </summary>
    public static class MapMultiplayer
    {
        public static void Build(Transform map)
        {
            GameObject net = new GameObject("Multiplayer");
            net.transform.SetParent(map, false);
            Ui.Add<MultiplayerPlayerAvatarSpawner>(net);
            Ui.Add<MultiplayerFishingSetSpawner>(net);
            Ui.Add<MultiplayerBoatControllerSpawner>(net);
            Ui.Add<MultiplayerFishControllerSpawner>(net);
            Ui.Add<MultiplayerFishManager>(net);

            GameObject chat = Ui.Node("Chat", map);
            var box = Ui.Add<UltimateChatBox>(chat);
            box.InputField = Ui.Add<TMP_InputField>("Input", chat.transform);
            var chatbox = Ui.Add<UI_MultiplayerChatbox>(chat);
            Set(chatbox, "ultimateChatBox", box);
            Set(chatbox, "chatCanvasGroup", Ui.Add<CanvasGroup>(chat));
            // Lines of a closed chat rise and fade outside it.
            Transform fading = Ui.Node("ChatFading", map).transform;
            Set(chatbox, "fadingMessageParent", fading);
            Set(chatbox, "fadingMessage", Ui.Add<TextMeshProUGUI>("FadingMessage", fading, false));

            // The in-game menu's Leave server; leaving, or losing the server, returns to the main menu.
            Ui.Button("LeaveServer", net.transform, "Leave server", Get<ScriptableEventNoParam>("onServerDisconnectClick").Raise);
            var leave = Ui.Add<EventListenerNoParam>(net);
            var toMenu = Ui.Call(() => UFS3.Management.SceneManager.LoadAsync("Main Menu", UnityEngine.SceneManagement.LoadSceneMode.Single));
            leave.AddResponse(Get<ScriptableEventNoParam>("OnLeavingServer"), toMenu);
            leave.AddResponse(Get<ScriptableEventNoParam>("OnConnectionLost"), toMenu);
            Ui.Notice(net.transform, "ConnectionWarning", "The server does not answer.", "OnConnectionTimeout");

            GameObject labels = Ui.Node("NameLabels", map);
            var nicks = Ui.Add<UI_MultiplayerNickDisplay>(labels);
            TextMeshProUGUI label = Ui.Text("Label", labels.transform);
            Ui.Add<UnityEngine.UI.Image>("Crown", label.transform);
            Set(nicks, "textTemplate", label);
        }

        /// <summary>The network prefabs, registered by name.</summary>
        public static void Prefabs()
        {
            Resources.Register("FishNetSpawnerProxy", Net("FishNetSpawnerProxy", go => Ui.Add<FishNetSpawnerProxy>(go)));
            Resources.Register("MultiplayerAvatarControler", Net("MultiplayerAvatarControler", Avatar));
            Resources.Register("MultiplayerFishingSetControler", Net("MultiplayerFishingSetControler", go =>
                Set(Ui.Add<MultiplayerFishingSetControler>(go), "lineRenderer", go.AddComponent<LineRenderer>())));
            Resources.Register("MultiplayerBoatController", Net("MultiplayerBoatController", Boat));
            Resources.Register("MultiplayerFishController", Net("MultiplayerFishController", Fish));
        }

        static GameObject Net(string name, System.Action<GameObject> add)
        {
            GameObject go = Engine.NewPrefab(name, typeof(NetworkObject));
            add(go);
            return go;
        }

        static GameObject Child(GameObject parent, string name, Vector3 at = default) => Ui.Place(name, parent.transform, at);

        /// <summary>A body with our player's model and scale, a flashlight and the eye.</summary>
        static void Avatar(GameObject go)
        {
            go.AddComponent<NetworkTransform>();
            var (model, ik, rodRoot, waga) = MapScene.Body(go.transform);
            model.AddComponent<MeshRenderer>();
            var blend = model.GetComponent<MagicBlending>();
            blend.BlendAsset = ScriptableObject.CreateInstance<MagicBlendAsset>();
            var avatar = Ui.Add<MultiplayerAvatarControler>(go);
            Set(avatar, "model", model.transform);
            Set(avatar, "eye", Child(go, "Eye", new Vector3(0f, 1.6f, 0f)).transform);
            Set(avatar, "rodParent", rodRoot);
            Set(avatar, "handCatchTarget", Child(go, "HandCatchTarget", new Vector3(0f, 1.2f, 0.5f)).transform);
            Set(avatar, "flashLight", Child(go, "FlashLight", new Vector3(0f, 1.6f, 0.2f)).AddComponent<Light>());
            Set(avatar, "playerIK", ik);
            Set(avatar, "waga", waga);
            Set(avatar, "PrecisePickBone", Child(go, "PrecisePickBone", new Vector3(0.3f, 1.4f, 0.4f)).AddComponent<Rigidbody>());
            Set(avatar, "magicBlending", blend);
            Set(avatar, "distanceSource", Child(go, "DistanceSource"));
        }

        /// <summary>A boat body with lights, propeller and engine sound; its colliders only for the overlap test.</summary>
        static void Boat(GameObject go)
        {
            go.AddComponent<NetworkTransform>();
            var boat = Ui.Add<MultiplayerBoatController>(go);
            GameObject model = Child(go, "Model");
            model.AddComponent<MeshRenderer>();
            Set(boat, "model", model.transform);
            Set(boat, "collisionCollider", Child(go, "Collision").AddComponent<CapsuleCollider>());
            Set(boat, "overlapCollider", Child(go, "Overlap").AddComponent<BoxCollider>());
            Set(boat, "boatLights", Child(model, "boat lights root", new Vector3(0f, 1f, 1.8f)).AddComponent<Light>().transform);
            Set(boat, "propeller", Child(go, "Propeller", new Vector3(0f, -0.3f, -2f)).transform);
            Set(boat, "audioSource", go.AddComponent<AudioSource>());
        }

        /// <summary>The hooked fish as others see it: synced pose, a kinematic body and the joint that holds it to the scale.</summary>
        static void Fish(GameObject go)
        {
            var fish = Ui.Add<MultiplayerFishController>(go);
            Set(fish, "networkTransform", go.AddComponent<NetworkTransform>());
            Rigidbody rb = go.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            Set(fish, "rb", rb);
            var joint = go.AddComponent<ConfigurableJoint>();
            joint.xMotion = joint.yMotion = joint.zMotion = ConfigurableJointMotion.Locked;
            Set(fish, "joint", joint);
        }
    }
}
