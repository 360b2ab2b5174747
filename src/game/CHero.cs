/*
 * A hero built on CWorker: it undoes a negative world x scale at start, registers with
 * CUnitController once on its first Update, and can hand its place to another hero.
 */
using UnityEngine;
using System.Collections;

namespace game {

public class CHero : CWorker
{
	bool isAutoConnect = true; 
	void Start ()
	{
		// Negates local x so a mirrored world scale, e.g. -1 under an unmirrored parent, becomes
		// positive.
		if(transform.lossyScale.x<0)
		   transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z);
		// With the flag cleared, base.Start is skipped as well.
		if(!isAutoConnect)
			return;

		if (hero_type != E_PEOPLE_TYPE.E_RATATOSK)
		{
			Is_bag = false;
		}
		
		base.Start();
	}
	
	void Update()
	{
		RegisterHero();
		base.Update();
	}

	void RegisterHero()
    {
		if (isAutoConnect)
		{
			isAutoConnect = false;
			CUnitController.AddHero(this);
		}
	}

	void ReplaceBy(CHero hero)
	{
		CUnitController.ReplaceHero(this, hero);
		gameObject.SetActive(false);
		hero.enabled = true;
		// Raising the flag lets hero.Start run in full; clearing it afterwards keeps its Update
		// from calling AddHero after ReplaceHero has swapped it in.
		hero.isAutoConnect = true;
		hero.Start();
		hero.isAutoConnect = false;
		hero.lastRoadPoint = nextRoadPoint;
		hero.StartCoroutine(hero.DelayedStopWorking());
		hero.SetVisible(true);
	}

	IEnumerator DelayedStopWorking()
	{
		yield return new WaitForSeconds(2f);
		StopWorking(null, true);
	}
}
}
