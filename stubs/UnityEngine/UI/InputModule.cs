// Stand-in for Unity's standalone input module (Unity UI): the Submit button submits to the selected button,
// the arrow keys (and a push of the Horizontal and Vertical axes) move the selection by Navigation, unless an input field has it (left and right move a selected slider by a tenth, as
// Slider.OnMove does), a click on a dropdown opens its list and a click on an item picks it; the pointer that the host moves over an
// object sends enter, exit and click.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public partial class EventSystem
    {
        public GameObject firstSelectedGameObject;

        static GameObject pointed;
        static GameObject pressed;
        static GameObject pointerTarget;
        static bool pointerMoved;
        Vector2 lastStick;

        /// <summary>Host side: moves the pointer over the target in the module's next update, after that frame's Starts, as Unity's does.</summary>
        public static void MovePointer(GameObject target)
        {
            pointerTarget = target;
            pointerMoved = true;
        }

        /// <summary>Host side: moves the pointer over the target (null: over nothing).</summary>
        public static void PointAt(GameObject target)
        {
            var eventData = new PointerEventData(current);
            List<GameObject> from = Chain(pointed), to = Chain(target);
            foreach (GameObject go in from)
            {
                if (!to.Contains(go)) Each<IPointerExitHandler>(go, h => h.OnPointerExit(eventData));
            }
            foreach (GameObject go in to)
            {
                if (!from.Contains(go)) Each<IPointerEnterHandler>(go, h => h.OnPointerEnter(eventData));
            }
            pointed = target;
        }

        static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) chain.Add(t.gameObject);
            return chain;
        }

        static bool Each<T>(GameObject go, System.Action<T> call) where T : class
        {
            List<T> handlers = Handlers<T>(go);
            foreach (T handler in handlers) Send(() => call(handler));
            return handlers.Count > 0;
        }

        private void Update()
        {
            if (current != this) return;
            if (pointerMoved) PointAt(pointerTarget);
            pointerMoved = false;
            if (currentSelected == null && firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject);
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                pressed = pointed;
                Selectable selectable = pointed != null ? pointed.GetComponentInParent<Selectable>() : null;
                if (selectable != null) SetSelectedGameObject(selectable.gameObject);
            }
            if (Input.GetMouseButtonUp(0))
            {
                if (pressed != null && pressed == pointed)
                {
                    var eventData = new PointerEventData(this);
                    foreach (GameObject go in Chain(pointed))
                    {
                        if (Each<IPointerClickHandler>(go, h => h.OnPointerClick(eventData))) break;
                    }
                }
                pressed = null;
            }
            Button button = currentSelected != null ? currentSelected.GetComponent<Button>() : null;
            if (Input.GetButtonDown("Submit") && button != null)
            {
                button.OnPointerClick(null);
                return;
            }
            Vector2 stick = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
            Vector2 push = lastStick.magnitude <= 0.5f ? stick : Vector2.zero;
            lastStick = stick;
            if (!sendNavigationEvents || currentSelected != null && currentSelected.GetComponent<InputField>() != null) return;
            if (Input.GetKeyDown(KeyCode.UpArrow) || push.y > 0.5f) Move(new Vector3(0f, 1f), n => n.selectOnUp);
            else if (Input.GetKeyDown(KeyCode.DownArrow) || push.y < -0.5f) Move(new Vector3(0f, -1f), n => n.selectOnDown);
            else if (Input.GetKeyDown(KeyCode.LeftArrow) || push.x < -0.5f) Move(new Vector3(-1f, 0f), n => n.selectOnLeft);
            else if (Input.GetKeyDown(KeyCode.RightArrow) || push.x > 0.5f) Move(new Vector3(1f, 0f), n => n.selectOnRight);
        }

        void Move(Vector3 direction, System.Func<Navigation, Selectable> explicitTarget)
        {
            Selectable from = currentSelected != null ? currentSelected.GetComponent<Selectable>() : null;
            if (from == null || !from.isActiveAndEnabled) return;
            if (from is Slider slider && direction.y == 0f)
            {
                slider.Step(direction.x);
                return;
            }
            Navigation nav = from.navigation;
            Selectable to = null;
            if (nav.mode == Navigation.Mode.Explicit)
            {
                to = explicitTarget(nav);
            }
            else if (nav.mode == Navigation.Mode.Automatic)
            {
                float best = 0f;
                foreach (Selectable s in FindObjectsOfType<Selectable>())
                {
                    if (s == from || !s.isActiveAndEnabled || !s.interactable || s.navigation.mode == Navigation.Mode.None) continue;
                    Vector3 offset = s.transform.position - from.transform.position;
                    float dot = Vector3.Dot(direction, offset);
                    if (dot <= 0f) continue;
                    float score = dot / offset.sqrMagnitude;
                    if (score > best)
                    {
                        best = score;
                        to = s;
                    }
                }
            }
            if (to != null && to.isActiveAndEnabled && to.interactable) SetSelectedGameObject(to.gameObject);
        }
    }
}

namespace UnityEngine.UI
{
    public partial class Button : EventSystems.IPointerClickHandler
    {
        /// <summary>
        /// Ignores its argument, so null, which the Submit path passes, works and any mouse button
        /// clicks; Unity's Button reads eventData.button, takes only a left click and fails on
        /// null.
        /// </summary>
        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public partial class Slider
    {
        internal void Step(float direction)
        {
            Set(m_Value + direction * (m_MaxValue - m_MinValue) * 0.1f);
        }
    }

    /// <summary>As Unity's: a click shows the list, "Dropdown List" with an "Item i: text" child per option; a click on an item sets the value and hides the list.</summary>
    public partial class Dropdown : EventSystems.IPointerClickHandler
    {
        GameObject list;

        public void OnPointerClick(EventSystems.PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) Show();
        }

        public void Show()
        {
            if (list != null) return;
            list = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                GameObject item = new GameObject("Item " + i + ": " + m_Options[i].text);
                item.transform.SetParent(list.transform, false);
                item.AddComponent<DropdownItem>().Set(this, i);
            }
        }

        public void Hide()
        {
            // Destroys the list at once; Unity's Dropdown fades the list out and destroys it only
            // after a short delay.
            if (list != null) Destroy(list);
            list = null;
        }

        class DropdownItem : MonoBehaviour, EventSystems.IPointerClickHandler
        {
            Dropdown owner;
            int index;

            public void Set(Dropdown dropdown, int i)
            {
                owner = dropdown;
                index = i;
            }

            public void OnPointerClick(EventSystems.PointerEventData eventData)
            {
                owner.value = index;
                owner.Hide();
            }
        }
    }
}
