/*
 * Applies a texture and a tint colour to the renderers in its part of the hierarchy through a
 * MaterialPropertyBlock, leaving shared materials untouched. A scan from this transform down
 * collects renderers and stops at nested holders, which become children. Tint changes pass on to
 * those children and texture changes do not. Both the scan and the write run in Awake and in
 * OnValidate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PropertyBlockHolder : MonoBehaviour
{
	private static readonly int TintColorId = Shader.PropertyToID("_TintColor");
	private static readonly int MainTexId = Shader.PropertyToID("_MainTex");
	[SerializeField] UnityEngine.Texture _MainTex;
	[SerializeField] Color _TintColor = Color.gray;

	public Color TintColor
	{
		get { return _TintColor; }
		set
		{
			_TintColor = value;
			this.OverridePropertyToAllRenderers();
			this.ChildHolders.ForEach(c => c.TintColor = value);
		}
	}
	public UnityEngine.Texture MainTex
	{
		get { return _MainTex; }
		set
		{
			_MainTex = value;
			this.OverridePropertyToAllRenderers();
		}
	}

	MaterialPropertyBlock _block;
	protected List<Renderer> Renderers = new List<Renderer>();
	private List<PropertyBlockHolder> ChildHolders = new List<PropertyBlockHolder>();

	public void AddChild(PropertyBlockHolder item)
	{
		if(item != null)
			ChildHolders.Add(item);
    }

	public void RemoveChild(PropertyBlockHolder item)
	{
		ChildHolders.Remove(item);
    }

	protected IEnumerable<PropertyBlockHolder> GetAllChildHolders()
	{
		return ChildHolders;
    }

	void OnValidate()
	{
		UpdateRenderers();
        OverridePropertyToAllRenderers();
    }
	
	protected void Awake()
	{
		this.OnValidate();
	}

	protected virtual void UpdateRenderers()
	{
		this._block = new MaterialPropertyBlock();
		this.Renderers.Clear();
		// Children added with AddChild are dropped here whenever the scan is rebuilt.
		this.ChildHolders.Clear();

		this.UpdateRenderers(transform);
		Renderers.RemoveAll(r => r == null);
    }
	void UpdateRenderers(Transform node)
	{
		// The root is never treated as a nested holder, so its own renderer is included.
		var holder = node == this.transform ? null : node.GetComponent<PropertyBlockHolder>();

		// skip child subtree
		if (holder)
		{
			ChildHolders.Add(holder);
			return;
		}

		// Nodes without a Renderer add null here; those entries are removed after the scan.
		Renderers.Add(node.GetComponent<Renderer>());
		for (int i = node.childCount - 1; i >= 0; i--)
			this.UpdateRenderers(node.GetChild(i));
	}

	void OverridePropertyToAllRenderers()
	{
		foreach (var renderer in Renderers)
		{
			// Reading the current block first keeps other properties already set on the renderer,
			// and the texture is written only when one is assigned.
			renderer.GetPropertyBlock(_block);
			if (_MainTex != null)
			{
				_block.SetTexture(MainTexId, _MainTex);
			}
			_block.SetColor(TintColorId, _TintColor);
			renderer.SetPropertyBlock(_block);
		}
	}
	void OnDestroy()
	{
		_block = null;
	}
}
