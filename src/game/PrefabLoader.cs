/*
 * On start, spawns the assigned prefab as a child at the local origin; with none assigned it does
 * nothing.
 */
using UnityEngine;

namespace game
{
    public class PrefabLoader : MonoBehaviour {

	
	    [SerializeField]
	    private Transform Preafab;

	    private void Start () {
	    	
	        if (Preafab == null) {
	            return;
	        }
	        
	        var node = Instantiate(Preafab, transform);
	        node.localPosition = Vector3.zero;
	    }
    }

}
