using UnityEngine;

public class PointColor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetColor(Color newColor)
    {

        // Renderer.material gives this object its own material instance, so only this point
        // changes colour.
        Renderer Rend = GetComponent<Renderer>();
        Rend.material.color = newColor;
    }
}
