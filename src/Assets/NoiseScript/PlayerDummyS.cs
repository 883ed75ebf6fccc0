using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerDummyS : MonoBehaviour
{
    public float radius = 1;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Draws the radius in the Scene view only, with no runtime effect.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawSphere(transform.position, radius);
    }
}
