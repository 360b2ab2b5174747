/*
 * Clicking the object spawns the ice particles at its position, plays the break sound at the main
 * camera and destroys the object.
 */
using UnityEngine;

namespace game
{
    public class Ice : MonoBehaviour
    {
        [SerializeField] GameObject IceParticles = default;
        [SerializeField] AudioClip IceBreakSound = default;

        private void OnMouseDown()
        {
            CreateIceParticles();
            PlayIceBreakSound();
            Destroy(gameObject);
        }

        private void PlayIceBreakSound()
        {
            AudioSource.PlayClipAtPoint(IceBreakSound, Camera.main.transform.position);
        }

        private void CreateIceParticles()
        {
            var particles = Instantiate(IceParticles);
            particles.transform.position = transform.position;
        }
    }
}
