/*
 * Holds the boss's health pool. Damage is shown in the child Canvas/Damage text each frame and
 * ball hits lower it; at zero or below, the boss is destroyed, the circles are hidden and the
 * bonus is shown.
 */
using DG.Tweening;
using Script;
using TMPro;
using UnityEngine;

public class Boss : MonoBehaviour
{
    private GridBuilder GridBuilder;

    public int Damage = 500;

    private GameController GameController;

    private void Start()
    {
        GridBuilder = FindObjectOfType<GridBuilder>();
        GameController = FindObjectOfType<GameController>();   
    }

    void Update()
    {
        transform.Find("Canvas/Damage").GetComponent<TextMeshProUGUI>().text = Damage.ToString();

        if (Damage <= 0) {
            Destroy(this.gameObject);
            GridBuilder.Hidden();
            GameController.ShowBonus();
        }
    }

}
