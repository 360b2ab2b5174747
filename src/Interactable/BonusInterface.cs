/*
 * Adds the serialized value, truncated to an int, as a bonus income percent for the resource whose
 * sprite is passed in.
 */
using game;
using UnityEngine;

namespace Interactable
{
    public class BonusInterface : MonoBehaviour
    {
        [SerializeField] float value;

        public void AddBonusResIncomByValue(Sprite res)
        {
            ResourseLevelManager.Instance.AddBonusIncomeResourcePercent(res, (int)value);
        }
    }
}
