/*
 * Holds the sound volume; setting a different value triggers the container's dirty callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Profile
{
    public class SettingsData : DataContainer
    {
        public int SounndVolume
        {
            get { return sounndVolume; }
            set { CheckNewValue(ref sounndVolume, value); }
        }

        private int sounndVolume;
    }
}
