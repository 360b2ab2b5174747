/*
 * Implements a coloured button. It shows the sprite for its colour, and each press sets its
 * animator's isActive and passes the colour and state to every registered SuperLogic.
 */
using game;
using System;
using UnityEngine;

namespace Interactable
{
    public class SuperButton : MonoBehaviour, IObjectComponent
    {
        [SerializeField]
        private SuperButtonType Type;

        InteractableObject Self;

        private void OnValidate()
        {
            // Unity calls this when the inspector changes, so the preview matches Type;
            // OnStartObject calls it too.
            transform.Find("main_image").GetComponent<CImageHolder>().SetSpriteOnValidate((int)Type);
        }

        public void OnStartObject()
        {
            OnValidate();
            Self = GetComponent<InteractableObject>();
        }

        public void ButtonPress(bool isActive)
        {
            transform.Find("main_image").GetComponent<Animator>().SetBool("isActive", isActive);
            SuperLogic.ButtonPress(Type, isActive);
        }
    }
}
