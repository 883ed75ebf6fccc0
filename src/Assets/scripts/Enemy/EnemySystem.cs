/*
 * Gives this object's material a random opaque colour once at start, drawing red, green and blue
 * each from 0 to 1.
 */
using UnityEngine;

public class EnemySystem : MonoBehaviour
{
    Renderer render ;
    Color rColor;
    void Start()
    {
        render = GetComponent<Renderer>();

        SetRandomColor();
    }
    private void SetRandomColor()
    {
        rColor.g = Random.Range(0f, 1f);
        rColor.r = Random.Range(0f, 1f);
        rColor.b = Random.Range(0f, 1f);
        rColor.a = 1;
        render.material.color = rColor;
    }
    void Update()
    {
        
    }

    private void FixedUpdate()
    {
      
    }
}
