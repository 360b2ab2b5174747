/*
 * Serializable sub-goal for a level objective: the object name and stage to look for, an icon
 * sprite and a required count, plus hidden runtime progress fields. The copy constructor copies
 * each field, and the sprite reference is shared with the source.
 */
using UnityEngine;

namespace game
{
    /// <summary>
    /// подцель для достижения цели уровня
    /// </summary>
    [System.Serializable]
    public class Objective
    {
        public string objectName = "";
        public string objectStage = "";
        public Sprite inventoryName;
        public int needCount = -1;
        [HideInInspector]
        public int currentCount;
        [HideInInspector]
        public string textKey = "";
        [HideInInspector]
        public bool ready;
		
		public Objective() { }
		public Objective(Objective from){
			objectName = from.objectName;
			objectStage = from.objectStage;
			inventoryName = from.inventoryName;
			needCount = from.needCount;
			currentCount = from.currentCount;
			textKey = from.textKey;
			ready = from.ready;
		}
    }

}
