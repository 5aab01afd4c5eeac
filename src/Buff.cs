/*
 * Base for falling pickups. Each physics step forces a constant downward speed, the pickup is
 * destroyed below y = -10, and touching a Player-tagged object applies the subclass's AddBuff and
 * then destroys the pickup.
 */
using Script;
using UnityEngine;

public class Buff : MonoBehaviour
{
    private Rigidbody2D rb;
    protected Script.BuffController BuffController;


    public float fallSpeed = 5;

    private void Start()
    {
        BuffController = FindObjectOfType<Script.BuffController>();
        rb = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        rb.velocity = new Vector2(rb.velocity.x, -fallSpeed);
    }

    private void Update()
    {
        if (transform.position.y < -10) { 
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Empty by default, so a plain Buff has no effect when caught.
    /// </summary>
    protected virtual void AddBuff() { 
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            AddBuff();
            Destroy(gameObject);
        }
    }

}
