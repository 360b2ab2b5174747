/*
 * Keeps the player's resource counts keyed by sprite, plus flat and percent income bonuses,
 * reachable through the static Instance set in Awake and cleared in OnDestroy. AddResource adds
 * gains, refreshes the base-resource labels and spawns floating income text, while TryGetPrice
 * checks and spends. Both update the inventory UI for visible non-base items, and every label
 * refresh raises OnResourceCountChange.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
	public class ResourseLevelManager : MonoBehaviour, ISerializationCallbackReceiver
	{
		ResourceList _playersResources;

		public static ResourseLevelManager Instance { get; private set; }


		public ResourceList PlayersResources { get { return _playersResources; } }

		[SerializeField] private InteractableObject _defaultDropRes;

		public InteractableObject DefaultDropRes {
			get {
				return _defaultDropRes;
			}
		}

		ResourceList _bonusIncomeResource;
		ResourceList _bonusIncomeResourcePercent;

		[SerializeField] private List<Text> _resourceText;
		[SerializeField] private CIncomeText _incomeTextPrefrab;
		[SerializeField] private Transform _incomParent;

		/// <summary>
		/// Copied into the static ResourceList.BaseResources on deserialization; its order decides
		/// which _resourceText label shows which resource, so _resourceText needs at least as many
		/// entries.
		/// </summary>
		public Sprite[] BaseResources;

		public UnityEvent OnResourceCountChange;

		private void Awake()
		{
			_playersResources = new ResourceList(new int[0]);
			Instance = this; 
			_bonusIncomeResource = new ResourceList();
			_bonusIncomeResourcePercent = new ResourceList();
		}

		public void AddResource(ResourceList res)
		{
			AddResource(res, CUnitController.DoorPosition);
		}

		/// <summary>
		/// Reports the whole list to award progress, but adds only entries that IsNeedShow rejects,
		/// with no floating text or inventory change.
		/// </summary>
		public void AddHiddenResources(ResourceList res)
		{
			CInGameAwards.Instance.AddProgress(res);
			foreach(var resource in res)
			{
				if (!ResourceList.IsNeedShow(resource.Key))
				{
					_playersResources.AddResource(resource.Key, resource.Value);
				}
			}
			OnResourceCountChange.Invoke();
		}

		/// <summary>
		/// Two passes: the first adds positive, visible amounts plus their bonus; the second, after
		/// labels refresh, shows floating text (ShowIncomeText drops counts of zero or less) and
		/// updates the inventory for non-base items. Example: 10 with bonus 2 adds 12 and shows
		/// "10+2".
		/// </summary>
		public void AddResource(ResourceList resoures, Vector3 pos, ResourceList bonus = null)
		{
			bonus = bonus ?? ResourceList.EmptyResourceList;
			foreach(var res in resoures)
			{
				if (res.Value > 0 && ResourceList.IsNeedShow(res.Key)) 
				{                                    
					_playersResources.AddResource(res.Key, res.Value + bonus[res.Key]);                    
				}
			}

			UpdateResourceStrings();
			foreach (var res in resoures)
			{
				if (ResourceList.IsNeedShow(res.Key))
				{
					ShowIncomeText(res.Key, res.Value, pos, bonus[res.Key]);
					if (!ResourceList.isBase(res.Key) && res.Value > 0)
					{
						CUIinventory.ChangeInventoryObject(res.Key, res.Value + bonus[res.Key]);
					}					
				}				
			}
		}

		public void ShowIncomeText(Sprite resSprite, int count, Vector3 pos, int bonus = 0)
		{
			if (count <= 0)
				return;

			string s = count.ToString();

			if (bonus > 0)
				s += "+" + bonus.ToString();

			CIncomeText incomText = Instantiate(_incomeTextPrefrab);

			incomText.transform.SetParent(_incomParent); 
			StartCoroutine(incomText.show(s, resSprite, pos));            
		}
		
		public void UpdateResourceStrings()
		{
			for (int i = 0; i < ResourceList.BaseResources.Length; i++)
			{
				_resourceText[i].text = _playersResources[ResourceList.BaseResources[i]].ToString();
			}
			OnResourceCountChange.Invoke();
		}

		public void AddBonusIncomeResource(Sprite sprite, int count)
		{
			if (sprite == null)
				return;
			_bonusIncomeResource.AddResource(sprite, count);
		}

		public void AddBonusIncomeResourcePercent(Sprite sprite, int count)
		{
			_bonusIncomeResourcePercent.AddResource(sprite, count);
		}

		public int GetInventoryObjectCount(Sprite _sprite)
		{
			if (_sprite == null)
				return 0;
			else
				return _playersResources[_sprite];
		}

		public ResourceList GetResourcesDeficit(ResourceList price)
		{
			ResourceList res = _playersResources - price;
			// Holdings minus price, so a shortfall is negative, e.g. 5 held against 8 gives -3,
			// before RemovePositiveValues filters the list.
			res.RemovePositiveValues();
			return res;
		}

		public bool EnoughResource(Sprite sprite, int count)
		{
			int playerCount;
			// A sprite absent from the list fails even when count is zero or negative.
			return _playersResources.TryGetValue(sprite, out playerCount) && playerCount >= count;
		}

		public ResourceList UseAllIncomeResourcesBonus(ResourceList incom)
		{
			// Percent bonus first, then flat bonus only on amounts still above zero. Example: 40
			// with 25% gives 40*125/100 = 50, plus flat 3 gives 53; integer division rounds down,
			// so 7 with 10% stays 7.
			ResourceList result = incom.Copy();
			foreach(var res in _bonusIncomeResourcePercent.Keys)
			{
				result[res] = result[res] * (_bonusIncomeResourcePercent[res] + 100) / 100;
			}
			foreach (var res in _bonusIncomeResource.Keys)
			{
				if (result[res] > 0)
					result[res] += _bonusIncomeResource[res];
			}
			return result;
		}

		public int UseAllIncomeResourcesBonus(Sprite res, int count)
		{
			if (res == null)
				return count;
			// Same formula for one sprite, except the flat bonus is added even when count is zero.
			return count * (_bonusIncomeResourcePercent[res] + 100) / 100 + _bonusIncomeResource[res];
		}

		public void AddRandomRes(Vector3 pos)
		{
			// Integer Random.Range excludes its upper bound: index 0 to 3, and count 20 to 45 in
			// steps of 5.
			Sprite baseSprite = ResourceList.BaseResources[Random.Range(0, 4)];
			int count = Random.Range(0, 6) * 5 + 20;
			_playersResources.AddResource(baseSprite, count);
			ShowIncomeText(baseSprite, count, pos);
		}

		public bool EnoughResources(ResourceList price, bool isAlarm = false)
		{
			// Stops at the first lacking key; with isAlarm, every level object whose current state
			// yields that resource as income starts its alarm, so one resource is flagged per
			// call.
			foreach (var key in price.Keys)
			{
				if (_playersResources[key] < price[key])
				{
					if (isAlarm)
					{
						ObjectLevelManager.Instance.LevelObjectsList.FindAll(o =>
								o.CurrentState != null &&
								o.CurrentState.Incom.Resources.ContainsKey(key))
								.ForEach(obj =>
							{
								obj.StartAlarm();
							});
					}
					return false;
				}
			}

			return true;
		}

		public bool TryGetPrice(ResourceList price)
		{
			if (!EnoughResources(price))
				return false;

			// Subtraction happens only after the full check passes, so a failed purchase changes
			// nothing.
			_playersResources.RemResourceList(price);

			foreach(KeyValuePair<Sprite, int> obj in price)
			{
		  		if (ResourceList.IsNeedShow(obj.Key) && !ResourceList.isBase(obj.Key)) 
					CUIinventory.ChangeInventoryObject(obj.Key, -obj.Value);
			}

			UpdateResourceStrings();
			return true;
		}

		void OnDestroy()
		{
			Instance = null;
		}

		
		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			ResourceList.BaseResources = BaseResources;
		}

	}
}
