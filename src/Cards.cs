/*
 * Selectable card. The Text field is copied into the UI each frame, hovering toggles the child
 * Highlight and sets IsHover, and a left click while hovered passes this card to
 * GameController.AddCard.
 */
using Script;
using UnityEngine;
using UnityEngine.UI;

namespace Script
{
    public class Cards : MonoBehaviour
    {
        public enum textState
        {
            jellowMove, doubleDamage, addDouble, multiplyJellow, speedBonus, bonusSaver, multiplyDamage, redAddHealth,
            redDouble
        }

        public string Text;
        public Text TextUI;

        public textState State;

        public GameController GameController;

        public bool IsHover;

        void Start()
        {
            GameController = FindFirstObjectByType<GameController>();
        }
        void Update()
        {
            TextUI.text = Text;

            // Mouse-down is true for a single frame, so one click adds the card once.
            if(IsHover && Input.GetMouseButtonDown(0)) {
                GameController.AddCard(this);
            }
        }

        private void OnMouseEnter()
        {
            transform.Find("Highlight").gameObject.SetActive(true);
            IsHover = true;
        }

        private void OnMouseExit()
        {
            transform.Find("Highlight").gameObject.SetActive(false);
            IsHover = false;

        }
    }
}
