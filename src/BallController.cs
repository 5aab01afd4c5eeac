/*
 * Drives the ball the player launches. While idle it rides on the player's x, shows an aiming
 * arrow and launches toward the mouse on a left click once GameController is in the Game state;
 * while active, FixedUpdate ties its speed to BuffController.Speed. Block hits build a same-colour
 * streak and add to GameController.Damage, a boss hit spends that Damage, and Reset returns the
 * ball to the player, reporting a loss unless told otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Script;
using DG.Tweening;
using TMPro;

public class BallController : MonoBehaviour
{
    public bool ballIsActive;
    private Vector3 ballPosition;
    private Vector2 ballInitialForce;
    public GameObject playerObject;
    public GameObject Bomb;

    private BuffController BuffController;
    private GameController GameController;
    private GridBuilder GridBuilder;
    public CartoonFX.CFXR_ParticleText TextObj;
    public Color color;
    public int Level;
    public bool IsTemp;

    public GameObject point;
    public List<GameObject> points;

    void Start()
    {
        GridBuilder = FindObjectOfType<GridBuilder>();
        BuffController = FindObjectOfType<BuffController>();
        GameController = FindObjectOfType<GameController>();

        ballInitialForce = new Vector2(1.0f, 1.0f) * 5.0f;
        ballIsActive = false;
        ballPosition = transform.position;
    }

    void FixedUpdate()
    {
        if (ballIsActive)
        {
            var rb = GetComponent<Rigidbody2D>();

            // Speed is re-imposed on every physics step, so bounces never change it: Speed 0 gives
            // 7 units/s and Speed 2 gives 9.
            var normalizedVelocity = rb.velocity.normalized * ((0.7f + (0.1f * BuffController.Speed)) * 10);
            rb.velocity = normalizedVelocity;

            // An exactly zero component is replaced by 10, so the ball cannot travel purely
            // sideways or straight up and down; the next step rescales the speed again.
            if (rb.velocity.y == 0)
            {
                rb.velocity = new Vector2(rb.velocity.x, 10);
            }
            if (rb.velocity.x == 0)
            {
                rb.velocity = new Vector2(10, rb.velocity.y);
            }
        }
    }
    void Update()
    {

        // Arrow markers are rebuilt every frame, and clearing them before the state check hides
        // them outside the Game state.
        foreach (GameObject point in points)
        {
            Destroy(point);
        }
        points.Clear();

        if (GameController.State != GameController.EState.Game)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0) && !ballIsActive)
        {
            var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
          
            Vector2 direction = (mousePosition - transform.position).normalized;
            // Leaving kinematic mode hands the ball to the physics engine; Reset turns it back on.
            GetComponent<Rigidbody2D>().isKinematic = false;


            // Launch uses a 0.2 factor, but FixedUpdate rescales with 0.1 on the next step: at
            // Speed 1 the ball leaves at 9 units/s and settles at 8.
            GetComponent<Rigidbody2D>().velocity = direction * ((0.7f + (0.2f * BuffController.Speed)) * 10);

            ballIsActive = !ballIsActive;
        }


        // While idle, the ball follows the player horizontally and keeps the y stored in
        // ballPosition.
        if (!ballIsActive && playerObject != null && GameController.State == GameController.EState.Game)
        {
            GenerateArrow();
            ballPosition.x = playerObject.transform.position.x;
            transform.position = ballPosition;
        }

        if (!ballIsActive)
            return;

        // Falling below y = -6 counts as losing the ball.
        if (transform.position.y < -6)
        {
            Reset();
        }
    }
    /// <summary>
    /// Parks the ball at the player's x and y = -4, stops it and makes it kinematic. Boss hits and
    /// the magnet catch pass isLost false, so GameOver is skipped.
    /// </summary>
    public void Reset(bool isLost = true)
    {
        var rb = GetComponent<Rigidbody2D>();
        ballIsActive = false;

        ballPosition.x = playerObject.transform.position.x;
        ballPosition.y = -4.0f;

        rb.velocity = Vector2.zero;

        transform.position = ballPosition;
        GetComponent<Rigidbody2D>().isKinematic = true;

        if (isLost)
        {
            GameController.GameOver(this);
        }
    }

    private void GenerateArrow()
    {

        Vector3 mousePosition = Input.mousePosition;

        mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);

        // t runs from 0 to 0.9, so the ten markers start at the ball and stop one step short of
        // the mouse.
        for (int i = 0; i < 10; i++)
        {
            var t = i / 10f;

            var point = Instantiate(this.point, Vector2.Lerp(transform.position, mousePosition, t), Quaternion.identity);
            points.Add(point);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Touching the paddle ends any colour streak.
        if (collision.gameObject.tag == "Player")
        {
            Level = 0;
            color = Color.white;    
        }

        if (collision.gameObject.tag == "Boss")
        {
            // The explosion effect appears at the first contact point and is removed after one
            // second.
            var bomb = Instantiate(Bomb, collision.contacts[0].point, Quaternion.identity);

            Destroy(bomb, 1);

            // The boss loses the Damage built up from block hits. That amount also moves into
            // Rating, and then Damage resets to zero.
            collision.gameObject.GetComponent<Boss>().Damage -= GameController.Damage;

            color = Color.white;    
            GameController.Rating += GameController.Damage;
            GameController.Damage = 0;

            Reset(false);
        }    

        if (collision.gameObject.tag == "Block")
        {
            var textObj = Instantiate(TextObj, collision.gameObject.transform.position, Quaternion.identity);
            var circle = collision.gameObject.GetComponent<Circle>();

            // Collision sees the ball's Level and colour from before this hit; GetCollision below
            // sees the updated ones.
            GameController.Collision(circle, this);

            // Consecutive hits on one colour raise Level, so red then red gives 2; a new colour
            // restarts Level at 1 and becomes the ball's colour.
            if (color == circle.Color)
            {
                Level++;
            }
            else
            {
                Level = 1;
                color = circle.Color;
             
            }
            var resourceGot = GameController.GetCollision(circle, this);

            circle.SetFirstDamage(GameController.Health);

            circle.Health -= 1;

            // Resources for destroying the circle are added only when its Health reaches exactly
            // zero.
            if (circle.Health == 0)
            {
                resourceGot += GameController.DestroyCircle(circle);
            }

            textObj.UpdateText(resourceGot.ToString());

            textObj.GetComponent<ParticleSystem>().Play();

            Destroy(textObj.gameObject, 1);
            GameController.Damage += resourceGot;
        }
      

        // Temporary balls vanish after their first collision of any kind.
        if (IsTemp)
        {
            Destroy(this.gameObject);
        }     
    }
}
