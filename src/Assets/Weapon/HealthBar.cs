/*
 * Sets the bar's x scale to health / 100, so 50 gives half width.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public void UpdateBar(float health)
    {
        transform.localScale = new Vector3(health / 100, transform.localScale.y, transform.localScale.z);
    }
}
