/*
 * Turns mouse clicks on level buttons into level selection. Each frame, checkButtons casts a ray
 * from the main camera on press and on release. A release counts only if it lands on the same
 * unblocked button that was pressed, and the pointer moved no more than 0.05 of the screen between
 * the two. Update then opens that level through NewLevelWin, unless the window is already active.
 * The pressed button and the press position persist between frames in buttonDown and initial.
 */
using UnityEngine;

public class ButtonMgr : MonoBehaviour
{

    public Transform BackUpNode;
    public Transform FrontDownNode;
    public NewLevelWin win;
    /// <summary>
    /// Button under the last press. It is cleared on a click, on a drag, or when a press or release
    /// hits something that is not an unblocked button.
    /// </summary>
    private ButtonIndex buttonDown;
    public Collider rotatorCollider;

    /// <summary>
    /// Press position in normalized 0 to 1 screen coordinates.
    /// </summary>
    Vector2 initial = Vector2.zero;

    ButtonIndex checkButtons()
    {
        if (Camera.main == null)
            return null;

        bool up = Input.GetMouseButtonUp(0);
        bool down = Input.GetMouseButtonDown(0);

        if (up || down)
        {
            Vector2 screenPoint = Input.mousePosition;
            // Coordinates are normalized against the game view size in the editor and the screen
            // size in a build, so the drag limit is the same fraction of the view at any
            // resolution.
            float x = Input.mousePosition.x / (Application.isEditor ? CylinderController.GetMainGameViewSize().x : Screen.width);
            float y = Input.mousePosition.y / (Application.isEditor ? CylinderController.GetMainGameViewSize().y : Screen.height);

            // When the main camera renders into a texture, the normalized point is rescaled to the
            // texture's pixel size before the ray is built.
            if (Camera.main.targetTexture != null)
            {
                screenPoint.x = x * Camera.main.targetTexture.width;
                screenPoint.y = y * Camera.main.targetTexture.height;
            }

            Ray ray = Camera.main.ScreenPointToRay(screenPoint);
           
            // The rotator's collider is switched off so it cannot block the ray to the buttons;
            // every path out of this branch switches it back on.
            rotatorCollider.enabled = false;

            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                // A hit on the FieldFloor-tagged object is ignored and leaves buttonDown as it
                // was.
                if (hit.collider.gameObject.tag != "FieldFloor")
                {

                    ButtonIndex btIndex = hit.collider.gameObject.GetComponent<ButtonIndex>();

                    if (btIndex != null && !btIndex.IsBlocked)
                    {

                        Vector3 back_down = BackUpNode.InverseTransformPoint(btIndex.transform.position);
                        Vector3 front_down = FrontDownNode.InverseTransformPoint(btIndex.transform.position);



                        if (down)
                        {
                            initial = new Vector2(x, y);
                            buttonDown = btIndex;
                        }

                        if (up)
                        {

                            // Example: a press at (0.50, 0.50) and a release at (0.53, 0.54) are
                            // 0.05 apart, which is not above the limit, so this is a click. A
                            // release at (0.56, 0.50) is a drag and cancels the press.
                            if ((initial - new Vector2(x, y)).magnitude > .05f)
                            {
                                buttonDown = null;
                                rotatorCollider.enabled = true;
                                return null;
                            }
                            else if (buttonDown == btIndex)
                            {
                                // A click needs the release to land on the pressed button; a
                                // release over a different button falls through and returns null.
                                buttonDown = null;
                                rotatorCollider.enabled = true;
                                return btIndex;
                            }
                        }
                       
                    }
                    else
                    {
                        // Hitting a blocked button, or any object without ButtonIndex, cancels a
                        // press in progress.
                        buttonDown = null;
                        rotatorCollider.enabled = true;
                        return null;
                    }
                }
            }

            rotatorCollider.enabled = true;
        }

        return null;
    }

    // Update is called once per frame
    void Update ()
    {
        ButtonIndex btIndex = checkButtons();

        // Clicks are ignored while the level window is already showing.
        if (btIndex != null && !win.IsActive)
        {
            win.ShowNewLevel(btIndex);
        }
    }
}
