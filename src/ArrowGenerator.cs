/*
 * Redraws an aiming line every frame: markers from the previous frame are destroyed, then ten
 * copies of the point prefab are placed from this object toward the mouse's world position.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArrowGenerator : MonoBehaviour
{
  public GameObject point;
  public List<GameObject> points;
  void Update()
  {
    GenerateArrow();
  }
  private void GenerateArrow()
  {
    foreach (GameObject point in points)
    {
      Destroy(point);
    }
    points.Clear();

    Vector3 mousePosition = Input.mousePosition;

    mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);

    for (int i = 0; i < 10; i++)
    {
      var t = i / 10f;

      var point = Instantiate(this.point, Vector2.Lerp(transform.position, mousePosition, t), Quaternion.identity);
      points.Add(point);
    }
  }
}
