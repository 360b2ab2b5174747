/*
 * Passes the serialized _item to the resource manager's AddResource on each call.
 */
using UnityEngine;

public class AddResourseScript : MonoBehaviour 
{
	[SerializeField] private game.ResourceList _item;
	public void AddResourse()
	{
		game.ResourseLevelManager.Instance.AddResource(_item);
	}
}
