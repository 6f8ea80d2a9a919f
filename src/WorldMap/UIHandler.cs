/*
 * Drives the on-screen hand cursor each frame. It follows the mouse in world space, or is nudged
 * by the left stick when a gamepad is used. With a gamepad, it selects whatever 2D collider lies
 * under the hand through InputControl. SetCursor places the hand, clamps it inside the canvas, and
 * widens the canvas reference resolution to the screen's aspect ratio. The navigator checks
 * inputEnabled to block page turns.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WorldMap {

    public class UIHandler : MonoBehaviour {

        public bool inputEnabled = true;
        public Camera cam;
        /// <summary>
        /// Reference height for the aspect calculation. For example, a 1920x1080 screen gives 1.777
        /// × 320 ≈ 569 reference width.
        /// </summary>
        private float scaleFactor = 320;

        [SerializeField] RectTransform azuraHand;
        [SerializeField] Image handSpriteImage;
        [SerializeField] WorldMapNavigator mapNavigator;

        CanvasScaler canvasScaler;
        GameObject currentButton;
        const float gamepadCursorSpeed = 25;

        void Start() {
            canvasScaler = GetComponent<CanvasScaler>();

        }

        /// <summary>
        /// The gamepad path starts from the hand's current world position, so the cursor moves
        /// relative to where it is. The mouse path jumps straight to the pointer.
        /// </summary>
        public Vector2 GetArmPosition() {
            var ret = azuraHand.transform.position;

            if (!InputControl.instance.UsingGamepad) {
                ret = cam.ScreenToWorldPoint(Input.mousePosition);
            } else if (InputControl.instance.UsingGamepad) {

                Vector3 joystickDir = new Vector2(Input.GetAxis("HorizontalDefault"), Input.GetAxis("VerticalDefault"));

                //Deadzone stuff
                if (joystickDir.magnitude < 0.35f)
                    joystickDir = Vector2.zero;

                ret += joystickDir * Time.deltaTime * gamepadCursorSpeed;

                // A ray with zero direction only reports a collider that contains the point, which
                // works as a point-under-cursor test.
                RaycastHit2D hit = Physics2D.Raycast(ret, Vector2.zero);

                // Selection is cleared while a page flip plays, even if the hand is over a
                // collider.
                if (hit && !mapNavigator.flipAnimPlaying) {

                    if (hit.transform.gameObject != currentButton) {
                        InputControl.instance.SetSelection(hit.transform.gameObject);
                        currentButton = hit.transform.gameObject;
                    }

                } else {
                    if (currentButton) {
                        currentButton = null;
                        InputControl.instance.SetSelection(null);
                    }
                }


            }

            // World-space limits, applied before SetCursor's second clamp in canvas units.
            ret.x = Mathf.Clamp(ret.x, -18, 15);
            ret.y = Mathf.Clamp(ret.y, -9.5f, 10.5f);

            return new Vector2(ret.x, ret.y);
        }

        void SetCursor() {
            azuraHand.transform.position = GetArmPosition();
            Vector2 anchoredPos = azuraHand.anchoredPosition;
            float clampedX = Mathf.Clamp(anchoredPos.x, -300, 300);
            float clampedY = Mathf.Clamp(anchoredPos.y, -160, 145);
            azuraHand.anchoredPosition = new Vector2(clampedX, clampedY);

            //Calculate Aspect Ration and set CanvasScaler to match it
            canvasScaler.referenceResolution = new Vector2((float)Screen.width / Screen.height * scaleFactor, canvasScaler.referenceResolution.y);
        }

        void LateUpdate() {
            //If the pause menu is open, enable the mouse by default and don't do anything else. 
            if (PauseMenu.instance.isOpen) {
                Cursor.visible = !InputControl.instance.UsingGamepad;
                return;
            } else {
                Cursor.visible = false;
            }

            if (inputEnabled)
                SetCursor();
        }

    }
}
