/*
 * Groups the five named input actions into movement axes and buttons, and switches all of them on
 * or off together. Enable and Disable both walk one array built fresh from the current fields, so
 * an action swapped into a field before the call is the one that gets switched.
 */
using UnityEngine.InputSystem;

public class InputSystemMap
{
    public AxisActions Axis = new AxisActions();
    public ActionActions Action = new ActionActions();

    public class AxisActions
    {
        public InputAction Movement = new InputAction("Movement");
        public InputAction CameraMovement = new InputAction("CameraMovement");
    }

    public class ActionActions
    {
        public InputAction Sprint = new InputAction("Sprint");
        public InputAction Jump = new InputAction("Jump");
        public InputAction reset = new InputAction("reset");
    }

    public void Enable()
    {
        foreach (InputAction action in Actions())
        {
            action.Enable();
        }
    }

    public void Disable()
    {
        foreach (InputAction action in Actions())
        {
            action.Disable();
        }
    }

    InputAction[] Actions()
    {
        return new InputAction[] { Axis.Movement, Axis.CameraMovement, Action.Sprint, Action.Jump, Action.reset };
    }
}
