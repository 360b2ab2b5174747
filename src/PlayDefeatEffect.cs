/*
 * Spawns the level's enemy death animation prefab at this object's position, unparented.
 */
using UnityEngine;

public class PlayDefeatEffect : MonoBehaviour
{
    public void DefeatEffect()
    {
        Instantiate(game.CLevelController.Instance.DeathEnemyAnimationPrefab).transform.position = transform.position;
    }
}
