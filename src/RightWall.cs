/*
 * At start, places the wall beside the limit 300 pixels short of the screen's right edge, the
 * bound the paddle and circles also use.
 */
using UnityEngine;

public class RightWall : MonoBehaviour
{

    void Start()
    {
        Vector3 mousePosition = Input.mousePosition;
        mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
        mousePosition.z = transform.position.z;
        var bounds = GetComponent<Renderer>().bounds;
        var extents = bounds.extents;


        var rightEdge = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width - 300, Screen.height, mousePosition.z));
       
        // Adding the half-width puts the wall's left edge, not its centre, on that limit.
        transform.position = new Vector3(rightEdge.x + extents.x, transform.position.y, transform.position.z);
    }

}
