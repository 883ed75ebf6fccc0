using UnityEngine;


/// <summary>
/// Only holds the floor reference set in the inspector.
/// </summary>
public class LevelGeneration : MonoBehaviour
{
    public GameObject floor ;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
