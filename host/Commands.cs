/*
 * Turns one typed line into device input or UI events for the running game and returns a text
 * reply, which is empty when the command succeeded. Execute splits the line on spaces and
 * dispatches on the first word. Device commands set keys, mouse and scroll on Input and then
 * advance the engine by one Step or by a Run of some seconds. UI commands resolve a slash path
 * through Find and call the matching handler interfaces or widget members directly, each through
 * Safely, so a game exception is logged without stopping the rest. The hovered object is kept in
 * one static field across calls, so the order of hovers and clicks matters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Michsky.UI.Heat;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameHost
{
    /// <summary>The typed commands that stand in for the devices, one a line (see README.md).</summary>
    public static class Commands
    {
        /// <summary>
        /// The reply to an unknown first word lists this text, so it should keep in step with the
        /// cases of Execute.
        /// </summary>
        public const string Help = "wait S | key K | down K | up K | hold K S | mouse DX DY | scroll D | click PATH | rclick PATH | drag PATH to PATH | type PATH TEXT | select PATH N | hover PATH | slide PATH V | set NAME VALUE | console COMMAND | peer COMMAND | show | quit";

        /// <summary>
        /// Empty lines and lines starting with '#' return an empty reply without running a frame.
        /// Example: 'hold W 1.5' presses W, runs 1.5 seconds, releases W and steps one more frame.
        /// </summary>
        public static string Execute(string line)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return "";
            try
            {
                switch (w[0])
                {
                    case "wait": Engine.Run(F(w[1])); return "";
                    // key presses and releases across two steps, so the game sees one frame with
                    // the key down and one with it up; 'down' and 'up' do the halves separately
                    // for chords.
                    case "key": Input.SetKey(Key(w[1]), true); Engine.Step(); Input.SetKey(Key(w[1]), false); Engine.Step(); return "";
                    case "down": Input.SetKey(Key(w[1]), true); Engine.Step(); return "";
                    case "up": Input.SetKey(Key(w[1]), false); Engine.Step(); return "";
                    case "hold": Input.SetKey(Key(w[1]), true); Engine.Run(F(w[2])); Input.SetKey(Key(w[1]), false); Engine.Step(); return "";
                    case "mouse": Input.AddMouseDelta(F(w[1]), F(w[2])); Engine.Step(); return "";
                    case "scroll": Input.AddScroll(F(w[1])); Engine.Step(); return "";
                    // click, rclick and hover join every remaining word back into the path, so
                    // their paths may contain spaces; type and select take the path as one word
                    // only.
                    case "click": return Pointer<IPointerClickHandler>(string.Join(" ", w.Skip(1)), h => h.OnPointerClick(new PointerEventData(null)));
                    case "rclick": return Pointer<IPointerClickHandler>(string.Join(" ", w.Skip(1)), h => h.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right }));
                    // The rejoined text is split on ' to '; a path that itself contains ' to '
                    // gives more than two parts, and Drag refuses it.
                    case "drag": return Drag(string.Join(" ", w.Skip(1)).Split(" to "));
                    case "hover": return Pointer<IPointerEnterHandler>(string.Join(" ", w.Skip(1)), h => h.OnPointerEnter(new PointerEventData(null)));
                    case "type": return Type(w[1], string.Join(" ", w.Skip(2)));
                    case "select": return Select(w[1], int.Parse(w[2]));
                    case "show": return Show();
                    case "peer": return Peer.Run(string.Join(" ", w.Skip(1)));
                    case "slide": return Slide(w[1], F(w[2]));
                    // An unknown variable name is reported and no frame runs; a known one is set
                    // and followed by one frame.
                    case "set": return ProjectAssets.SetValue(w[1], w[2]) ? Step() : $"no variable named '{w[1]}'";
                    // The console reply is followed by Step's empty string, so a frame runs
                    // whether or not a console was found.
                    case "console": return (UnityEngine.Object.FindFirstObjectByType<QFSW.QC.QuantumConsole>() is QFSW.QC.QuantumConsole qc ? qc.InvokeCommand(string.Join(" ", w.Skip(1))) : "no console in this scene") + Step();
                    default: return $"unknown command '{w[0]}'. Commands: {Help}";
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                // A missing argument, a number that does not parse or an unknown key name lands
                // here and comes back as a message naming the line.
                return $"bad command '{line.Trim()}': {e.Message}";
            }
            catch (Exception e)
            {
                // Any other exception is treated as coming from the game: it is logged and the
                // reply stays empty, so a script of commands keeps going.
                Engine.LogException(e);
                return "";
            }
        }

        /// <summary>One call into the game from a device event: an exception is logged and the next call goes on, as Unity does.</summary>
        static void Safely(Action call)
        {
            try { call(); }
            catch (Exception e) { Engine.LogException(e); }
        }

        /// <summary>
        /// At most two decimals with a dot, e.g. 0.456 prints as 0.46 and 2 prints as 2.
        /// </summary>
        static string N(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
        /// <summary>
        /// Numbers always use a dot, whatever the machine's culture.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        /// <summary>
        /// Key names match KeyCode ignoring case, so 'space' gives Space.
        /// </summary>
        static KeyCode Key(string s) => (KeyCode)Enum.Parse(typeof(KeyCode), s, true);

        /// <summary>Finds an active GameObject by names joined with '/'; "Name[i]" picks the i-th of same-named siblings.</summary>
        public static GameObject Find(string path)
        {
            // The search starts at the scene roots, and each segment then looks only among the
            // direct children of the previous match.
            IEnumerable<Transform> level = UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Where(t => t.parent == null);
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                string name = part;
                int index = 0;
                int b = part.IndexOf('[');
                // 'Panel[2]' gives the name 'Panel' and index 2; a '[' in the first position stays
                // part of the name.
                if (b > 0 && part.EndsWith("]")) { name = part.Substring(0, b); index = int.Parse(part.Substring(b + 1, part.Length - b - 2)); }
                // Only active objects count towards the index, so a sibling's index shifts when
                // earlier ones are hidden; an index past the end gives null.
                found = level.Where(t => t.gameObject.activeInHierarchy && t.name == name).ElementAtOrDefault(index);
                if (found == null) return null;
                // Enumerating a Transform yields its direct children.
                level = found.Cast<Transform>();
            }
            return found?.gameObject;
        }

        /// <summary>
        /// Builds the slash path that Find reads, but without [i] indices, so among same-named
        /// siblings Find given this path picks the first active one.
        /// </summary>
        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        /// <summary>The object the last hover put the pointer over; it gets OnPointerExit when a hover or click moves the pointer off it.</summary>
        static GameObject _hovered;

        /// <summary>
        /// Resolves the path and refuses it if any ancestor's CanvasGroup blocks raycasts. It then
        /// sends the pending exit and calls act on every component implementing T, and finally
        /// steps one frame.
        /// </summary>
        static string Pointer<T>(string path, Action<T> act)
        {
            GameObject go = Find(path);
            if (go == null) return $"no active object at '{path}'";
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && !g.blocksRaycasts) return $"'{path}' does not take the pointer now";
            // Moving onto a child of the hovered object keeps it hovered; any other target first
            // sends OnPointerExit to every exit handler on the old object.
            if (_hovered != null && !go.transform.IsChildOf(_hovered.transform))
            {
                foreach (IPointerExitHandler h in _hovered.GetComponents<IPointerExitHandler>()) Safely(() => h.OnPointerExit(new PointerEventData(null)));
                _hovered = null;
            }
            // Only a hover records the new object; a click elsewhere just clears the old one.
            if (typeof(T) == typeof(IPointerEnterHandler)) _hovered = go;
            foreach (T h in go.GetComponents<T>()) Safely(() => act(h));
            Engine.Step();
            return "";
        }

        /// <summary>
        /// One frame and an empty reply, for commands whose success ends in a frame.
        /// </summary>
        static string Step()
        {
            Engine.Step();
            return "";
        }

        /// <summary>Drags a slider to a value (its own range applies).</summary>
        static string Slide(string path, float value)
        {
            GameObject go = Find(path);
            // A SliderManager's main slider comes first; otherwise the first Slider on the object
            // or its children is used.
            UnityEngine.UI.Slider slider = go == null ? null : go.GetComponent<SliderManager>()?.mainSlider ?? go.GetComponentInChildren<UnityEngine.UI.Slider>();
            if (slider == null || !slider.interactable) return $"no slider at '{path}'";
            // The Slider value setter clamps to the slider's range and raises onValueChanged.
            Safely(() => slider.value = value);
            return Step();
        }

        /// <summary>Drags the object at the first path and drops it with the pointer on the middle of the second.</summary>
        static string Drag(string[] paths)
        {
            GameObject from = paths.Length == 2 ? Find(paths[0]) : null, to = paths.Length == 2 ? Find(paths[1]) : null;
            // Both ends must resolve, and the target must have a RectTransform so it has corners
            // to aim at.
            if (from == null || !(to?.transform is RectTransform target)) return "drag needs 'PATH to PATH', two active UI objects";
            var corners = new Vector3[4];
            target.GetWorldCorners(corners);
            // Corners 0 and 2 are bottom-left and top-right, so their mean is the centre; e.g.
            // corners (0,0) and (200,100) give (100,50).
            Vector3 middle = (corners[0] + corners[2]) / 2f;
            var data = new PointerEventData(EventSystem.current) { position = middle };
            // The device mouse position is moved too, so handlers that read the pointer from Input
            // see the same drop point.
            Input.mousePosition = middle;
            // Begin, drag and end all get the same event data within one frame, with no motion in
            // between.
            foreach (IBeginDragHandler h in from.GetComponents<IBeginDragHandler>()) Safely(() => h.OnBeginDrag(data));
            foreach (IDragHandler h in from.GetComponents<IDragHandler>()) Safely(() => h.OnDrag(data));
            foreach (IEndDragHandler h in from.GetComponents<IEndDragHandler>()) Safely(() => h.OnEndDrag(data));
            Engine.Step();
            return "";
        }

        static string Type(string path, string text)
        {
            GameObject go = Find(path);
            // A field on the object itself comes before one in its children.
            TMP_InputField field = go == null ? null : go.GetComponent<TMP_InputField>() ?? go.GetComponentInChildren<TMP_InputField>();
            if (field == null || !field.interactable) return $"no open input field at '{path}'";
            // The text is set first, then onSubmit and then onEndEdit fire with it, each call
            // guarded separately.
            Safely(() => field.text = text);
            Safely(() => field.onSubmit.Invoke(text));
            Safely(() => field.onEndEdit.Invoke(text));
            Engine.Step();
            return "";
        }

        static string Select(string path, int index)
        {
            GameObject go = Find(path);
            if (go == null) return $"no active object at '{path}'";
            if (go.GetComponent<HorizontalSelector>() is HorizontalSelector hs)
            {
                // Steps as the arrows do, so the selector saves its choice and raises its events.
                if (index < 0 || index >= hs.items.Count) return $"no item {index} at '{path}'";
                // From index 1 to 3, for example, this calls NextItem twice.
                Safely(() => { while (hs.index < index) hs.NextItem(); while (hs.index > index) hs.PreviousItem(); });
            }
            else if (go.GetComponent<Dropdown>() is Dropdown dd) Safely(() => dd.ChangeDropdownInfo(index));
            else return $"no selector or dropdown at '{path}'";
            Engine.Step();
            return "";
        }

        /// <summary>Every active text with its path, the buttons, the open panels and windows.</summary>
        public static string Show()
        {
            // Every scene root is walked depth first, and the fish and GUI lines come after the
            // tree.
            var sb = new StringBuilder();
            foreach (Transform root in UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Where(t => t.parent == null))
                ShowTree(root, sb);
            // Fish are counted both as scene objects with FishAuthoring and as entities with
            // FishTag in the default world; the line appears only when either count is non-zero.
            int fishObjects = UnityEngine.Object.FindObjectsByType<FishAuthoring>(FindObjectsSortMode.None).Length;
            int fishEntities = Unity.Entities.World.DefaultGameObjectInjectionWorld.EntityManager.CreateEntityQuery(typeof(FishTag)).CalculateEntityCount();
            if (fishObjects + fishEntities > 0) sb.AppendLine($"[fish]: {fishObjects} objects, {fishEntities} entities");
            foreach (string label in GUI.Labels) sb.AppendLine($"[gui]: {label}");
            // TrimEnd drops the newline after the last line.
            return sb.ToString().TrimEnd();
        }

        static void ShowTree(Transform t, StringBuilder sb)
        {
            // Nothing under a CanvasGroup at alpha 0 is on screen.
            if (!t.gameObject.activeInHierarchy || t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled && g.alpha == 0f) return;
            string path = PathOf(t);
            // Each component gives at most one line, from the first case it matches; components
            // matching no case, such as a disabled text, add nothing.
            foreach (Component c in t.GetComponents<Component>())
                switch (c)
                {
                    // Line breaks become ' | ' so each text stays on one line of the reply.
                    case TMP_Text text when text.enabled && !string.IsNullOrEmpty(text.text): sb.AppendLine($"{path}: {text.text.Replace("\n", " | ")}"); break;
                    case TMP_InputField input: sb.AppendLine($"{path} [input]: {input.text}"); break;
                    case ButtonManager b: sb.AppendLine($"{path} [button{(b.isInteractable ? "" : ", disabled")}]: {b.buttonText}"); break;
                    case UnityEngine.UI.Button b: sb.AppendLine($"{path} [button{(b.interactable ? "" : ", disabled")}]"); break;
                    case BoxButtonManager b: sb.AppendLine($"{path} [button{(b.isInteractable ? "" : ", disabled")}]"); break;
                    // The price is left out when its state hides it or it is empty.
                    case ShopButtonManager s: sb.AppendLine($"{path} [item]: {s.buttonTitle}{(s.state == ShopButtonManager.State.HiddenPrice || s.priceText == "" ? "" : " | " + s.priceText + "$")}"); break;
                    case HorizontalSelector h when h.items.Count > 0: sb.AppendLine($"{path} [selector]: {h.items[h.index].itemTitle}"); break;
                    case SwitchManager s: sb.AppendLine($"{path} [switch]: {(s.isOn ? "on" : "off")}"); break;
                    case Dropdown d when d.items.Count > 0: sb.AppendLine($"{path} [dropdown]: {d.items[d.selectedItemIndex].itemName}"); break;
                    case SliderManager m when m.mainSlider != null: sb.AppendLine($"{path} [slider]: {m.mainSlider.value.ToString("0.##", CultureInfo.InvariantCulture)}"); break;
                    case PanelManager p when p.panels.Count > 0: sb.AppendLine($"{path} [panel]: {p.panels[p.currentPanelIndex].panelName}"); break;
                    case ModalWindowManager m when m.isOn: sb.AppendLine($"{path} [window open]"); break;
                    // Elevation is the angle the light points below the horizon: a light aimed
                    // straight down has forward.y of -1, so asin(1) gives 90. The clamp keeps
                    // rounding error out of Asin's domain.
                    case Light l when l.enabled: sb.AppendLine($"{path} [light]: intensity {N(l.intensity)}, elevation {N(Mathf.Asin(Mathf.Clamp(-t.forward.y, -1f, 1f)) * Mathf.Rad2Deg)}"); break;
                    case ParticleSystem p when p.isPlaying: sb.AppendLine($"{path} [particles playing]"); break;
                    case UnityEngine.Rendering.Volume v when v.sharedProfile != null && v.sharedProfile.TryGet(out UnityEngine.Rendering.HighDefinition.Fog fog): sb.AppendLine($"{path} [fog]: {N(fog.meanFreePath.value)} m"); break;
                    case UnityEngine.Rendering.HighDefinition.WaterSurface w: sb.AppendLine($"{path} [water]: colour {N(w.scatteringColor.r)} {N(w.scatteringColor.g)} {N(w.scatteringColor.b)}, foam {(int)w.foamResolution}"); break;
                    case UnityEngine.Rendering.HighDefinition.HDAdditionalCameraData h: sb.AppendLine($"{path} [camera]: at {t.position}, anti-aliasing {h.antialiasing}"); break;
                    case UnityEngine.Rendering.HighDefinition.WaterDecal d: sb.AppendLine($"{path} [ripple]: {N(d.amplitude)}"); break;
                    case UnityEngine.VFX.VisualEffect e when e.HasAnySystemAwake(): sb.AppendLine($"{path} [effect playing]"); break;
                    case ProgressBar p: sb.AppendLine($"{path} [progress]: {N(p.currentValue)}"); break;
                    // A sonar mark is on the fish finder's screen until it scrolls past its left edge.
                    case SonarViewObject s when s.Enabled && ((RectTransform)t).anchoredPosition.x >= s.DestroyXPos:
                        sb.AppendLine($"{path} [sonar mark]: x {N(((RectTransform)t).anchoredPosition.x)}, depth {N(s.Depth)}"); break;
                    case Coffee.UIEffects.UIEffect e when e.toneFilter == Coffee.UIEffects.ToneFilter.Grayscale: sb.AppendLine($"{path} [greyed]"); break;
                    // An image is listed as a fill only when a UI_ActionCounter sits on it or
                    // above it.
                    case UnityEngine.UI.Image i when i.GetComponentInParent<UI_ActionCounter>(): sb.AppendLine($"{path} [fill]: {N(i.fillAmount)}"); break;
                    case Cinemachine.CinemachineBrain b when b.ActiveVirtualCamera != null: sb.AppendLine($"{path} [camera]: {b.ActiveVirtualCamera.VirtualCameraGameObject.name}"); break;
                    case LineRenderer l when l.enabled && l.positionCount > 1: sb.AppendLine($"{path} [line]: {l.positionCount} points"); break;
                    case UI_AttachmentDistance: sb.AppendLine($"{path} [at]: {N(t.position.x)}, {N(t.position.y)}"); break;
                    case AudioSource a when a.enabled && a.LastOneShot != null: sb.AppendLine($"{path} [sound]: {a.LastOneShot.name}"); break;
                }
            // Children come after the node's own lines, in hierarchy order.
            foreach (Transform child in t) ShowTree(child, sb);
        }
    }
}
