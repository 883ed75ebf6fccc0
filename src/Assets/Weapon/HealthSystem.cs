/*
 * Keeps health between 0 and 100, lowers it through DealDamage, and passes each new value to a
 * HealthBar on this object or a child when one exists.
 */
using UnityEngine;

public class HealthSystem : MonoBehaviour
{
  
    private float health = 100;
    HealthBar healthBar;
    void Start()
    {
        if ( HasHealthBar())
        {

            healthBar = GetComponentInChildren<HealthBar>();
        }

    }

    // Update is called once per frame
    void Update()
    {
    }

    private bool HasHealthBar ()
    {
        if (GetComponentInChildren<HealthBar>() != null)
        {
            return true;
        } else
        {
            return false;
        }
    }

    public void DealDamage (float amount)
    {
       health -= amount;
        // Because of the clamp, a negative amount heals, but only up to 100.
        health = Mathf.Clamp(health, 0, 100);
        UpdateHealth(health);
    }

    private void UpdateHealth(float _health)
    {
        if (HasHealthBar())
        {
            healthBar.UpdateBar( _health);
        }
        else
        {
            
        }
    }
}
