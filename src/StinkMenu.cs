/*
 * Runs the hotkey window that shows the player's dirt, sets it and toggles the lock, and enforces
 * the lock every frame. Update opens and closes the window and creates or destroys the click
 * blocker. LateUpdate keeps dirtyness from falling below the floor in held, and OnGUI draws the
 * window through Draw and moves the blocker over it. held and heldBody are shared by LateUpdate,
 * SetDirt and the toggle in Draw, and each of them can reset the floor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GetStinky {
    // An IMGUI window, with an invisible canvas blocker under it so clicks
    // on the window don't reach the game.
    internal class StinkMenu : MonoBehaviour {
        bool open;
        Body heldBody;
        /// <summary>
        /// A height of 10 is only a start; GUILayout.Window grows it to fit the content.
        /// </summary>
        Rect win = new Rect(40, 120, 300, 10);
        GUIStyle text, head;
        /// <summary>
        /// -1 means no floor has been recorded yet.
        /// </summary>
        float held = -1f;
        GameObject blocker;

        static Body Player() {
            try {
                // Null until a world exists as well as a camera body, which keeps the buttons
                // disabled outside a run.
                return PlayerCamera.main != null && PlayerCamera.main.body != null && WorldGeneration.world != null
                    ? PlayerCamera.main.body : null;
            } catch { }
            return null;
        }

        void Update() {
            if (Input.GetKeyDown(Plugin.MenuKey.Value)) open = !open;
            // Only while the menu's open, so it never blocks the normal UI; closing the menu
            // drops the blocker straight away.
            if (open && blocker == null) MakeBlocker();
            if (!open && blocker != null) { Destroy(blocker); blocker = null; }
        }

        void LateUpdate() {
            Body b = Player();

            // While locked, dirtyness never goes under the highest value seen for this body;
            // a different body starts a new floor.
            if (b == null || !Plugin.StayStinky.Value) { held = -1f; heldBody = null; return; }
            // The first frame for a body only records its current value as the floor.
            if (b != heldBody) { heldBody = b; held = b.dirtyness; return; }
            // With a floor of 60, a shower that brings dirt to 40 is set back to 60, while a rise
            // to 70 lifts the floor to 70.
            if (b.dirtyness < held) b.dirtyness = held;
            else held = b.dirtyness;
        }

        void SetDirt(Body b, float v) {
            b.dirtyness = Mathf.Clamp(v, 0f, 100f);
            // Moves the floor as well, so with the lock on, Clean me still drops dirt to 0, and
            // the lock then holds it at 0.
            heldBody = b; held = b.dirtyness;
        }

        void MakeBlocker() {
            // Its own invisible overlay Canvas; the child image is moved onto the window in OnGUI.
            blocker = new GameObject("GetStinkyClickBlocker");
            blocker.hideFlags = HideFlags.HideAndDontSave;
            Canvas c = blocker.AddComponent<Canvas>();
            c.renderMode = RenderMode.ScreenSpaceOverlay;
            c.sortingOrder = 32765;
            // The raycaster lets the invisible image catch pointer hits that would otherwise reach
            // the game's UI.
            blocker.AddComponent<GraphicRaycaster>();
            var block = new GameObject("Block");
            block.transform.SetParent(blocker.transform, false);
            var img = block.AddComponent<Image>();
            img.color = new Color(0, 0, 0, 0f);            // fully invisible
            var r = block.GetComponent<RectTransform>();   // lives under the Canvas, so this is already a RectTransform
            // With all anchors and the pivot at the bottom-left corner, anchoredPosition becomes
            // an offset from that corner.
            r.anchorMin = Vector2.zero; r.anchorMax = Vector2.zero; r.pivot = Vector2.zero;
            DontDestroyOnLoad(blocker);
        }

        void OnGUI() {
            if (!open) return;
            // The styles are built here, on first use, because GUI.skin can only be read inside
            // OnGUI.
            if (text == null) {
                text = new GUIStyle(GUI.skin.label) { richText = true, wordWrap = true, fontSize = 13 };
                head = new GUIStyle(text) { fontSize = 14 };
            }
            win = GUILayout.Window(358940, win, Draw, "Get Stinky  (" + Plugin.MenuKey.Value + " to close)", GUILayout.Width(300));

            // Keep that blocker exactly on the panel, so your cursor over the panel can't fall through
            // and click the game behind it.
            if (blocker != null) {
                RectTransform r = blocker.transform.GetChild(0).GetComponent<RectTransform>();
                // IMGUI counts y from the top and the canvas counts it from the bottom, so on a
                // 1080-high screen a window spanning y 120 to 320 puts the image's bottom edge at
                // 760.
                r.anchoredPosition = new Vector2(win.x, Screen.height - win.yMax);
                r.sizeDelta = new Vector2(win.width, win.height);
            }
        }

        void Draw(int id) {
            GUILayout.Label("<b><color=#b5d36a>STINK</color></b>", head);

            bool on = GUILayout.Toggle(Plugin.StayStinky.Value, " Stay stinky forever");
            if (on != Plugin.StayStinky.Value) {
                Plugin.StayStinky.Value = on;
                // Clears the floor so the next LateUpdate records the current value afresh.
                held = -1f; heldBody = null;
                Plugin.Log.LogInfo("Stay stinky forever: " + (on ? "ON" : "OFF"));
            }
            GUILayout.Label("<color=#999999>Water, showers and everything else can't clean you. You can still get dirtier.</color>", text);

            Body b = Player();
            // Greys the controls out when there is no body, while the b != null checks still guard
            // each action.
            bool prev = GUI.enabled; GUI.enabled = b != null;
            GUILayout.Label(b != null ? "Dirtiness: <b>" + Mathf.RoundToInt(b.dirtyness) + "%</b>" + (Plugin.StayStinky.Value ? "  <color=#b5d36a>(locked)</color>" : "") : "<color=#999999>Not in a run.</color>", text);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Max stink") && b != null) SetDirt(b, 100f);
            // SetDirt clamps the value, so +25 at 90 gives 100.
            if (GUILayout.Button("+25%") && b != null) SetDirt(b, b.dirtyness + 25f);
            if (GUILayout.Button("Clean me") && b != null) SetDirt(b, 0f);
            GUILayout.EndHorizontal();
            GUI.enabled = prev;

            // Only the top 22-pixel strip of the window acts as a drag handle.
            GUI.DragWindow(new Rect(0, 0, 10000, 22));
        }
    }
}
