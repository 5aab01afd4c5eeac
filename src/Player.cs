/*
 * Moves the paddle with the mouse and lets it catch the ball. The paddle follows the mouse x only
 * while the ball is in flight, clamped between the screen's left edge and the limit 300 pixels
 * short of the right edge; while the ball is idle, BallController moves the ball onto the paddle
 * instead. Any collision plays the Player animation, and with the magnet on, a Ball hit resets the
 * ball without a loss.
 */
using Script;
using UnityEngine;

public class Player : MonoBehaviour
{
    public BallController ball;

    private BuffController _buffController;

    private GameObject _player;

    private Animator _anim;

    private void Start()
    {
       
        _player = transform.Find("Player").gameObject; 
        _anim = _player.GetComponent<Animator>();
        _buffController = FindObjectOfType<BuffController>();
    }

    void Update()
    {        
        if (ball.ballIsActive) { 
            var mousePosition = Input.mousePosition;
            mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);

            mousePosition.z = transform.position.z;

            var bounds = _player.GetComponent<Renderer>().bounds;
            var extents = bounds.extents;

            var leftEdge = Camera.main.ScreenToWorldPoint(new Vector3(0f, 0, mousePosition.z));
            var rightEdge = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width - 300, Screen.height, mousePosition.z));

            // Half the sprite width is taken off each bound, so the whole sprite stays inside.
            var clampedX = Mathf.Clamp(mousePosition.x, leftEdge.x + extents.x, rightEdge.x - extents.x);
            transform.position = new Vector3(clampedX, transform.position.y);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        _anim.Play("Player");
        if(collision.gameObject.tag == "Ball"  && _buffController.Magnit){

            ball.Reset(false);      
        }   
    }
}
