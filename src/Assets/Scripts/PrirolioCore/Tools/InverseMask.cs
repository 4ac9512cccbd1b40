/*
 * On Awake, it replaces the Graphic's material with one built from the "UI/InverseMask" shader. It
 * pushes each offset change into that material's _Offset property and toggles the required Mask
 * off and on around the change.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
 
[ExecuteAlways]
[RequireComponent(typeof(Mask))]
[RequireComponent(typeof(Image))]
[DisallowMultipleComponent]
public class InverseMask : UIBehaviour
{
	[NonSerialized] private Graphic m_Graphic;
	private Mask mask;

	[SerializeField]
	private Vector4 m_Offset = Vector4.zero;

	public Vector4 offset
	{
		get { return m_Offset; }
		set
		{
			if (m_Offset == value)
				return;
			// Relies on Awake having stored the Mask; setting the same value returns early.
			mask.enabled = false;
			m_Offset = value; 
			graphic.material.SetVector("_Offset", offset);
			graphic.SetMaterialDirty();
			mask.enabled = true;
		}
	}

	public Graphic graphic
	{
		// Looks up the Graphic once and caches it for later calls.
		get { return m_Graphic ?? (m_Graphic = GetComponent<Graphic>()); }
	}

	protected InverseMask()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		mask = GetComponent<Mask>();
		graphic.material = new Material(Shader.Find("UI/InverseMask"));
	}
}
