/*
 * Plays a particle effect and a sound on each state change of the InteractableObject, except
 * during the first frame, while initial states are being set. The effect is copied from the
 * prefab, parented here and placed 10 units towards -z plus the prefab's own position. With no
 * effect assigned, no listener is added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class FXActivator : MonoBehaviour, IObjectComponent
    {
        [SerializeField]
        private ParticleSystem OnStagesCompleteFX;
        [SerializeField]
        private AudioClip OnStagesCompleteClip;
                
        private InteractableObject self;

        private AudioSource audioSorce;
        public void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            audioSorce = gameObject.AddComponent<AudioSource>();
            
            if (OnStagesCompleteFX)
            {
                OnStagesCompleteFX = Instantiate(OnStagesCompleteFX, transform.position + Vector3.back*10 + OnStagesCompleteFX.transform.position, Quaternion.identity, transform);
                OnStagesCompleteFX.playOnAwake = false;
                OnStagesCompleteFX.gameObject.SetActive(false);
                OnStagesCompleteFX.gameObject.SetActive(true);
                self.OnStateChange.AddListener(OnObjectStagesComplete);
            }
        }

        /// <summary>
        /// Start clears this after one frame; state changes before then are ignored.
        /// </summary>
        private bool isFirstFrame = true;

        IEnumerator Start()
        {
            yield return null;
            isFirstFrame = false;
        }

        private void OnObjectStagesComplete(EventInfo info)
        {
            if (isFirstFrame)
            {
                return;
            }
            game.SoundManager.StartSound(this, audioSorce, OnStagesCompleteClip);
            OnStagesCompleteFX.Play();
        }
    }
}
