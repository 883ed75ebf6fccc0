/*
 * Turns mouse deltas into camera pitch on this transform and yaw on the pawn, with the cursor
 * locked and hidden from Start. Awake builds the input map before OnEnable enables it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Look : MonoBehaviour
{
    private InputSystemMap inputMap;
    private float xRotation = 0f;
    public float mouseSen = 5f;
    public Transform pawn;

    private void OnEnable()
    {
        inputMap.Enable();
    }
    private void OnDisable()
    {
        inputMap.Disable();
    }

    private void Awake()
    {
        inputMap = new InputSystemMap();
        inputMap.Axis.CameraMovement.performed += context => TransformCameraView(context.ReadValue<Vector2>());
    }


    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private  void TransformCameraView (Vector2 mouseInput)
    {
        mouseInput *= mouseSen * 0.1f;// the mouse delta is already per frame
        // Pitch accumulates in xRotation, so the clamp to ±90 degrees acts on the running total
        // rather than on each delta.
        xRotation -= mouseInput.y;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        pawn.Rotate(Vector3.up * mouseInput.x); 
    }
}
